using UnityEngine;

/// <summary>
/// Aim line and shot on swipe
/// </summary>
public class SwipeScript : MonoBehaviour
{
    /// <summary>
    /// Launch point
    /// </summary>
    public GameObject ballGroup;
    /// <summary>
    /// The release point is kept at least this high above the launch point
    /// </summary>
    private float MIN_HEIGHT = 20;
    private LineRenderer line;
    private bool swiping;

    private void Awake()
    {
        line = gameObject.GetComponent<LineRenderer>();
        line.enabled = false;
    }

    public void PrepareColor(Color c)
    {
        line.material.color = c;
    }

    private void Update()
    {
        if (!Ballz.instance.canStart || Ballz.instance.GetPause())
        {
            swiping = false;
            line.enabled = false;
            return;
        }
        Vector3 start = ballGroup.transform.position;
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos = new Vector3(pos.x, pos.y < start.y + MIN_HEIGHT ? start.y + MIN_HEIGHT : pos.y, 0);
        if (Input.GetMouseButtonDown(0))
        {
            swiping = true;
        }
        if (swiping && Input.GetMouseButton(0))
        {
            line.enabled = true;
            line.SetPositions(new Vector3[] { start, pos });
        }
        if (swiping && Input.GetMouseButtonUp(0))
        {
            swiping = false;
            line.enabled = false;
            Ballz.instance.LaunchTo(pos);
        }
    }
}

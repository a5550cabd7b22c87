/*
 * Resizes the bottom bar to the gap left under the box rows. BoxGroupScript.SetDeadLine calls
 * SetBar, which adjusts the line, the collider and the dead-line child, cached in Awake. It stores
 * the bar's top edge in the static topY, where BonusScript parks caught bonuses.
 */
using UnityEngine;
/// <summary>
/// Bottom barrier under the playing field, sized to fit the rows of boxes.
/// </summary>
public class BottomBoundScript : MonoBehaviour
{
    private LineRenderer lr;
    private BoxCollider2D box;
    private GameObject deadLine;
    [HideInInspector]
    public static float topY;

    private void Awake()
    {
        lr = gameObject.GetComponent<LineRenderer>();
        box = gameObject.GetComponent<BoxCollider2D>();
        deadLine = gameObject.transform.GetChild(0).gameObject;
    }

    private void Start()
    {
        
    }

    private void Update()
    {
    }

    /// <summary>
    /// Align box position, allow for auto-scale
    /// </summary>
    /// <param name="height">finale height</param>
    public float SetBar(float height)
    {
        // With WORLD_HEIGHT 400 and a height of 130, the line centre is -335 and topY is -270.
        float ver = -BoxGroupScript.WORLD_HEIGHT + height / 2;
        topY = -BoxGroupScript.WORLD_HEIGHT + height;
        Vector3[] vect = new Vector3[2];
        vect[0] = new Vector3(-BoxGroupScript.WORLD_WIDTH, ver, 1);
        vect[1] = new Vector3(BoxGroupScript.WORLD_WIDTH, ver, 1);
        lr.SetPositions(vect);
        lr.widthMultiplier = height;
        // Computed from the collider's old height, so it must come before the resize below.
        float pos = (height - box.size.y) / 2;
        box.size = new Vector2(BoxGroupScript.WORLD_WIDTH * 2, height);
        box.offset = new Vector3(0, pos, 1);
        Debug.Log("pos = " + pos);
        // The shift is added to the dead line's current y, so every call moves it again.
        deadLine.transform.position = new Vector3(0, 
            deadLine.transform.position.y + height / 2 + pos + BoxGroupScript.instance.realWidth / 2, 0);
        return topY;
    }
}

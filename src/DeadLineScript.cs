using UnityEngine;

/// <summary>
/// Line above the bottom bar: a box touching it stops the game
/// </summary>
public class DeadLineScript : MonoBehaviour
{
    public static DeadLineScript instance;
    private bool reached;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(instance);
        }
        instance = this;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!reached && collision.gameObject.GetComponent<BoxScript>() != null)
        {
            reached = true;
            Ballz.instance.StartCoroutine(Ballz.instance.ShowContinue());
        }
    }

    /// <summary>
    /// Arms the line again after a continue
    /// </summary>
    public void Release()
    {
        reached = false;
    }
}

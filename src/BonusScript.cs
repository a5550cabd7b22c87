using UnityEngine;

/// <summary>
/// Actions for every bonus, such as Init, DIE etc
/// </summary>
public class BonusScript : MonoBehaviour
{
    private Rigidbody2D body;
    public Sprite circle;
    private BoxCollider2D box;
    /// <summary>
    /// When player touches bonus, and ball not reach bottom yet
    /// </summary>
    private bool active;
    /// <summary>
    /// When there is no ball or it's reach bottom line
    /// call to collect this bonus
    /// </summary>
    private bool live;
    /// <summary>
    /// Current row for each bonus
    /// </summary>
    private int row;

    private float speed = 600;
    private float speedCollect = 1000;
    /// <summary>
    /// Point for final shot
    /// </summary>
    [HideInInspector]
    public Transform target;

    public AudioClip hitSound;

    private void Start()
    {
        body = gameObject.GetComponent<Rigidbody2D>();
        box = gameObject.GetComponent<BoxCollider2D>();
        active = true;
        live = true;
    }

    private void Update()
    {
        if(target != null)
        {
            // launch final shot to target
            float step = speedCollect * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position,
                target.position, step);
        }
    }

    public void UpdateRow()
    {
        row++;
    }

    public void SetRow(int _row)
    {
        // Logs the previous row, since the assignment follows.
        Debug.Log("set Row " + row);
        row = _row;
    }

    public BonusManager.Bonus GetBonus()
    {
        return new BonusManager.Bonus(transform.position.x, row);
    }

    /// <summary>
    /// The first ball contact turns the bonus into a small falling circle. A caught bonus landing
    /// on the bottom is parked there. An uncaught one reaching the bottom is removed.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (active)
        {
            if (collision.gameObject.tag == "Ball" && live)
            {
                // Cleared first so later ball contacts do not count the catch again.
                live = false;
                SoundController.control.PlayClip(hitSound);
                BonusManager.instance.BonusCatch(gameObject);
                // Caught bonuses drop at 600 units/s toward the bottom bar.
                body.velocity = Vector2.down * speed;
                gameObject.transform.localScale = new Vector3(35, 35, 0);
                gameObject.GetComponent<SpriteRenderer>().sprite = circle;
                gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                box.isTrigger = true;
                box.size = new Vector2(0.5f, 0.5f);
            }
            if (collision.gameObject.name == "BottomBound" && !live)
            {
                body.velocity = Vector2.zero;
                body.bodyType = RigidbodyType2D.Static;
                active = false;
                // The bonus is frozen 10 units above the bar top until Collect sends it to the
                // ball.
                gameObject.transform.position = new Vector3(gameObject.transform.position.x, 
                                                            BottomBoundScript.topY + 10, 0);
            }
            else if(collision.gameObject.name == "BottomBound" && live)
            {
                BonusManager.instance.BonusDie(gameObject);
            }
        }
    }
}

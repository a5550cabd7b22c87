using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Class for Default box behavior. Boxes move from the top of the screen to the bottom.
/// A box loses health when hit by a ball and dies when its health runs out.
/// </summary>
public class BoxScript : MonoBehaviour
{
    private Text healthText;
    private int health;
    private int startHealth;
    private string hexColor;
    private Color color;
    private SpriteRenderer sr;
    private int row;
    public AudioClip hitSound;
    private string beforeColor;

    /// <summary>
    /// The health text must sit at child 0 of child 0.
    /// </summary>
    private void Awake()
    {
        healthText = transform.GetChild(0).GetChild(0).GetComponent<Text>();
        sr = gameObject.GetComponent<SpriteRenderer>();
        beforeColor = string.Empty;
    }

    private void Start()
    {
        // World 1 uses square boxes with a box collider. Every other world uses round ones with a
        // circle collider.
        if (GameController.control.gi.currentWorld == 1)
        {
            gameObject.GetComponent<BoxCollider2D>().enabled = true;
            gameObject.GetComponent<CircleCollider2D>().enabled = false;
            sr.sprite = Resources.Load<Sprite>("box");
        }
        else
        {
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
            gameObject.GetComponent<CircleCollider2D>().enabled = true;
            sr.sprite = Resources.Load<Sprite>("box_ball");
        }
    }

    public void UpdateRow()
    {
        row++;
    }

    public void SetRow(int _row)
    {
        row = _row;
    }

    /// <summary>
    /// Set Box's Health to (int) value
    /// </summary>
    public int Health
    {
        get
        {
            return health;
        }
        set
        {
            health = value;
            startHealth = value;
            ColorCheck();
            healthText.text = health.ToString();
        }
    }

    /// <summary>
    /// Return box from part of Core method - Countdown of Health
    /// </summary>
    public BoxesManager.Box GetBox()
    {
        return new BoxesManager.Box(transform.position.x, row, health);
    }

    /// <summary>
    /// When touches by Ball, decreases Health
    /// If Health is under 0, call for Box to die
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Ball")
        {
            SoundController.control.PlayClipOncePerTime(hitSound, 0.03f);
            // Each ball contact removes exactly one point. At 0 the sprite is hidden and
            // BoxesManager gets the starting health.
            health--;
            healthText.text = health.ToString();
            if (health <= 0)
            {
                GetComponent<SpriteRenderer>().enabled = false;
                BoxesManager.instance.BoxDie(gameObject, startHealth);
            }
            else
            {
                ColorCheck();
            }
            
        }
    }

    /// <summary>
    /// Calculate box color in rainbow view based on Health
    /// </summary>
    private void ColorCheck()
    {
        // Bands are checked from low to high, so each health value falls in the first band whose
        // limit it is under.
        if (health < 5)
        {
            hexColor = "#00B4CF"; //Light Blue
        }
        else if (health < 10)
        {
            hexColor = "#009EF5"; //Blue
        }
        else if (health < 20)
        {
            hexColor = "#1089F4"; //Jordy Blue
        }
        else if (health < 30)
        {
            hexColor = "#3645AF"; //Iris
        }
        else if (health < 40)
        {
            hexColor = "#5C2EB1"; //Purple
        }
        else if (health < 50)
        {
            hexColor = "#931BA9"; //Tyrian Purple
        }
        else if (health < 70)
        {
            hexColor = "#E81457"; //Wild Strawberry
        }
        else if (health < 90)
        {
            hexColor = "#F43828"; //Red
        }
        else if (health < 120)
        {
            hexColor = "#FF4B0A"; //International Orange
        }
        else if (health < 150)
        {
            hexColor = "#FF8E00"; //Orange
        }
        else if (health < 180)
        {
            hexColor = "#FFE819"; //Yellow
        }
        else if (health < 210)
        {
            hexColor = "#C5D81E"; //April green
        }
        else if (health < 250)
        {
            hexColor = "#7FBC39"; //Yellow Green
        }
        else if (health < 300)
        {
            hexColor = "#3FA742"; //Green
        }
        else if (health < 350)
        {
            hexColor = "#008C7D"; //Planet Green
        }
        else if (health < 400)
        {
            hexColor = "#1A5B54"; //Seaweed
        }
        else if (health < 500)
        {
            hexColor = "#370CE8"; //Fluorescent blue
        }
        else
        {
            hexColor = "#2C119D"; //ultramarine blue
        }
        // The material colour is only rebuilt when the band changes. beforeColor starts empty so
        // the first call always sets it.
        if (!beforeColor.Equals(hexColor))
        {
            beforeColor = hexColor;
            color = GameController.ColorTypeConverter.HexToColor(hexColor);
            sr.material.color = color;
        }
    }
}

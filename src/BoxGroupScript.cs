using UnityEngine;
/// <summary>
/// Singleton Class for Boxes Auto move
/// </summary>
public class BoxGroupScript : MonoBehaviour
{
    /// <summary>
    /// World axis
    /// </summary>
    [HideInInspector]
    public static int WORLD_WIDTH = 240;
    [HideInInspector]
    public static int WORLD_HEIGHT = 400;
    /// <summary>
    /// Size of upper and lower bar
    /// </summary>
    [HideInInspector]
    public static float TOP_BAR_HEIGHT = 60;
    [HideInInspector]
    public static float BOTTOM_BAR_HEIGHT = 100;
    /// <summary>
    /// Padding beetween boxes
    /// </summary>
    [HideInInspector]
    public static int PADDING_TRACE_VAL;

    [HideInInspector]
    public float realPadding;
    [HideInInspector]
    public float realWidth;
    [HideInInspector]
    public float size;

    /// <summary>
    /// Singleton instance
    /// </summary>
    [HideInInspector]
    public static BoxGroupScript instance;
    public GameObject bottomBound;
    public GameObject particles;
    private ParticleSystem ps;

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
        // Runs in Awake so realWidth and realPadding are ready before other scripts read them in
        // Start.
        PrepareGroup();
    }

    private void Start()
    {
        ps = particles.GetComponent<ParticleSystem>();
        SetDeadLine();
    }

    public void Particles(GameObject go)
    {
        particles.transform.position = go.transform.position;
        ps.GetComponent<ParticleSystemRenderer>().material.color = go.GetComponent<SpriteRenderer>().material.color;
        ps.Play();
    }

    /// <summary>
    /// Sets padding, width for every box in row
    /// Settings wiil  change when more, or less than 7 boxes in row
    /// </summary>
    public void PrepareGroup()
    {
        float boxWidth = getBoxWidth();
        float pad = getPadding();
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            Transform ch = gameObject.transform.GetChild(i);
            SpriteRenderer ren = ch.gameObject.GetComponent<SpriteRenderer>();
            // Sprite bounds include the current scale, so sizes depend on the prefab's scale at
            // this moment.
            size = ren.bounds.size.x;
            realWidth = boxWidth * size;
            realPadding = pad * size;
            ch.position = new Vector3(-WORLD_WIDTH + realWidth * i + realPadding + realPadding * i + realWidth / 2, 
                WORLD_HEIGHT + realWidth / 2, 1);
            ch.localScale = new Vector3(boxWidth, boxWidth, 1);
        }
    }

    /// <summary>
    /// Final height, upper bar, lower bar need, because height is variable
    /// </summary>
    private void SetDeadLine()
    {
        float height = WORLD_HEIGHT * 2 - (TOP_BAR_HEIGHT + BOTTOM_BAR_HEIGHT + instance.realWidth);
        int cntRows = (int)(height / (realWidth + realPadding));
        float gap = height - cntRows * (realWidth + realPadding) + BOTTOM_BAR_HEIGHT;
        float shiftedY = bottomBound.GetComponent<BottomBoundScript>().SetBar(gap);
        // The ball launch row and skill buttons sit on the bar top.
        GameObject.Find("BallGroup").transform.position = new Vector3(0, shiftedY, 0);
        SkillsButtons.instance.PlaceTo(shiftedY);
    }

    public float getBoxWidth()
    {
        // With 7 per row and padding value 0 this is 240/8 = 30.
        return WORLD_WIDTH / (BoxesManager.MAX_IN_ROW + 1) +
               PADDING_TRACE_VAL;
    }

    public float getPadding()
    {
        // For example, 30/8 - 0 = 3.75.
        return getBoxWidth() / (BoxesManager.MAX_IN_ROW + 1) -
               PADDING_TRACE_VAL;
    }
    // Update is called once per frame
    void Update()
    {

    }
}

/*
 * Places and sizes the single bonus slot, its first child. It copies the box width and padding
 * from BoxGroupScript, which computes them in its Awake before this Start runs. The slot is
 * centered on column 0, half a box above the top edge.
 */
using UnityEngine;
/// <summary>
/// Settings for Bonus(big circle) position
/// </summary>
public class BonusGroupScript : MonoBehaviour
{
    [HideInInspector]
    public float size;
    [HideInInspector]
    public float realWidth;
    [HideInInspector]
    public float realPadding;
    
    private void Start()
    {
        PrepareGroup();
    }

    private void Update()
    {

    }

    void PrepareGroup()
    {
        // Slot for Bonus
        Transform ch = gameObject.transform.GetChild(0);
        SpriteRenderer ren = ch.gameObject.GetComponent<SpriteRenderer>();
        size = ren.bounds.size.x;
        realWidth = BoxGroupScript.instance.realWidth;
        realPadding = BoxGroupScript.instance.realPadding;
        Debug.Log(size + " " + realPadding + " " + realWidth);
        
        ch.position = new Vector3(-BoxGroupScript.WORLD_WIDTH + realPadding + realWidth / 2, 
            BoxGroupScript.WORLD_HEIGHT + realWidth / 2, 1);
        // The scale is the box width divided by 1.2, so the slot is drawn smaller than a box.
        ch.localScale = new Vector3(realWidth * 1 / 1.2f, realWidth * 1 / 1.2f, 1);
    }
}

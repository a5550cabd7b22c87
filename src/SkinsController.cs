/*
 * Holds a fixed table of five colour strings on one instance kept across scene loads. GetSkin
 * returns an entry by index.
 */
using UnityEngine;

/// <summary>
/// Skins for balls and aim line
/// </summary>
public class SkinsController : MonoBehaviour
{
    public static SkinsController control;

    private Skin[] skins = {
        new Skin("#FFFFFF"),
        new Skin("#FFE819"),
        new Skin("#E81457"),
        new Skin("#7FBC39"),
        new Skin("#00B4CF")
    };

    private void Awake()
    {
        if (control == null)
        {
            DontDestroyOnLoad(gameObject);
            control = this;
        }
        else if (control != this)
        {
            // A later copy destroys its whole object, so only the first controller survives.
            Destroy(gameObject);
        }
    }

    public Skin GetSkin(int id)
    {
        // An id outside 0 to 4 throws IndexOutOfRangeException.
        return skins[id];
    }
}

public class Skin
{
    private string color;

    public Skin(string _color)
    {
        color = _color;
    }

    /// <summary>
    /// Color as "#RRGGBB"
    /// </summary>
    public string GetColor()
    {
        return color;
    }
}

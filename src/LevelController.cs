/*
 * Counts finished rounds on one instance that is kept across scene loads. Each Up adds one and
 * logs the new total.
 */
using UnityEngine;

/// <summary>
/// Player's level, made of finished rounds
/// </summary>
public class LevelController : MonoBehaviour
{
    public static LevelController control;
    [HideInInspector]
    public int rounds;

    private void Awake()
    {
        if (control == null)
        {
            DontDestroyOnLoad(gameObject);
            control = this;
        }
        else if (control != this)
        {
            Destroy(gameObject);
        }
    }

    public void Up()
    {
        rounds++;
        Debug.Log("level rounds " + rounds);
    }
}

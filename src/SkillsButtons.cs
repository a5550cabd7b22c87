/*
 * Shows or hides the three skill buttons, moves them to a given height and applies the skills.
 * Shake goes to BallsManager, and double speed sets the engine's time scale to 2 until
 * ReleaseSpeed sets it back to 1.
 */
using UnityEngine;

/// <summary>
/// Skill buttons on the bottom bar: shake, double speed, magnet
/// </summary>
public class SkillsButtons : MonoBehaviour
{
    public static SkillsButtons instance;
    public GameObject shakeButton;
    public GameObject doubleSpeedButton;
    public GameObject magnetButton;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // The older component is destroyed, not its object, and the newest one always becomes
            // the instance.
            Destroy(instance);
        }
        instance = this;
    }

    public void ShowShakeVisibility(bool visible)
    {
        shakeButton.SetActive(visible);
    }

    public void DoubleSpeedVisibility(bool visible)
    {
        doubleSpeedButton.SetActive(visible);
    }

    public void ShowMagnetVisibility(bool visible)
    {
        magnetButton.SetActive(visible);
    }

    public void ReleaseSpeed()
    {
        Time.timeScale = 1;
    }

    /// <summary>
    /// Puts the buttons on the bar top
    /// </summary>
    public void PlaceTo(float y)
    {
        GameObject[] buttons = { shakeButton, doubleSpeedButton, magnetButton };
        for (int i = 0; i < buttons.Length; i++)
        {
            Vector3 pos = buttons[i].transform.position;
            // Only y changes. Each button keeps its x and z.
            buttons[i].transform.position = new Vector3(pos.x, y, pos.z);
        }
    }

    public void Shake()
    {
        BallsManager.instance.Shake();
    }

    public void DoubleSpeed()
    {
        Time.timeScale = 2;
    }
}

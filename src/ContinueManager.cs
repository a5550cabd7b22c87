using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One continue per game after a rewarded ad, while the timer on the continue panel runs
/// </summary>
public class ContinueManager : MonoBehaviour
{
    public static ContinueManager manager;
    public Text timerText;

    private static int MAX_CONTINUES = 1;
    private static int WAIT_SECONDS = 5;
    private int continues;
    private bool continued;

    private void Awake()
    {
        if (manager == null)
        {
            manager = this;
        }
        else if (manager != this)
        {
            Destroy(manager);
        }
        manager = this;
    }

    public bool AvailableContinue()
    {
        return continues < MAX_CONTINUES;
    }

    /// <summary>
    /// Counts down on the continue panel; the game ends if the player has not continued
    /// </summary>
    public IEnumerator SetTimer()
    {
        continued = false;
        for (int i = WAIT_SECONDS; i > 0 && !continued; i--)
        {
            timerText.text = i.ToString();
            yield return new WaitForSeconds(1f);
        }
        if (!continued)
        {
            Ballz.instance.continuePanel.SetActive(false);
            Ballz.instance.GameOver();
        }
    }

    /// <summary>
    /// Continue button: shows the rewarded ad
    /// </summary>
    public void Continue()
    {
        continued = true;
        AppoDealController.control.ShowRewardedVideo();
    }

    /// <summary>
    /// The ad was watched: play goes on
    /// </summary>
    public void Rewarded()
    {
        continues++;
        Ballz.instance.ReleaseGame();
    }
}

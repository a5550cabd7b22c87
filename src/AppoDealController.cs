/*
 * Keeps a single instance across scene loads and passes banner and rewarded-video calls through to
 * the ad network. When a video finishes, the continue reward goes to ContinueManager.
 */
using UnityEngine;
using AdNetwork;

/// <summary>
/// Banner and rewarded video of the ad network
/// </summary>
public class AppoDealController : MonoBehaviour, IRewardedVideoListener
{
    public static AppoDealController control;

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

    public void showBanner()
    {
        // The banner is shown only while the save's adDisabled flag is off. Hiding is
        // unconditional.
        if (!GameController.control.gi.adDisabled)
        {
            Ads.ShowBanner();
        }
    }

    public void HideBanner()
    {
        Ads.HideBanner();
    }

    public bool IsRewardReady()
    {
        return Ads.IsRewardedVideoReady();
    }

    public void ShowRewardedVideo()
    {
        Ads.ShowRewardedVideo(this);
    }

    public void OnRewardedVideoFinished()
    {
        ContinueManager.manager.Rewarded();
    }
}

/*
 * Drives the rate dialog's two buttons: both record rating progress in AchieveController, and
 * RateNow also opens the store page for the platform. Closing deactivates the dialog and, if Show
 * asked for it, resumes Ballz's ad decision.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateScript:MonoBehaviour {

	private bool needCallback;

	void Start() {

    }

    void Update () {
		
	}

	/// <summary>
	/// Remembers whether closing this dialog must call Ballz.ContinueAdDecision.
	/// </summary>
	public void Show(bool _needCallback) { 	
		needCallback = _needCallback;
	}

	public void RateNow() {
        SoundController.control.ClickSound();

        AchieveController.instance.UpdateSimpleRate();
        AchieveController.instance.Rated();

        switch (Application.platform) {
            case (RuntimePlatform.Android):
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.caldavel.royalballs");
                break;
            case (RuntimePlatform.IPhonePlayer):
                Application.OpenURL("https://itunes.apple.com/app/royal-ballz/id1210767791");
                break;
            // Any platform other than iPhone opens the Google Play page.
            default:
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.caldavel.royalballs");
                break;
        }

		
		// The toast shown afterwards re-shows the panel and hides it after 1.5 seconds.
		CallbackIssue();
		ModalController.instance.ShowToast("Thank you!");
	}

	public void RateLater() {
        SoundController.control.ClickSound();

        AchieveController.instance.UpdateSimpleRate();

        CallbackIssue();
        ModalController.instance.HidePanel();
	}

	/// <summary>
	/// Only deactivates the dialog; each caller deals with the panel itself.
	/// </summary>
	private void CallbackIssue() {
		if (needCallback) {
			Ballz.instance.ContinueAdDecision();
		}

		gameObject.SetActive(false);
	}
}

/*
 * Drives the share dialog's buttons: both record share progress in AchieveController, then close
 * the dialog and optionally resume Ballz's ad decision.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareScript : MonoBehaviour
{
    private bool needCallback;

    void Start()
    {

    }

    void Update()
    {

    }

	public void Show (bool _needCallback)
	{
		needCallback = _needCallback;
	}

    /// <summary>
    /// No sharing happens here; this records the share achievement and thanks the player.
    /// </summary>
    public void ShareNow()
    {
        SoundController.control.ClickSound();

        AchieveController.instance.UpdateShare();
        AchieveController.instance.Shared();
        CallbackIssue();
        ModalController.instance.ShowToast("Thank you!");
	}

    public void ShareLater()
    {
        SoundController.control.ClickSound();
        AchieveController.instance.UpdateShare();
        CallbackIssue();
        ModalController.instance.HidePanel();
    }

    /// <summary>
    /// Deactivates the dialog after the optional callback; the panel is left to the caller.
    /// </summary>
    private void CallbackIssue()
    {
        if (needCallback)
        {
            Ballz.instance.ContinueAdDecision();
        }

        gameObject.SetActive(false);
    }
}

/*
 * Singleton surviving scene loads that shows modal windows over one shared background panel. Each
 * Show method activates the panel and the modal's GameObject, then passes its data to the modal's
 * script. Toasts hide themselves and the panel after 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ModalController : MonoBehaviour
{
	public static int DAILY_MODAL = 1;
	public static int SKIN_MODAL = 2;
	public static int RATE_MODAL = 3;
	public static int TOAST_MODAL = 4;
	public static int ADV_MODAL = 5;
	public static int SHARE_MODAL = 6;

	/// <summary>
	/// TOP and MIDDLE both equal 0.
	/// </summary>
	public const int TOP = 0;
	public const int MIDDLE = 0;


	public GameObject rateModal;
	public GameObject toastModal;
	public GameObject shareModal;
	public GameObject adModal;
	public GameObject panel;

	public static ModalController instance;

	void Awake ()
	{
		if (instance == null) {
			DontDestroyOnLoad (gameObject);
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}
	}


	public void ShowRateModal (int location, bool needCallback)
	{
		ShowPanel ();
		rateModal.SetActive (true);
		rateModal.GetComponent<RateScript> ().Show (needCallback);
	}

	public void ShowShareModal (int location, bool needCallback)
	{
		ShowPanel ();
		shareModal.SetActive (true);
		shareModal.GetComponent<ShareScript> ().Show (needCallback);
	}

	public void ShowAdModal (AdsController.Ad ad, AdsController.AdMedia admedia, bool needCallback)
	{
		ShowPanel ();
		adModal.SetActive (true);
		adModal.GetComponent<AdScript> ().Show (ad, admedia, needCallback);
	}

	public void ShowPanel ()
	{
		panel.SetActive (true);
	}

	public void HidePanel ()
	{
		panel.SetActive (false);
	}

	public void ShowToast (string msg)
	{
		ShowPanel ();
		toastModal.SetActive (true);
		toastModal.GetComponent<ToastScript> ().Show (msg);

		// Stopping by name cancels a pending hide started the same way, so a new toast stays
		// visible for a full 1.5 seconds.
		StopCoroutine ("DelayedHideToast");
		StartCoroutine ("DelayedHideToast");
	}

	private IEnumerator DelayedHideToast ()
	{
		yield return new WaitForSeconds (1.5f);
		toastModal.SetActive (false);
		// Hides the shared panel too, whatever other modal is using it.
		HidePanel ();
	}
}

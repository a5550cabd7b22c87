/*
 * Fills an ad panel from an AdsController ad and its media, and reports shown, clicked and closed
 * events to AdsController. The panel is hidden through ModalController either from the close
 * button or shortly after a click opens the ad link.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdScript : MonoBehaviour {

	bool needCallback;

	AdsController.Ad ad;

	AdsController.AdMedia media;

	public GameObject topClose;
	public Image header;
	public Image icon;
	public Text nameApp;
	public Text descApp;
	public Text rateNum;
	public Text loadNum;

	public void Show(AdsController.Ad _ad, AdsController.AdMedia adMedia, bool _needCallback) {
		needCallback = _needCallback;

		ad = _ad;

		media = adMedia;

		Init();

		AdsController.instance.AdShown(ad);

		StartCoroutine(ShowClose());
	}

	/// <summary>
	/// The close button appears only 3 s after Show; CheckCallback hides it again, so the next Show
	/// starts without it.
	/// </summary>
	private IEnumerator ShowClose() {
		yield return new WaitForSeconds(3f);
		topClose.SetActive(true);
	}

	public void Init() {
		gameObject.GetComponent<Image>().color = GameController.ColorTypeConverter.HexToColor(ad.bg_color);
		header.overrideSprite = media.header;
		icon.overrideSprite = media.icon;
		nameApp.text = ad.name;
		descApp.text = ad.desc;
		// Both counts are random rather than taken from the ad: (int) truncates a value in [2, 10)
		// to 2 through 9, and one in [20, 50) to 20 through 49.
		rateNum.text = ((int)GetRandomNumber(2,10)).ToString() + " thousands";
		loadNum.text = ((int)GetRandomNumber(20,50)).ToString() + " thousands";
	}

	public void ClickAd() {
		SoundController.control.ClickSound();
		AdsController.instance.AdClicked(ad);
		Application.OpenURL(ad.link);
		StartCoroutine("DelayedCallback");
	}

	private IEnumerator DelayedCallback() {
		yield return new WaitForSeconds(0.1f);
		CheckCallback();
	}

	public void DisableAd() {
		SoundController.control.ClickSound();
		CheckCallback();
	}

	private void CheckCallback() {
		AdsController.instance.AdClosed(ad);
		topClose.SetActive(false);
		gameObject.SetActive(false);
		ModalController.instance.HidePanel();
	}

	public double GetRandomNumber(double minimum, double maximum)
     {
         System.Random random = new System.Random();
         return random.NextDouble() * (maximum - minimum) + minimum;
     }

}

/*
 * Fetches a list of cross-promotion ads from a web server, preloads the images for one ad at a
 * time, and decides when that ad may appear as an interstitial. Init posts the platform, the app
 * name and the persisted watched list; WaitForAdRequest parses the JSON reply into adResponse,
 * then PreloadAd takes the next ad from GetAd and starts two image downloads into a fresh AdMedia.
 * IsAdAvailable needs both sprites loaded, ads not disabled in GameController's GameInfo, and
 * enough seconds since showAdTime; ShowAd hands the ad to ModalController and restarts that timer.
 * AdShown and AdClicked report to the server and record the bundle id in the static AdInfo, which
 * Awake loads and saves back to adInfo.dat; AdClosed drops the current ad so the next one is
 * preloaded.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class AdsController : MonoBehaviour {

    public static AdsController instance;

    /// <summary>
    /// Sent as the "stat" form field by SendStatReport to tell the server which event happened.
    /// </summary>
    public static int SHOWN = 1;
    public static int CLICKED = 2;

    /// <summary>
    /// Parsed by JsonUtility, so field names must match the JSON keys; GetAd hands out ads only
    /// when status equals "ok".
    /// </summary>
    [Serializable]
    public class AdResponse {
        public string status;
        public Ad[] ads;
    }

    [Serializable]
	public class Ad {
		public string name;
		public string bundle_id;
		public string bg_color;
		public string desc;
		public string link;
		public string icon;
		public string header;
	}

    

    private string HOST_URL = "http://elvavan.example/games/";
    private string GET_ADS_PATH = "get_ads.php";
    private string REPORT_STAT_PATH = "report_stat.php";

    private string APP_NAME = "royal_balls";

    /// <summary>
    /// Platform codes sent as the "platform" form field; getPlatform returns ANDROID whatever
    /// device runs the game.
    /// </summary>
    private int ANDROID = 1;
    private int IOS = 2;
    private int DEFAULT = 3;

    /// <summary>
    /// Index of the next ad GetAd hands out; it only grows, so each ad in a response is handed out
    /// once.
    /// </summary>
    private int curAd = 0;
    private AdResponse adResponse;
    private Ad adEntity;
    private AdMedia adMedia;
    /// <summary>
    /// realtimeSinceStartup of the last show; starting at 0 means the first interstitial waits 45
    /// seconds from startup.
    /// </summary>
    private float showAdTime;

    /// <summary>
    /// Chooses between the 45-second first wait and the 120-second wait used after any ad has been
    /// shown.
    /// </summary>
    private bool isFirstInterstitial = true;
    private static float FIRST_SHOW_INTERSTITIAL_INTERVAL = 45f;
    private static float SHOW_INTERSTITIAL_INTERVAL = 120f;

    /// <summary>
    /// Static so AdInfo state is shared by every caller; Awake fills it before Start calls Init.
    /// </summary>
    public static AdInfo ai;



	/// <summary>
	/// The first instance loads and immediately saves the ad history, creating adInfo.dat if
	/// absent; later copies destroy themselves.
	/// </summary>
	void Awake() {
		if (instance == null) {
			instance = this;
            Load();
            Save();
        }
		else if (instance != this) {
			Destroy (gameObject);
		}
	} 

    void Start() {
        Init();

    }

    public void Init() {

        string url = HOST_URL + GET_ADS_PATH;
        WWWForm form = new WWWForm();
        int platform = getPlatform();

        form.AddField("platform", platform);
        form.AddField("app_name", APP_NAME);
        // GetWatched yields the bundle ids joined with colons, letting the server know which ads
        // were already watched.
        form.AddField("watched", ai.GetWatched());

        Debug.Log("watched " + ai.GetWatched());

        WWW www = new WWW(url, form);
        // The reply is handled asynchronously, so no ad is preloaded until WaitForAdRequest
        // finishes.
        StartCoroutine(WaitForAdRequest(www));
    }

    public void Load() {
        if (File.Exists(Application.persistentDataPath + "/adInfo.dat")) {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.OpenRead(Application.persistentDataPath + "/adInfo.dat");
            ai = (AdInfo)bf.Deserialize(file);
            file.Close();
        }
        else {
            ai = new AdInfo();
        }
    }

    public void Save() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + "/adInfo.dat", FileMode.OpenOrCreate);
        bf.Serialize(file, ai);
        file.Close();
    }

    /// <summary>
    /// Besides reporting the click, this stores the bundle id in the watched list sent with the
    /// next Init.
    /// </summary>
    public void AdClicked(Ad ad) {
        SendStatReport(CLICKED, ad);
        ai.WatchAd(ad.bundle_id);
        Save();
    }

    /// <summary>
    /// Besides reporting, this adds the bundle id to the shown list; a third showing also marks it
    /// watched.
    /// </summary>
    public void AdShown(Ad ad) {
        SendStatReport(SHOWN, ad);
        ai.ShowAd(ad.bundle_id);
        Save();
    }

    /// <summary>
    /// With adEntity cleared PreloadAd takes the next ad; once the list is used up adEntity stays
    /// null and IsAdAvailable returns false.
    /// </summary>
    public void AdClosed(Ad ad) {
        adEntity = null;
        PreloadAd();
    }

    /// <summary>
    /// Does nothing while an ad is held; a new AdMedia discards earlier sprites, and the icon and
    /// header downloads finish independently.
    /// </summary>
    private void PreloadAd() {
        if (adEntity == null) {
            
            adEntity = GetAd();
           
            if (adEntity != null) {
                Debug.Log("ad taken " + adEntity.name);
                adMedia = new AdMedia();
                StartCoroutine(DownloadImage(adEntity.icon, true));
                StartCoroutine(DownloadImage(adEntity.header, false));
            }
        }
    }

    

    private void SendStatReport(int stat, Ad ad) {

        string url = HOST_URL + REPORT_STAT_PATH;
        WWWForm form = new WWWForm();
        int platform = getPlatform();

        form.AddField("platform", platform);
        form.AddField("app_name", APP_NAME);
        form.AddField("bundle_id", ad.bundle_id);
        form.AddField("stat", stat);

        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequest(www));
    }

    private int getPlatform() {
        return ANDROID;
    }

    public bool IsAdAvailable() {
        // Worked case: after a show at t=50 s, with the first ad already shown, the next is
        // available once realtimeSinceStartup exceeds 170.
        if (adEntity != null && adMedia != null) {

            Debug.Log("ad is available " + adMedia.IsReady());

            if (adMedia.IsReady() && !GameController.control.gi.adDisabled) {
                if (isFirstInterstitial) {
                    return Time.realtimeSinceStartup - showAdTime > FIRST_SHOW_INTERSTITIAL_INTERVAL;
                } else {
                    return Time.realtimeSinceStartup - showAdTime > SHOW_INTERSTITIAL_INTERVAL;
                }
            }
        }
        return false;
    }

    public void ShowAd(bool needCallback) {
        Debug.Log("try show ad");
        if (IsAdAvailable()) {

            // Cleared here so every later wait uses SHOW_INTERSTITIAL_INTERVAL.
            isFirstInterstitial = false;

            ModalController.instance.ShowAdModal(adEntity, adMedia, needCallback);
            UpdateAdDelay();
        }
    }

    public void UpdateAdDelay() {
        showAdTime = Time.realtimeSinceStartup;
    }

    IEnumerator WaitForRequest(WWW www) {
        yield return www;

        // check for errors
        if (www.error == null) {
            Debug.Log("WWW text: " + www.text);

        } else {
            Debug.Log("WWW Error: " + www.error);
        }
    }

    /// <summary>
    /// On a network or parse error adResponse keeps its earlier value, null on first run, and
    /// PreloadAd then finds no ad.
    /// </summary>
    IEnumerator WaitForAdRequest(WWW www) {
        yield return www;

        // check for errors
        if (www.error == null) {
            try {
                adResponse = JsonUtility.FromJson<AdResponse>(www.text);
            }
            catch (Exception e) {
                Debug.Log(e.Message);
            }


        } else {
            Debug.Log("WWW Error: " + www.error);
        }

        PreloadAd();
    }

    public Ad GetAd() {
        try {
            // Same as curAd < Length: with 3 ads it returns ads[0], ads[1], ads[2], then null.
            if (adResponse != null && adResponse.status == "ok" && adResponse.ads != null && adResponse.ads.Length >= curAd + 1) {

                return adResponse.ads[curAd++];
            }
        } catch (Exception e) {
            Debug.Log(e.Message);
        }

        return null;
    }

    /// <summary>
    /// On a download error the sprite stays null, so AdMedia.IsReady stays false and this ad is
    /// never offered.
    /// </summary>
    private IEnumerator DownloadImage(string url, bool isIcon) {

        WWW www = new WWW(url);
        yield return www;
        if (www.error != null) {
            yield break;
        }

        // Created at the downloaded size; LoadImageIntoTexture then fills it, and the sprite uses
        // a centred pivot and 100 pixels per unit.
        Texture2D texture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.DXT1, false);
        www.LoadImageIntoTexture(texture);

        Rect rec = new Rect(0, 0, texture.width, texture.height);
        Sprite spriteToUse = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);


        if(isIcon) {
            adMedia.icon = spriteToUse;
        } else {
            adMedia.header = spriteToUse;
        }

        Debug.Log("url loaded - " + url);
        www.Dispose();
        www = null;
    }


    /// <summary>
    /// Holds the two sprites of the preloaded ad; IsReady reports whether both downloads succeeded.
    /// </summary>
    public class AdMedia {
        public Sprite icon;
        public Sprite header;

        public bool IsReady() {
            return icon != null && header != null;
        }
    }

    public class AdList {

    }

    [Serializable]
    public class AdInfo {
        public string[] watchedList;
        public int currentAd;
        public int currentShow;
        public string[] shownList;

        public AdInfo() {
            currentAd = 0;
            currentShow = 0;
            watchedList = new string[20];
            shownList = new string[20];          
        }

        /// <summary>
        /// Wraps the write index: after 20 entries, the 21st name overwrites slot 0.
        /// </summary>
        public void WatchAd(string name) {
            if (currentAd > watchedList.Length - 1) {
                currentAd = 0;
            }
            Debug.Log("current ad " + currentAd);
            watchedList[currentAd++] = name;
        }

        public void ShowAd(string name) {
            // Data loaded from a file lacking this field, or holding a shorter array, gets a fresh
            // 20-slot list, losing the old entries.
            if(shownList == null) {
                shownList = new string[20];
            } else if(shownList.Length < 20) {
                shownList = new string[20];
            }
               
            if (currentShow > shownList.Length - 1) {
                currentShow = 0;
            }

            

            Debug.Log("currentShow " + currentShow);
            shownList[currentShow++] = name;

            CheckManyWatches(name);
        }

        /// <summary>
        /// Counts the name across shownList, including the entry just written; at 3 or more, each
        /// further showing appends another watched entry.
        /// </summary>
        private void CheckManyWatches(string name) {
            int repeats = 0;
            for(int i = 0; i < shownList.Length; i++) {
                if(shownList[i] != null && shownList[i].Equals(name)) {
                    repeats++;
                }
            }

            Debug.Log("repeats " + repeats);

            if(repeats >= 3) {
                Debug.Log("watched " + name);
                WatchAd(name);
            }
        }

        /// <summary>
        /// Skips empty slots and leaves a trailing colon: slots "a", "b" and nulls give "a:b:".
        /// </summary>
        public string GetWatched() {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < watchedList.Length; i++) {
                if (watchedList[i] != null) {
                    sb.Append(watchedList[i]).Append(":");
                }
            }

            return sb.ToString();
        }

    }

}

/*
 * Keeps the persistent game state for the session in a singleton that survives scene loads,
 * writing GameInfo to gameInfo.dat with BinaryFormatter after each change. Awake loads the file,
 * saves it back, and starts a one-time download of a share image into persistent storage. Load
 * rebuilds GameInfo through OldDiff when the stored code differs from giCode. The class also
 * offers colour hex conversion and short score formatting.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class GameController : MonoBehaviour {

    public static GameController control;

    public GameInfo gi;

    /// <summary>
    /// Compared with the stored GameInfo.code; a mismatch makes Load rebuild the state from the old
    /// data.
    /// </summary>
    private int giCode = 1;

    void Awake() {
		if (control == null) {
			DontDestroyOnLoad(gameObject);
			control = this;

            // Loading before saving makes sure gi exists and the file is written on first launch.
            control.Load();
            control.Save();

            StartCoroutine(PreloadShareTexture());
		} else if (control != this) {
			Destroy(gameObject);
		}
    }

    private IEnumerator PreloadShareTexture() {

        // Skipped once the image is stored; a failed download saves nothing, so the next launch
        // retries.
        if (!gi.isShareLoaded) {
            WWW www = new WWW("http://elvavan.example/games/images/royal_ballz/share.png");
            yield return www;
            if (www.error != null) {
                yield break;
            }
            // RGB24 drops alpha; the texture is destroyed once encoded to PNG bytes.
            Texture2D texture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.RGB24, false);
            www.LoadImageIntoTexture(texture);
            www.Dispose();
            www = null;

            byte[] bytes = texture.EncodeToPNG();
            Destroy(texture);
            File.WriteAllBytes(Application.persistentDataPath + "/share_image.png", bytes);

            // The flag is set and saved only when the file exists after writing.
            if (File.Exists(Application.persistentDataPath + "/share_image.png")) {
                gi.isShareLoaded = true;
                Save();

                Debug.Log("image loaded share");
            }
        }
    }

    public void Save() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + "/gameInfo.dat", FileMode.OpenOrCreate);
        bf.Serialize(file, gi);
        file.Close();
    }

    public void Load() {
        if (File.Exists(Application.persistentDataPath + "/gameInfo.dat")) {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.OpenRead(Application.persistentDataPath + "/gameInfo.dat");
            gi = (GameInfo)bf.Deserialize(file);


            // The new GameInfo copies only some fields: the old bestScore becomes bestSquareScore,
            // while bestBallScore, adDisabled and isShareLoaded start fresh.
            if (gi.code != giCode) {
                gi = new GameInfo(giCode).OldDiff(gi);
            }

            Debug.Log("Ad disabled = " + gi.adDisabled);

            file.Close();
        } else {
            gi = new GameInfo(giCode);
        }
    }

    /// <summary>
    /// The saved flag is what AdsController.IsAdAvailable checks, and the banner is hidden right
    /// away.
    /// </summary>
    public void DisableAd() {
        gi.adDisabled = true;
        Save();

        AppoDealController.control.HideBanner();
    }

    public void AddScore(int score) {
        gi.addScore(score);
        Save();
    }

    public void AddTotalScore(int score) {
        gi.AddTotalScore(score);
        Save();
    }

    public void SwitchSound() {
        gi.SwitchSound();
        Save();
    }

    public void SwitchWorld(int world) {
        gi.SwitchWorld(world);
        Save();
    }

    public void SelectSkin(int skinId) {
        gi.currentSkin = skinId;
        Save();
    }

    [Serializable]
    public class GameInfo {

        public int totalScore;
        public int bestScore;

        public int bestSquareScore;
        public int bestBallScore;

        public bool soundOn;
        public int currentSkin;
        public int currentWorld;

        public int code;
        public bool adDisabled;

        public bool isShareLoaded;

        public GameInfo(int _code) {
            this.totalScore = 0;
            this.bestScore = 0;

            this.bestSquareScore = 0;
            this.bestBallScore = 0;

            this.soundOn = true;
            this.currentSkin = 0;
            this.currentWorld = 1;

            this.code = _code;
            this.adDisabled = false;

            this.isShareLoaded = false;
        }

        /// <summary>
        /// Keeps a best per world: world 1 updates bestSquareScore, any other world bestBallScore;
        /// bestScore is left unchanged.
        /// </summary>
        public void addScore(int score) {

            if (currentWorld == 1) {
                if (score > bestSquareScore) {
                    bestSquareScore = score;
                }
            } else {
                if (score > bestBallScore) {
                    bestBallScore = score;
                }
            }

            
        }

        public void AddTotalScore(int score) {
            totalScore += score;
        }

        public void SwitchSound() {
            soundOn = !soundOn;
        }

        public void SwitchWorld(int world) {
            currentWorld = world;
        }

        /// <summary>
        /// Returns this so Load can assign the result of construction and copy in one expression.
        /// </summary>
        public GameInfo OldDiff(GameInfo gi) {
            this.totalScore = gi.totalScore;
            this.bestSquareScore = gi.bestScore;
            this.soundOn = gi.soundOn;
            this.currentSkin = gi.currentSkin;
            this.currentWorld = gi.currentWorld;
            return this;
        }
    }

    public static class ColorTypeConverter {
        /// <summary>
        /// Each channel is clamped and truncated: Color(1, 0.5, 0) gives 255, 127, 0 and "#FF7F00".
        /// </summary>
        public static string ToRGBHex(Color c) {
            return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
        }

        private static byte ToByte(float f) {
            f = Mathf.Clamp01(f);
            return (byte)(f * 255);
        }

        /// <summary>
        /// Expects a leading character such as '#' followed by six hex digits; alpha is 255, and
        /// shorter strings throw from Substring.
        /// </summary>
        public static Color HexToColor(string hex) {
            byte r = byte.Parse(hex.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, 255);
        }
    }

    public static string GetShortScore(int val) {
        // Integer division happens before the cast, so e.g. 1500 gives 1 and "1K", 2500000 gives
        // "2M", and 999 stays "999"; negative values never reach a suffix.
        double thousand = Math.Floor((double)(val / 1000));
        double million = Math.Floor((double)(val / 1000000));
        double milliards = Math.Floor((double)(val / 1000000000));

        return milliards >= 1 ? milliards + "B" : million >= 1 ? million + "M" : thousand >= 1 ? thousand + "K" : val.ToString();
    }
}

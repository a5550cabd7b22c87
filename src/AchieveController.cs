/*
 * Decides when to offer rating and sharing prompts and keeps their timing data as JSON in
 * timeInfo.dat. A single surviving instance loads the saved TimeInfo on Awake, and each public
 * action changes ti and writes it straight back to disk. The availability checks compare the
 * current time with the first-play time and with the last prompt time. The required gap since the
 * last prompt grows with the number of earlier prompts. The share check also needs
 * GameController's isShareLoaded flag.
 */
using UnityEngine;
using System.IO;

public class AchieveController : MonoBehaviour
{

	private static double START_ASK_RATE_AFTER = 600;
	private static double SIMPLE_ASK_RATE_INTERVAL = 24 * 60 * 60;
	private static double START_ASK_SHARE_AFTER = 12 * 60 * 60;
	private static double SIMPLE_ASK_SHARE_INTERVAL = 2 * 24 * 60 * 60;

	public TimeInfo timeInfo;

	[System.Serializable]
	public class TimeInfo
	{
		public double lastSimpleRate;
		public double startPlay;
		public int simpleRateCount;
		public double lastShare;
		public int shareCount;
		public bool needRate;
		public bool needShare;

		/// <summary>
		/// A fresh record stamps startPlay with the current time, so the 600 s and 12 h waits count
		/// from the first run that found no readable save.
		/// </summary>
		public TimeInfo()
		{
			startPlay = Time();
			lastSimpleRate = 0;
			lastShare = 0;
			simpleRateCount = 0;
			shareCount = 0;
			needRate = true;
			needShare = true;
		}

		public void Rated()
		{
			needRate = false;
		}

		public void Shared()
		{
			needShare = false;
		}

		public void UpdateSimpleRate()
		{
			lastSimpleRate = Time();
			simpleRateCount++;
		}

		public void UpdateShare()
		{
			lastShare = Time();
			shareCount++;
		}

		/// <summary>
		/// lastSimpleRate starts at 0, so the first ask passes once 600 s of play have gone by;
		/// after n asks the gap since the last one must exceed n days, e.g. 2 days after the second
		/// ask.
		/// </summary>
		public bool IsSimpleRateAvailable()
		{
			if (Time() - startPlay > START_ASK_RATE_AFTER
			    && needRate
			    && Time() - lastSimpleRate > SIMPLE_ASK_RATE_INTERVAL * simpleRateCount)
			{
				return true;
			}
			return false;
		}

		public bool IsShareAvailable()
		{
			if (Time() - startPlay > START_ASK_SHARE_AFTER
			    && needShare
			    && Time() - lastShare > SIMPLE_ASK_SHARE_INTERVAL * shareCount)
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Seconds between the fixed 1970 instant and DateTime.Now, as a double; every stored time
        /// uses this scale.
        /// </summary>
        private double Time() {
            System.TimeSpan diff = System.DateTime.Now.Subtract (new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc));
            return diff.TotalSeconds;
        }
	}
	[HideInInspector]
	public TimeInfo ti;

	public static AchieveController instance;

	void Awake()
	{
		if (instance == null)
		{
			DontDestroyOnLoad(gameObject);
			instance = this;

			// Saving right after loading writes a newly created record to disk on first launch, so
			// startPlay keeps its first value on later launches.
			instance.Load();
			instance.Save();
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}
	}

	public void CheckRate(bool needCallback)
	{
		if (IsRateAvailable())
		{
			ModalController.instance.ShowRateModal(0, needCallback);
		}
	}

	public void CheckShare(bool needCallback)
	{
		if (IsShareAvailable())
		{
			ModalController.instance.ShowShareModal(0, needCallback);
		}
	}

	public bool IsRateAvailable()
	{
		return ti.IsSimpleRateAvailable();
	}

	public bool IsShareAvailable()
	{
		return ti.IsShareAvailable() && GameController.control.gi.isShareLoaded;
	}

	public void UpdateSimpleRate()
	{
		ti.UpdateSimpleRate();
		Save();
	}

	public void UpdateShare()
	{
		ti.UpdateShare();
		Save();
	}

	public void Shared()
	{
		ti.Shared();
		Save();
	}

	public void Rated()
	{
		ti.Rated();
		Save();
	}

	public void Load()
	{
		if (File.Exists(Application.persistentDataPath + "/timeInfo.dat"))
		{
			try
			{
				ti = JsonUtility.FromJson<TimeInfo>(File.ReadAllText(Application.persistentDataPath + "/timeInfo.dat"));
			}
			catch (System.ArgumentException)
			{
				ti = null;
			}
			if (ti == null)
			{
				ti = new TimeInfo();
			}
		}
		else
		{
			ti = new TimeInfo();
		}
	}

	public void Save()
	{
		string json = JsonUtility.ToJson(ti);
		File.WriteAllText(Application.persistentDataPath + "/timeInfo.dat", json);
	}

}

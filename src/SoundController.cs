/*
 * Singleton surviving scene loads that plays sound effects through one AudioSource and stays
 * silent while GameInfo.soundOn is false. GoodSound, ClickSound and BadSound swap the source's
 * clip and Play it, cutting off the previous one, while PlayClip uses PlayOneShot so sounds
 * overlap. PlayClipOncePerTime throttles a clip to once per given interval.
 */
using System;
using UnityEngine;

using UnityEngine.Analytics;

public class SoundController : MonoBehaviour {

	public static SoundController control;
	[HideInInspector]
    private AudioSource audioSource;

    public AudioClip goodSound;
    public AudioClip badSound;
    public AudioClip clickSound;

    void Awake() {
		if (control == null) {
			DontDestroyOnLoad(gameObject);
			control = this;
            audioSource = gameObject.GetComponent<AudioSource>();
        } else if (control != this) {
			Destroy(gameObject);
		}
    }

	public void GoodSound() {
        audioSource.clip = goodSound;
        PlayCurrent();
    }

    public void ClickSound() {
        audioSource.clip = clickSound;
        PlayCurrent();
    }

    public void BadSound() {
        audioSource.clip = badSound;
        PlayCurrent();
    }

    private void PlayCurrent() {
        if (GameController.control.gi.soundOn) {
            audioSource.Play();
        }
    }

    public void PlayClip(AudioClip clip) {
        if (GameController.control.gi.soundOn) {
            audioSource.PlayOneShot(clip);  
        }
    }

    /// <summary>
    /// Seconds from Time() at the last throttled play; with time 0.2, calls at 10.0 and 10.1 play
    /// once, and 10.3 plays again.
    /// </summary>
    private double lastOnceTime = 0;
    public void PlayClipOncePerTime(AudioClip clip, float time) {
        if (GameController.control.gi.soundOn && (Time() - lastOnceTime > time)) {
            audioSource.PlayOneShot(clip);
            
            lastOnceTime = Time();
        }
    }

    /// <summary>
    /// Local time minus the Unix epoch; only differences between calls are used, so the time zone
    /// offset cancels out.
    /// </summary>
    private double Time() {
        TimeSpan span = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        return span.TotalSeconds;
    }

}

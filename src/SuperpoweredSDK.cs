/*
 * Wraps an Android Java music player class behind a Unity singleton. Awake keeps the first
 * instance across scenes and binds the Java class to the current activity through Unity's JNI
 * helpers. The other calls forward to static Java methods, converting seconds to milliseconds on
 * the way out and back again on the way in. Load state is polled through IsReady and IsFinished.
 * SmoothPlay and SmoothStop share one coroutine slot, so starting either one cancels a fade in
 * progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SuperpoweredSDK : MonoBehaviour
{
	public static SuperpoweredSDK instance;

	#region Private Variable

	private AndroidJavaClass unityPlayer;
	private AndroidJavaObject activity;
	private AndroidJavaObject context;

	private AndroidJavaClass musicPlay;
	#endregion

	#region Public Variable
	private float currVolume = VOLUME;
	#endregion

	#region Const Variable
	private const float VOLUME = 1.0f;
	#endregion

	[HideInInspector]
	public float musicLength;

	private bool isReady = false;
	private Coroutine coroutine;
	private void Awake()
	{
		// Later copies destroy themselves, so only one Java binding exists.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			InitInstance();
		}
		else if (instance != null)
		{
			Destroy(gameObject);
		}
	}

	void InitInstance()
	{
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		musicPlay = new AndroidJavaClass("com.minonia.superpowered.MusicPlay");
		musicPlay.CallStatic<string>("SetContext", activity);
	}

	public void LoadMusic(string path, bool isPlayAfterLoad = false, bool isLoop = false)
	{
		// musicLength stays 0 until UpdateMusicLength is called.
		isReady = false;
		musicLength = 0;
		musicPlay.CallStatic<string>("onSuperpoweredLoadMusic", path, isPlayAfterLoad, isLoop);
	}

	public void RemoveMusic(string path)
	{
	}

	private void SetReady(string ready)
	{
		if (ready == "1")
		{
			isReady = true;
		}
		else
		{
			isReady = false;
		}
	}

	public float[] GetBPM(string path)
	{
		string bpmStr = null;

		bpmStr = musicPlay.CallStatic<string>("onSuperpoweredGetBPM", path);

		return ParseBPM(bpmStr);
	}

	public string AndroidSdCardPath()
	{
		return musicPlay.CallStatic<string>("onSuperpoweredSDCardDir");
    }

    public string GetDeviceCountry()
    {
        return musicPlay.CallStatic<string>("GetDeviceCountry");
    }

    /// <summary>
    /// Expects the form bpm|offsetMs. The offset, in seconds, is moved by 0.835 of a beat and
    /// wrapped into one beat. For example, 120|100 gives a beat of 0.5 s and an offset of 0.1 +
    /// 0.4175 = 0.5175, which is over 0.5 and so becomes 0.0175. Null or empty text gives {100, 0},
    /// and a parse error keeps whatever had already been parsed.
    /// </summary>
    public float[] ParseBPM(string bpmStr)
	{
		float bpm = 100;
		float offset = 0;
		if (!string.IsNullOrEmpty(bpmStr))
		{
			try
			{
				string[] sArray = bpmStr.Split('|');

				bpm = float.Parse(sArray[0], CultureInfo.InvariantCulture);
				float beatTime = 60 / bpm;

				offset = (float.Parse(sArray[1], CultureInfo.InvariantCulture) / 1000) + 0.835f * beatTime ;

				if (offset > beatTime)
				{
					offset = offset % beatTime;
				}

			}
			catch
			{
			}
		}

		return new float[] { bpm, offset };
	}

	public void PlayMusic()
	{
		musicPlay.CallStatic<string>("onSuperpoweredPlay");
	}

	public void PauseMusic()
	{
		musicPlay.CallStatic<string>("onSuperpoweredPause");
	}

	public void SetSpeed(float speed)
	{
		musicPlay.CallStatic<string>("onSuperpoweredSetSpeed", speed);
	}

	public void UpdateMusicLength()
	{
		musicLength = musicPlay.CallStatic<int>("onSuperpoweredGetCurrentLength") / 1000.0f;
	}

	public void SetPosition(float position, bool andStop = false)
	{
		// The position is sent in milliseconds, and the last argument is always false.
		musicPlay.CallStatic<string>("onSuperpoweredSetPosition", position * 1000, andStop, false);
	}

	public float GetPosition()
	{
		float position = 0;
		position = musicPlay.CallStatic<float>("onSuperpoweredGetPosition") / 1000.0f;

		return position;
	}

	public float GetVolume()
	{
		return currVolume;
	}

	public void SetVolume(float volume)
	{
		musicPlay.CallStatic<string>("onSuperpoweredSetVolume", volume);
		currVolume = volume;
	}

	public bool IsPlaying()
	{
		return musicPlay.CallStatic<bool>("onSuperpoweredIsPlaying");
	}

	/// <summary>
	/// Result codes 0 and 2 both count as ready, and only 2 counts as finished.
	/// </summary>
	public bool IsReady()
	{
		int result = musicPlay.CallStatic<int>("onSuperpoweredLoadMusicResult");
		return (result == 0 || result == 2);
	}

	public bool IsFinished()
	{
		return (musicPlay.CallStatic<int>("onSuperpoweredLoadMusicResult") == 2);
	}

	/// <summary>
	/// Smooth Stop Sound within x second(s) (Fading)
	/// </summary>
	/// <param name="sec">second</param>
	public void SmoothStop(float sec)
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}
		coroutine = StartCoroutine(_SmoothStop(sec));
	}

	/// <summary>
	/// Smooth Play Sound within x second(s) (Fading)
	/// </summary>
	/// <param name="sec">second</param>
	public void SmoothPlay(float sec)
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}
		coroutine = StartCoroutine(_SmoothPlay(sec));
	}

	/// <summary>
	/// Acts only once the game has loaded. Pausing the app pauses playback and calls the Java
	/// background hook; resuming calls the play/pause toggle and then the foreground hook.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (Configuration.instance.gameloaded)
		{
			if (pauseStatus)
			{
				musicPlay.CallStatic<string>("onSuperpoweredPause");
				musicPlay.CallStatic<string>("onSuperpoweredBackground");
			}
			else
			{
				musicPlay.CallStatic<string>("onSuperpoweredPlayPause");
				musicPlay.CallStatic<string>("onSuperpoweredForeground");
			}
		}
    }

    void OnApplicationQuit()
    {
        musicPlay.CallStatic<string>("onSuperpoweredDestroy");
    }

    /// <summary>
    /// Fades the volume linearly to zero over timer seconds. A timer of 0 or less skips the fade
    /// and pauses at once. The track is then rewound to position 0.
    /// </summary>
    IEnumerator _SmoothStop(float timer)
	{
		float orignial = GetVolume();

		float destination = 0;
		if (timer > 0)
		{
			float t = 0;

			// Lerp clamps t, so the last step lands exactly on the target.
			while (t < 1)
			{
				t += Time.deltaTime / timer;
				SetVolume(Mathf.Lerp(orignial, destination, t));

				yield return null;
			}
		}

		PauseMusic();
		SetVolume(destination);
		// The stored volume is kept, so a later SmoothPlay fades back in to it.
		currVolume = orignial;
		instance.SetPosition(0, false);
	}

	IEnumerator _SmoothPlay(float timer)
	{
		PlayMusic();

		float orignial = 0.0f;
		float destination = GetVolume();

		// When the stored volume is 0 there is nothing to fade, so the volume is set directly.
		if (timer > 0 && destination > 0)
		{
			float t = 0;

			while (t < 1)
			{
				t += Time.deltaTime / timer;
				SetVolume(Mathf.Lerp(orignial, destination, t));

				yield return null;
			}
		}
		SetVolume(destination);
	}
}

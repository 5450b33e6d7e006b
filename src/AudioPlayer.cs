/*
 * Plays short sound effects on Android through a native SoundPool, reached via AndroidJavaObject,
 * with a MediaPlayer used only to measure clip lengths. Load opens a named mp3 from the app
 * assets, records its duration, and caches the SoundPool sample id by name. Play and Stop work on
 * numbered channels, each holding the active stream id and the remaining play time. Update counts
 * those times down each frame so IsPlaying can answer without asking the native side. All state is
 * static, so the static methods depend on the first instance having run Initialize.
 */
using UnityEngine;

public class AudioPlayer: MonoBehaviour
{
	/// <summary>
	/// Sets both the SoundPool's maximum simultaneous streams and the size of the channel table;
	/// valid channel indices are 0 to numChannels-1.
	/// </summary>
	public int numChannels = 4;
    public bool sound = true;
    static AudioPlayer instance;
	static AudioPlayerData[] streams;
	static AndroidJavaObject androidSoundPool;
	static AndroidJavaObject androidMediaPlayer;

	/// <summary>
	/// Set by Pause and cleared by Resume; while set, Update stops counting down channel times.
	/// </summary>
	private static bool paused;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
            Initialize();
		}
	}

    public static bool GetSound()
    {
        return instance.sound;
    }
    public static void SetSound(bool sound)
    {
        instance.sound = sound;
    }


    private void Initialize()
	{
		dictionary = new System.Collections.Generic.Dictionary<string, AudioPlayerData>();
		streams = new AudioPlayerData[numChannels];
		int maxStreams = numChannels;
		int streamType = 3; // STREAM_MUSIC
		int srcQuality = 0; // DEFAULT_QUALITY
		androidSoundPool = new AndroidJavaObject("android.media.SoundPool", maxStreams, streamType, srcQuality);

		androidMediaPlayer = new AndroidJavaObject("android.media.MediaPlayer");
	}

	/// <summary>
	/// Releases both native players and clears the static references; afterwards Load, Play, Stop,
	/// IsPlaying, Pause and Resume see a null pool and do nothing.
	/// </summary>
	void OnDestroy()
	{
		if (androidMediaPlayer != null)
		{
			androidMediaPlayer.Call("release");
			androidMediaPlayer.Dispose();
			androidMediaPlayer = null;
		}

		if (androidSoundPool != null)
		{
			androidSoundPool.Call("release");
			androidSoundPool.Dispose();
			androidSoundPool = null;
		}

		streams = null;
		dictionary = null;
	}

    void Update()
    {
        if (!instance.sound || paused)
            return;

        float delta = Time.deltaTime;
        if (delta == 0)
			return;

		// A channel with id 0 is idle. Looping channels hold Infinity, which stays Infinity after
		// subtraction, so they read as playing until stopped.
		for (int i = 0; i < instance.numChannels; i++)
        {
			if (streams[i].id != 0)
            {
				streams[i].time -= delta;
				if (streams[i].time < 0)
                    streams[i].time = 0;
			}
		}
	}
    static System.Collections.Generic.Dictionary<string, AudioPlayerData> dictionary;
    public static void Load(string name)
    {
        // A name that is already cached is skipped, so each asset is loaded into the pool once.
        if ((androidSoundPool != null) && (androidMediaPlayer != null)&& !dictionary.ContainsKey(name))
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject assets = activity.Call<AndroidJavaObject>("getAssets"))
            using (AndroidJavaObject afd = assets.Call<AndroidJavaObject>("openFd", name + ".mp3"))
            {
                float duration = 1;

                long startOffset = afd.Call<long>("getStartOffset");
                long length = afd.Call<long>("getLength");
                using (AndroidJavaObject fd = afd.Call<AndroidJavaObject>("getFileDescriptor"))
                {
                    androidMediaPlayer.Call("reset");
                    androidMediaPlayer.Call("setDataSource", fd, startOffset, length);
                    androidMediaPlayer.Call("prepare");
                    // Turns the millisecond value into seconds, so 2500 ms becomes a play time of
                    // 2.5.
                    int int_duration = androidMediaPlayer.Call<int>("getDuration"); // in milliseconds
                    duration = int_duration / 1000f;
                }

                int priority = 1;
                int id = androidSoundPool.Call<int>("load", afd, priority);
                // SoundPool returns 0 when loading fails, in which case the name is not cached and
                // later Play calls for it do nothing.
                if (id != 0)
                {
                    AudioPlayerData data;
                    data = new AudioPlayerData();
                    data.id = id;
                    data.time = duration;
                    data.loaded = true;
                    dictionary.Add(name,data);
                }
            }
        }
    }

    public static void Play(int channel, string name, float volume = 1, bool loop = false)
    {
        if (androidSoundPool != null)
        {
            // The channel is stopped before the sound setting is checked, so Play with sound off
            // still silences whatever that channel was playing.
            Stop(channel);

            AudioPlayerData data ;
            if (!Configuration.instance.SoundIsOn())
                return;

            if ( dictionary.TryGetValue(name, out data ) && data.loaded)
            {
                int priority = 0;
                int repeat = loop ? -1 : 0; // -1 loop forever, 0 one time
                float rate = 1; // 1 normal speed
                int id = androidSoundPool.Call<int>("play", data.id, volume, volume, priority, repeat, rate);
                if (id != 0)
                {
                    streams[channel].id = id;
                    streams[channel].time = loop ? Mathf.Infinity : data.time;
                }
            }
        }
    }

    public static void Stop(int channel)
    {
        if (androidSoundPool != null)
        {
            if (streams[channel].id != 0)
            {
                androidSoundPool.Call("stop", streams[channel].id);
                streams[channel].id = 0;
                streams[channel].time = 0;
            }
        }
    }

    /// <summary>
    /// Reports playing while the counted-down time is nonzero; it does not query the native stream.
    /// </summary>
    public static bool IsPlaying(int channel)
    {
        if (androidSoundPool != null )
        {
            if ( streams[channel].time != 0)
                return true;
        }
        return false;
    }

    public static void Pause()
    {
        if (androidSoundPool != null)
        {
            if (!paused)
            {
                paused = true;
                androidSoundPool.Call("autoPause");
            }
        }
    }

	public static void Resume()
	{
		if (androidSoundPool != null)
		{
			if (paused)
			{
                paused = false;

                // With sound turned off during the pause, every channel is stopped instead of
                // resuming, so no old streams come back.
                if (instance.sound)
                {
                    androidSoundPool.Call("autoResume");
                }
                else
                {
                    for (int i = 0; i < instance.numChannels; i++)
                    {
                        Stop(i);
                    }
                }
			}
		}
	}

	private struct AudioPlayerData
	{
		public int id;
		public float time;
        public bool loaded;
	}
}

// Stand-ins for the Android classes the game reaches through AndroidJavaClass / AndroidJavaObject: the Unity
// player's activity with its package assets (the streaming-assets folder), SoundPool and MediaPlayer.
// Nothing sounds; durations of mp3 files come from NLayer.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static android.app.Activity currentActivity = new android.app.Activity();
    }
}

namespace android.app
{
    public class Activity
    {
        public android.content.res.AssetManager getAssets() { return new android.content.res.AssetManager(); }
    }
}

namespace android.content.res
{
    public class AssetManager
    {
        public AssetFileDescriptor openFd(string fileName)
        {
            string path = Application.streamingAssetsPath + "/" + fileName;
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(fileName);
            }
            return new AssetFileDescriptor(path);
        }
    }

    public class AssetFileDescriptor
    {
        internal readonly string path;

        public AssetFileDescriptor(string path) { this.path = path; }

        /// <summary>
        /// Fixed at 0 here; on Android it is the asset's offset inside the package file.
        /// </summary>
        public long getStartOffset() { return 0; }
        public long getLength() { return new FileInfo(path).Length; }
        public java.io.FileDescriptor getFileDescriptor() { return new java.io.FileDescriptor(path); }
    }
}

namespace java.io
{
    public class FileDescriptor
    {
        internal readonly string path;

        public FileDescriptor(string path) { this.path = path; }
    }
}

namespace android.media
{
    public class SoundPool
    {
        readonly Dictionary<int, string> sounds = new Dictionary<int, string>();
        int nextStream = 1;

        /// <summary>
        /// The arguments are ignored; Android's SoundPool caps simultaneous streams at maxStreams.
        /// </summary>
        public SoundPool(int maxStreams, int streamType, int srcQuality) { }

        /// <summary>
        /// Ready at once here; Android's SoundPool loads asynchronously and reports through a
        /// load-complete listener.
        /// </summary>
        public int load(android.content.res.AssetFileDescriptor afd, int priority)
        {
            int id = sounds.Count + 1;
            sounds[id] = Path.GetFileNameWithoutExtension(afd.path);
            return id;
        }

        public int play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            if (!sounds.ContainsKey(soundID))
            {
                return 0;
            }
            Host.Record("SoundPool", "play " + sounds[soundID]);
            return nextStream++;
        }

        /// <summary>
        /// Empty here; Android's SoundPool.stop halts the given stream.
        /// </summary>
        public void stop(int streamID) { }
        public void release() { sounds.Clear(); }
    }

    public class MediaPlayer
    {
        string path;
        int duration;

        public void reset() { path = null; duration = 0; }
        public void setDataSource(java.io.FileDescriptor fd, long offset, long length) { path = fd.path; }
        public void prepare() { duration = (int)com.minonia.superpowered.MusicPlay.LengthMs(path); }
        public int getDuration() { return duration; }
        public void release() { reset(); }
    }
}

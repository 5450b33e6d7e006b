// Stand-in for the game's native music player (an Android plug-in reached through AndroidJavaClass): loads an
// mp3 file, reports the load result, plays and pauses, and keeps the position in ms advancing with the engine's
// time times the speed while playing. Nothing sounds. Its BPM analysis is a device function: here it answers
// nothing. Result codes: -1 nothing loaded, 0 loaded, 1 failed, 2 played to the end.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace com.minonia.superpowered
{
    public class MusicPlay
    {
        static string loaded;
        static int result = -1;
        static bool playing, loop, pausedWhilePlaying;
        static float positionMs, startedAt, speed = 1f, volume = 1f, lengthMs;

        static MusicPlay()
        {
            Host.AddResetAction(() =>
            {
                loaded = null;
                result = -1;
                playing = loop = pausedWhilePlaying = false;
                positionMs = startedAt = lengthMs = 0;
                speed = volume = 1f;
            });
        }

        internal static float LengthMs(string path)
        {
            using (NLayer.MpegFile mp3 = new NLayer.MpegFile(path))
            {
                return (float)mp3.Duration.TotalMilliseconds;
            }
        }

        static float Position()
        {
            if (playing)
            {
                float now = positionMs + (Time.time - startedAt) * 1000f * speed;
                if (now >= lengthMs)
                {
                    if (loop)
                    {
                        return now % lengthMs;
                    }
                    playing = false;
                    positionMs = lengthMs;
                    result = 2;
                    return lengthMs;
                }
                return now;
            }
            return positionMs;
        }

        static void Hold()
        {
            positionMs = Position();
            startedAt = Time.time;
        }

        public static string SetContext(object activity) { return null; }

        public static string onSuperpoweredLoadMusic(string path, bool isPlayAfterLoad, bool isLoop)
        {
            playing = false;
            positionMs = 0;
            loop = isLoop;
            try
            {
                lengthMs = LengthMs(path);
                loaded = path;
                result = lengthMs > 0 ? 0 : 1;
            }
            catch (Exception)
            {
                lengthMs = 0;
                loaded = null;
                result = 1;
            }
            Host.Record("MusicPlay", "load " + Path.GetFileName(path) + (result == 0 ? " " + Mathf.RoundToInt(lengthMs) + " ms" : " failed"));
            if (result == 0 && isPlayAfterLoad)
            {
                onSuperpoweredPlay();
            }
            return null;
        }

        public static int onSuperpoweredLoadMusicResult()
        {
            Position();
            return result;
        }

        public static string onSuperpoweredPlay()
        {
            if (loaded == null || playing)
            {
                return null;
            }
            if (positionMs >= lengthMs)
            {
                positionMs = 0;
            }
            result = 0;
            playing = true;
            startedAt = Time.time;
            return null;
        }

        public static string onSuperpoweredPause()
        {
            pausedWhilePlaying = playing;
            Hold();
            playing = false;
            return null;
        }

        // Resumes what the last pause stopped.
        public static string onSuperpoweredPlayPause()
        {
            if (pausedWhilePlaying)
            {
                onSuperpoweredPlay();
            }
            pausedWhilePlaying = false;
            return null;
        }

        public static string onSuperpoweredSetPosition(float ms, bool andStop, bool unused)
        {
            positionMs = Math.Max(0, ms);
            startedAt = Time.time;
            if (andStop)
            {
                playing = false;
            }
            return null;
        }

        public static float onSuperpoweredGetPosition() { return Position(); }
        public static bool onSuperpoweredIsPlaying() { Position(); return playing; }
        public static int onSuperpoweredGetCurrentLength() { return (int)lengthMs; }

        public static string onSuperpoweredSetSpeed(float value)
        {
            Hold();
            speed = value;
            return null;
        }

        public static string onSuperpoweredSetVolume(float value)
        {
            volume = value;
            return null;
        }

        public static string onSuperpoweredGetBPM(string path) { return ""; }

        public static string onSuperpoweredSDCardDir()
        {
            string dir = Environment.GetEnvironmentVariable("GAME_MUSIC_PATH");
            return string.IsNullOrEmpty(dir) ? Application.persistentDataPath + "/Music" : Path.GetFullPath(dir);
        }

        public static string GetDeviceCountry()
        {
            string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            return region == "IV" ? "US" : region;
        }
        public static string onSuperpoweredBackground() { return null; }
        public static string onSuperpoweredForeground() { return null; }

        public static string onSuperpoweredDestroy()
        {
            playing = false;
            return null;
        }
    }
}

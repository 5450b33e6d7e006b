using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game keeps its singletons in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs on a fresh data folder with the settings cleared, as a new install of the app.
public abstract class GameTest : IDisposable
{
    static readonly string[] settings = { "GAME_REMOTE_VARIABLES", "GAME_FIREBASE_FILE", "GAME_FACEBOOK_USER", "GAME_FACEBOOK_FRIENDS", "GAME_MUSIC_PATH" };
    static Dictionary<FieldInfo, object> remoteDefaults;

    protected readonly string dataPath;
    protected readonly List<string> output = new List<string>();

    protected GameTest()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        foreach (string setting in settings)
        {
            Environment.SetEnvironmentVariable(setting, null);
        }
        // A new process would start from the built-in remote variables.
        FieldInfo[] fields = typeof(RemoteVariables).GetFields(BindingFlags.Public | BindingFlags.Static);
        remoteDefaults = remoteDefaults ?? fields.ToDictionary(f => f, f => f.GetValue(null));
        foreach (KeyValuePair<FieldInfo, object> pair in remoteDefaults)
        {
            pair.Key.SetValue(null, pair.Value);
        }
        Host.Output = line => { lock (output) { output.Add(line); } };
        Scenes.Register();
        Host.Reset();
    }

    // Starts the app at its Loading scene and lets it run for the given time.
    protected void Launch(float seconds = 3f)
    {
        Host.Launch("Loading");
        Host.Wait(seconds);
    }

    protected void Click(string path)
    {
        Assert.True(Host.Click(path), "no active button at " + path);
    }

    protected bool Recorded(string text)
    {
        return Host.Records.Any(r => r.Contains(text));
    }

    public void Dispose()
    {
        Host.Reset();
        Host.Output = Console.WriteLine;
        try
        {
            Directory.Delete(dataPath, true);
        }
        catch (IOException)
        {
        }
    }
}

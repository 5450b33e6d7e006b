using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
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
        // The same platforms and gems at every run.
        UnityEngine.Random.InitState(1);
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

    // A first launch plays the tutorial; the next one opens Home.
    protected void LaunchHome(Action between = null)
    {
        Launch();
        if (between != null) Host.Run(between);
        Host.Quit();
        Launch();
        Assert.Equal("Home", Host.ActiveScene);
    }

    // First launch: the tutorial song in the Game scene; the tap starts the run.
    protected void StartRun()
    {
        Launch();
        Tap();
    }

    // Steers the held finger so the ball heads for the next platform it has not landed on.
    protected static void Steer()
    {
        Transform ball = Ball.b.transform;
        Block next = Spawner.s.blockList.Where(b => !b.hitFlag.activeSelf && b.obj.transform.position.y > ball.position.y - 4)
            .OrderBy(b => b.obj.transform.position.y).FirstOrDefault();
        if (next != null)
        {
            Host.TouchMove(GameController.c.mousePos.x + (next.obj.transform.position.x - GameController.c.centerX) * Screen.width / RemoteVariables.FingerSpeed, 1000);
        }
    }

    // Plays for a while, steering every frame.
    protected static void Play(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            Steer();
            Host.Frame();
        }
    }

    // Drags far to the side so the ball misses its platform and falls into the death trigger.
    protected static void MissAndFall()
    {
        Host.TouchMove(0, 1000);
        for (int i = 0; i < 600 && GameController.c.game; i++)
        {
            Host.Frame();
        }
        Assert.False(GameController.c.game);
    }

    // Adds to the score, then lets the ball fall.
    protected static void Die(int score)
    {
        for (int i = 0; i < score; i++)
        {
            GameController.c.IncreaseScore();
        }
        MissAndFall();
    }

    // Touches down again after a game over screen, which starts the run.
    protected static void Tap()
    {
        Host.TouchDown(540, 1000);
        Host.Frame();
        Assert.True(GameController.c.game);
    }

    protected static string Text(string path)
    {
        return Host.Find(path).GetComponent<Text>().text;
    }

    protected static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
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

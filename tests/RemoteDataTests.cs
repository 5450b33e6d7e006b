/*
 * Checks how remote data changes what a launch uses. Serve runs a small asynchronous HTTP server
 * that maps request paths to text bodies. In the first test the remote variables announce 1.1.0
 * data and language versions and a song config URL. The new song list and texts must then be
 * downloaded, saved in the data folder and read back on a later launch with no server. The second
 * test points ConfigPath at a port nothing serves and expects the bundled list and texts to stay
 * in use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using Xunit;

public class RemoteDataTests : GameTest
{
    // Serves the given files at http://127.0.0.1:port/ until disposed.
    static HttpListener Serve(int port, Dictionary<string, string> files)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // The listener and the file map travel as the async state, so Answer needs no fields.
        listener.BeginGetContext(Answer, Tuple.Create(listener, files));
        return listener;
    }

    static void Answer(IAsyncResult result)
    {
        var state = (Tuple<HttpListener, Dictionary<string, string>>)result.AsyncState;
        HttpListenerContext context;
        try
        {
            context = state.Item1.EndGetContext(result);
            // Re-arming before serving lets the next request be accepted while this one is
            // written; once the listener is disposed, EndGetContext throws and the chain stops
            // quietly.
            state.Item1.BeginGetContext(Answer, state);
        }
        catch (Exception)
        {
            return;
        }
        string body;
        // Paths are matched without their leading slash, so /remote.csv finds the remote.csv key;
        // any unknown path gets 404 and no body.
        if (state.Item2.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out body))
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        else
        {
            context.Response.StatusCode = 404;
        }
        context.Response.Close();
    }

    static string Bundled(string file)
    {
        // Reads a copy from the Resources folder beside the test assembly, so served files can
        // start from it and change one entry.
        return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", file));
    }

    static string RemoteVariablesFor(int port)
    {
        // ConfigPath sends the song list request to the given port, and the tests expect the
        // configuration to adopt both 1.1.0 versions when the downloads succeed.
        return "Key,Value\nDataVersion,1.1.0\nLanguageVersion,1.1.0\nConfigPath,http://127.0.0.1:" + port + "/songconfig.csv\n";
    }

    [Fact]
    public void NewerVersionsDownloadTheSongListAndTextsWhichALaterLaunchReadsFromTheDataFolder()
    {
        int port = FreePort();
        var files = new Dictionary<string, string>
        {
            { "remote.csv", RemoteVariablesFor(port) },
            { "songconfig.csv", Bundled("Sound/songconfig.csv").TrimEnd() + "\nSilver_Kite.mp3,Silver Kite,124,0.5,0,OPEN,1,1,0,1,0,1,0,0\n" },
            { "localization.csv", Bundled("localization.csv").Replace("BEST_X,Best: {0}", "BEST_X,Top score: {0}") },
        };
        // Here the remote variables themselves are fetched over HTTP rather than read from a file.
        Environment.SetEnvironmentVariable("GAME_REMOTE_VARIABLES", "http://127.0.0.1:" + port + "/remote.csv");
        using (HttpListener server = Serve(port, files))
        {
            // Launch runs inside the using block, so every download happens while the server is
            // up.
            Launch();
        }
        Assert.Equal("Silver Kite", RemoteFilesData.instance.songList["Silver_Kite.mp3"].name);
        Assert.Equal("Top score: {0}", LocalizationManager.instance.GetLocalizedValue("BEST_X"));
        // The saved songconfig.csv must match the served text exactly.
        Assert.Equal(files["songconfig.csv"], File.ReadAllText(Path.Combine(dataPath, "songconfig.csv")));
        Assert.True(File.Exists(Path.Combine(dataPath, "localization.csv")));
        Assert.Equal("1.1.0", Configuration.GetDataVersion());
        Assert.Equal("1.1.0", Configuration.GetLanguageVersion());
        Host.Quit();

        // The server is gone: Home shows the new song and text from the saved files.
        Launch();
        Assert.Equal("Home", Host.ActiveScene);
        Assert.Equal("Silver Kite", Text("Canvas/Home/Songs/Scroll View/Content/Opened(Clone)#1/Name"));
        // With no best score yet, the downloaded BEST_X text renders with -- in place of a score.
        Assert.Equal("Top score: --", Text("Canvas/Home/Songs/Scroll View/Content/Opened(Clone)#1/Best"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AFailedDownloadLeavesTheBundledListInUse()
    {
        string remote = Path.Combine(dataPath, "remote.csv");
        // Nothing listens on this fresh port, so every download fails.
        File.WriteAllText(remote, RemoteVariablesFor(FreePort()));
        Environment.SetEnvironmentVariable("GAME_REMOTE_VARIABLES", remote);

        Launch();

        Assert.Equal("Game", Host.ActiveScene);
        // Six songs and the tutorial song come from the bundled list; no songconfig.csv is saved
        // and the data version stays the default.
        Assert.Equal(6, RemoteFilesData.instance.songList.Count);
        Assert.Equal("First Gallop", Spawner.s.song.name);
        Assert.False(File.Exists(Path.Combine(dataPath, "songconfig.csv")));
        Assert.Equal(RemoteVariables.DefaultDataVersion, Configuration.GetDataVersion());
        Assert.Equal("Best: {0}", LocalizationManager.instance.GetLocalizedValue("BEST_X"));
        Assert.Empty(Host.Errors);
    }
}

// Stand-in for the Unity engine's platform services: Application, PlayerPrefs (kept in a file in the data
// folder), Resources (the game's src/Resources files and the prefabs the host registered), Debug, scenes,
// WWW (http(s), file:// and the Android package's jar: URLs), SystemInfo and ScreenCapture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public enum SystemLanguage { English, Korean, Japanese, ChineseSimplified, ChineseTraditional, Vietnamese, Thai, Spanish, Portuguese, French, German, Russian, Indonesian, Unknown }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "rhythm-game");
                }
                path = Path.GetFullPath(path).TrimEnd('/');
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        /// <summary>
        /// The platform is always Android here, whatever machine this runs on, and the language
        /// below is always English. Unity reports the platform that is running and the device's
        /// language.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string identifier { get { return "com.example.rhythmgame"; } }
        public static string version { get { return "1.0.0"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>
        /// OpenURL and Quit only record the call. Unity opens the address in the system browser and
        /// closes the player.
        /// </summary>
        public static void OpenURL(string url) { Host.Record("Application", "OpenURL " + url); }
        public static void Quit() { Host.Record("Application", "Quit"); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;

        static string FilePath { get { return Application.persistentDataPath + "/PlayerPrefs.json"; } }

        static Dictionary<string, string> Data
        {
            get
            {
                Host.CheckMainThread("PlayerPrefs");
                if (data == null)
                {
                    data = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return data;
            }
        }

        internal static void Reload() { data = null; }

        static string Get(string key, char type)
        {
            return Data.TryGetValue(key, out string v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue ?? "";
        }

        public static void SetInt(string key, int value) { Data[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Data[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Data[key] = "s:" + value; }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { Data.Remove(key); }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get; internal set; }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".csv", ".txt", ".json", ".xml", ".bytes" };
        static readonly string[] imageExtensions = { ".png", ".jpg" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>
        /// The type only decides whether an image comes back as a Sprite. A text file of the same
        /// name is found first and returned whatever type is asked for, and Load&lt;T&gt; then
        /// turns a mismatch into null. Unity returns only an asset of the requested type.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            GameObject prefab = Host.LoadPrefab(path);
            if (prefab != null)
            {
                return prefab;
            }
            string basePath = Application.dataPath + "/Resources/" + path;
            foreach (string ext in textExtensions)
            {
                if (File.Exists(basePath + ext))
                {
                    byte[] bytes = File.ReadAllBytes(basePath + ext);
                    return new TextAsset { name = Path.GetFileName(path), text = Encoding.UTF8.GetString(bytes), bytes = bytes };
                }
            }
            foreach (string ext in imageExtensions)
            {
                if (File.Exists(basePath + ext))
                {
                    Texture2D texture = Texture2D.FromBytes(File.ReadAllBytes(basePath + ext));
                    texture.name = Path.GetFileName(path);
                    if (type == typeof(Sprite))
                    {
                        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }
                    return texture;
                }
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Output(message == null ? "Null" : message.ToString()); }

        public static void LogError(object message)
        {
            Host.Errors.Add("Error: " + message);
            Host.Output("Error: " + message);
        }

        public static void LogException(Exception e) { Host.LogException(e); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Unity gives an identifier of the device. Here it is a hash of the machine and user
        /// names, written as 8 hex digits, so it changes when either name changes.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                Host.CheckMainThread("SystemInfo.deviceUniqueIdentifier");
                uint hash = 2166136261;
                foreach (char c in Environment.MachineName + Environment.UserName)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash.ToString("x8");
            }
        }
    }

    public static class ScreenCapture
    {
        // No renderer: writes a blank PNG of the screen's size at the end of the frame, as the engine does.
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Application.persistentDataPath + "/" + filename;
            Host.endOfFrame.Add(() => File.WriteAllBytes(path, Texture2D.BlankPng(Screen.width, Screen.height)));
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly Task<(byte[], string)> request;
        readonly string url;

        public WWW(string url)
        {
            this.url = url;
            request = Fetch(url);
        }

        static async Task<(byte[], string)> Fetch(string url)
        {
            try
            {
                if (url.StartsWith("jar:file://"))
                {
                    int assets = url.IndexOf("!/assets/");
                    // The part after the assets marker is read from the StreamingAssets folder
                    // under dataPath. On a device, Unity reads it from inside the Android package.
                    return ReadFile(Application.streamingAssetsPath + "/" + url.Substring(assets + 9));
                }
                if (url.StartsWith("file://"))
                {
                    return ReadFile(Uri.UnescapeDataString(url.Substring(7)));
                }
                using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return (new byte[0], (int)response.StatusCode + " " + response.ReasonPhrase);
                    }
                    return (await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false), null);
                }
            }
            catch (Exception e)
            {
                return (new byte[0], e.InnerException != null ? e.InnerException.Message : e.Message);
            }
        }

        static (byte[], string) ReadFile(string path)
        {
            return File.Exists(path) ? (File.ReadAllBytes(path), null) : (new byte[0], "Couldn't open file " + path);
        }

        internal void WaitDone() { request.Wait(); }

        public bool isDone { get { return request.IsCompleted; } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, with no partial count, whereas Unity's progress rises
        /// in between.
        /// </summary>
        public float progress { get { return request.IsCompleted ? 1f : 0f; } }
        public string error { get { WaitDone(); return request.Result.Item2; } }
        public byte[] bytes { get { WaitDone(); return request.Result.Item1; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.FromBytes(bytes); } }
        /// <summary>
        /// Dispose does nothing here, so a started request runs on. Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) { Host.pendingScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation { scene = sceneName };
            Host.pendingLoads.Add(op);
            return op;
        }

        // The handlers of an app that has ended go with it.
        internal static void Reset() { sceneLoaded = null; }

        internal static void RaiseLoaded(string name)
        {
            if (sceneLoaded != null)
            {
                sceneLoaded(new Scene { name = name }, LoadSceneMode.Single);
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners added in code (AddListener) and the ones a scene wires (AddPersistentListener, whose
    // target is remapped when the object is instantiated).
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();
        List<PersistentCall> persistent = new List<PersistentCall>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void AddPersistentListener<T>(T target, Action<T> call) where T : Object
        {
            persistent.Add(new PersistentCall { target = target, call = o => call((T)o) });
        }

        public void Invoke()
        {
            foreach (PersistentCall p in persistent.ToList())
            {
                p.call(p.target);
            }
            foreach (UnityAction a in listeners.ToList())
            {
                a();
            }
        }

        [Serializable]
        class PersistentCall
        {
            public Object target;
            public Action<Object> call;
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        UnityEvent persistent = new UnityEvent();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        // A scene may wire a method that takes no argument.
        public void AddPersistentListener<T>(T target, Action<T> call) where T : Object { persistent.AddPersistentListener(target, call); }

        public void Invoke(T0 arg0)
        {
            persistent.Invoke();
            foreach (UnityAction<T0> a in listeners.ToList())
            {
                a(arg0);
            }
        }
    }
}

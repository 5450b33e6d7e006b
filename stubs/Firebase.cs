// Stand-in for the Firebase SDK (App, Realtime Database, Auth, Analytics): the database is an in-memory JSON tree kept in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavailableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther
    }

    public class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            // This always gives Available, even where the real check on Android would report
            // Google Play services as missing or out of date.
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        // Runs the continuation on the main thread, where the engine may be called.
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, CancellationToken.None, TaskContinuationOptions.HideScheduler, Host.MainThread);
        }
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        static FirebaseDatabase defaultInstance = new FirebaseDatabase();
        static JsonNode root;
        static string loadedFile;

        // A new launch reads the file again.
        static FirebaseDatabase()
        {
            Host.AddResetAction(() => loadedFile = null);
        }

        public static FirebaseDatabase DefaultInstance
        {
            get { return defaultInstance; }
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(""); }
        }

        static string FilePath()
        {
            string file = Environment.GetEnvironmentVariable("GAME_FIREBASE_FILE");
            return string.IsNullOrEmpty(file) ? Path.Combine(Application.persistentDataPath, "firebase.json") : file;
        }

        // The tree is read from the file on first use (and again when the setting names another file).
        static JsonNode Root()
        {
            string file = FilePath();
            if (file != loadedFile)
            {
                loadedFile = file;
                root = File.Exists(file) ? Prune(JsonNode.Parse(File.ReadAllText(file))) : null;
            }
            return root;
        }

        internal static string[] Split(string path)
        {
            return path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        }

        internal static JsonNode At(JsonNode node, string path)
        {
            foreach (string key in Split(path))
            {
                if (!(node is JsonObject obj) || !obj.TryGetPropertyValue(key, out node))
                {
                    return null;
                }
            }
            return node;
        }

        internal static DataSnapshot Read(string path)
        {
            lock (defaultInstance)
            {
                JsonNode node = At(Root(), path);
                string[] keys = Split(path);
                return new DataSnapshot(keys.Length == 0 ? null : keys[keys.Length - 1], node == null ? null : node.DeepClone());
            }
        }

        // Writes value (null removes) at path. As in the real database, nulls and empty objects do not exist
        // and arrays are kept as objects keyed 0..n-1.
        internal static void Write(string path, JsonNode value)
        {
            lock (defaultInstance)
            {
                Root();
                root = Put(root, Split(path), 0, Prune(value));
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedFile)));
                File.WriteAllText(loadedFile, root == null ? "null" : root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            }
        }

        static JsonNode Put(JsonNode node, string[] keys, int index, JsonNode value)
        {
            if (index == keys.Length)
            {
                return value;
            }
            JsonObject obj = node as JsonObject ?? new JsonObject();
            obj.TryGetPropertyValue(keys[index], out JsonNode existing);
            JsonNode child = Put(existing, keys, index + 1, value);
            if (child == null)
            {
                obj.Remove(keys[index]);
            }
            else if (child != existing)
            {
                obj[keys[index]] = child;
            }
            return obj.Count == 0 ? null : obj;
        }

        static JsonNode Prune(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                foreach (string key in obj.Select(p => p.Key).ToList())
                {
                    JsonNode child = obj[key];
                    obj.Remove(key);
                    child = Prune(child);
                    if (child != null)
                    {
                        obj[key] = child;
                    }
                }
                return obj.Count == 0 ? null : obj;
            }
            if (node is JsonArray arr)
            {
                JsonObject result = new JsonObject();
                for (int i = 0; i < arr.Count; i++)
                {
                    JsonNode child = arr[i] == null ? null : Prune(arr[i].DeepClone());
                    if (child != null)
                    {
                        result[i.ToString()] = child;
                    }
                }
                return result.Count == 0 ? null : result;
            }
            return node;
        }

        internal static JsonNode ToNode(object value)
        {
            return value == null ? null : JsonNode.Parse(JsonSerializer.Serialize(value, value.GetType()));
        }

        // Values as the SDK gives them: Dictionary<string, object>, List<object> (keys 0..n-1), long, double, string, bool.
        internal static object ToObject(JsonNode node)
        {
            if (node == null)
            {
                return null;
            }
            if (node is JsonObject obj)
            {
                List<string> keys = obj.Select(p => p.Key).ToList();
                bool isList = keys.Count > 0 && keys.All(k => int.TryParse(k, out int i) && i >= 0 && i < keys.Count * 2 && k == i.ToString());
                if (isList)
                {
                    int max = keys.Max(k => int.Parse(k));
                    List<object> list = new List<object>();
                    for (int i = 0; i <= max; i++)
                    {
                        list.Add(obj.TryGetPropertyValue(i.ToString(), out JsonNode item) ? ToObject(item) : null);
                    }
                    return list;
                }
            }
            return Facebook.MiniJSON.Json.ToObject(node);
        }

        // Children come in key order: integer keys first by value, then the rest by text.
        internal static IEnumerable<KeyValuePair<string, JsonNode>> ChildrenOf(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                return obj.OrderBy(p => long.TryParse(p.Key, out long n) ? 0 : 1)
                    .ThenBy(p => long.TryParse(p.Key, out long n) ? n : 0)
                    .ThenBy(p => p.Key, StringComparer.Ordinal).ToList();
            }
            return new List<KeyValuePair<string, JsonNode>>();
        }
    }

    public class DatabaseReference
    {
        string path;

        internal DatabaseReference(string path)
        {
            this.path = string.Join("/", FirebaseDatabase.Split(path));
        }

        public string Key
        {
            get
            {
                string[] keys = FirebaseDatabase.Split(path);
                return keys.Length == 0 ? null : keys[keys.Length - 1];
            }
        }

        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(path + "/" + pathString);
        }

        // A database that can't be read answers with a failed task, as the SDK does when it can't be reached.
        public Task<DataSnapshot> GetValueAsync()
        {
            DataSnapshot snapshot;
            try
            {
                snapshot = FirebaseDatabase.Read(path);
            }
            catch (Exception e)
            {
                Host.Record("Firebase Database", "get /" + path + " failed: " + e.Message);
                return Task.FromException<DataSnapshot>(e);
            }
            Host.Record("Firebase Database", "get /" + path + (snapshot.Exists ? "" : " (none)"));
            // The task is already finished when it is returned, whereas the real SDK completes
            // reads later, after the server answers.
            return Task.FromResult(snapshot);
        }

        public Task SetValueAsync(object value)
        {
            return Write(path, FirebaseDatabase.ToNode(value));
        }

        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            // Each key is written and saved on its own, while the real update applies all the
            // paths together in one step.
            foreach (var pair in update)
            {
                Write(path + "/" + pair.Key, FirebaseDatabase.ToNode(pair.Value));
            }
            return Task.CompletedTask;
        }

        static Task Write(string path, JsonNode value)
        {
            // The write is done before the task is returned, and an error throws from the call.
            // The SDK's tasks complete later and carry errors as faults.
            FirebaseDatabase.Write(path, value);
            Host.Record("Firebase Database", (value == null ? "remove /" + path : "set /" + path + " " + value.ToJsonString()));
            return Task.CompletedTask;
        }

        public override string ToString()
        {
            return "/" + path;
        }
    }

    public class DataSnapshot
    {
        string key;
        JsonNode node;

        internal DataSnapshot(string key, JsonNode node)
        {
            this.key = key;
            this.node = node;
        }

        public string Key
        {
            get { return key; }
        }

        public object Value
        {
            get { return FirebaseDatabase.ToObject(node); }
        }

        public bool Exists
        {
            get { return node != null; }
        }

        public IEnumerable<DataSnapshot> Children
        {
            get { return FirebaseDatabase.ChildrenOf(node).Select(p => new DataSnapshot(p.Key, p.Value)).ToList(); }
        }

        public long ChildrenCount
        {
            get { return FirebaseDatabase.ChildrenOf(node).Count(); }
        }

        public DataSnapshot Child(string path)
        {
            string[] keys = FirebaseDatabase.Split(path);
            return new DataSnapshot(keys[keys.Length - 1], FirebaseDatabase.At(node, path));
        }

        public bool HasChild(string path)
        {
            return FirebaseDatabase.At(node, path) != null;
        }
    }
}

namespace Firebase.Auth
{
    public class Credential
    {
        internal string accessToken;
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken)
        {
            return new Credential { accessToken = accessToken };
        }
    }

    public class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        public Uri PhotoUrl { get; internal set; }
    }

    public class FirebaseAuth
    {
        static FirebaseAuth defaultInstance = new FirebaseAuth();

        // A new launch starts with no listeners from the last one.
        static FirebaseAuth()
        {
            Host.AddResetAction(() => defaultInstance = new FirebaseAuth());
        }

        // The user signed in at an earlier launch (Facebook id, uid, name in the data folder) comes back while
        // GAME_FACEBOOK_USER still names them; otherwise the launch starts signed out.
        FirebaseAuth()
        {
            string[] saved = File.Exists(UserFile()) ? File.ReadAllLines(UserFile()) : new string[0];
            KeyValuePair<string, string>[] user = Facebook.Unity.FB.People("GAME_FACEBOOK_USER");
            if (saved.Length == 3 && user.Length > 0 && user[0].Key == saved[0])
            {
                CurrentUser = new FirebaseUser { UserId = saved[1], DisplayName = saved[2] };
            }
        }

        static string UserFile()
        {
            return Path.Combine(Application.persistentDataPath, "firebase-auth.txt");
        }

        public event EventHandler StateChanged;

        public static FirebaseAuth DefaultInstance
        {
            get { return defaultInstance; }
        }

        public FirebaseUser CurrentUser { get; private set; }

        // The Facebook stand-in knows which user a token belongs to; the uid is "uid" + the Facebook id.
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            Facebook.Unity.AccessToken token = Facebook.Unity.AccessToken.CurrentAccessToken;
            if (token == null || token.TokenString != credential.accessToken)
            {
                Host.Record("Firebase Auth", "sign-in failed: unknown Facebook token");
                return Task.FromException<FirebaseUser>(new InvalidOperationException("The supplied auth credential is malformed or has expired."));
            }
            CurrentUser = new FirebaseUser { UserId = "uid" + token.UserId, DisplayName = token.userName, PhotoUrl = null };
            File.WriteAllLines(UserFile(), new[] { token.UserId, CurrentUser.UserId, CurrentUser.DisplayName });
            Host.Record("Firebase Auth", "signed in " + CurrentUser.UserId + " (" + CurrentUser.DisplayName + ")");
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
            return Task.FromResult(CurrentUser);
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal string name;
        internal object value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string text = name;
            foreach (Parameter p in parameters)
            {
                text += " " + p.name + "=" + Convert.ToString(p.value, CultureInfo.InvariantCulture);
            }
            // Nothing is checked here. The real SDK refuses events that break its limits, such as
            // names longer than 40 characters.
            Host.Record("Firebase Analytics", text);
        }

        public static void SetUserProperty(string name, string property)
        {
            Host.Record("Firebase Analytics", "user property " + name + "=" + property);
        }
    }
}

// Stand-in for the Facebook SDK for Unity and its MiniJSON: the user and friends come from settings (GAME_FACEBOOK_USER, GAME_FACEBOOK_FRIENDS);
// a login is kept in the data folder as the SDK keeps its token.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    class Result : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }
        public string PostId { get; set; }

        public string RawResult
        {
            get { return Facebook.MiniJSON.Json.Serialize(ResultDictionary); }
        }
    }

    public class AccessToken
    {
        internal string userName;

        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    public static class FB
    {
        // A new launch starts logged out until Init gives back a kept login.
        static FB()
        {
            Host.AddResetAction(() => AccessToken.CurrentAccessToken = null);
        }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// onHideUnity is ignored here; the real SDK can call it when its own screens hide or show
        /// the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            Host.Record("Facebook", "init");
            // The login kept from an earlier launch comes back while GAME_FACEBOOK_USER still names that user.
            KeyValuePair<string, string>[] user = People("GAME_FACEBOOK_USER");
            if (user.Length > 0 && File.Exists(LoginFile()) && File.ReadAllText(LoginFile()) == user[0].Key)
            {
                AccessToken.CurrentAccessToken = Token(user[0]);
                Host.Record("Facebook", "logged in " + user[0].Key + " " + user[0].Value + " (kept)");
            }
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        // Logs in the user named by GAME_FACEBOOK_USER ("id:Name"); with none set the player cancels.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            KeyValuePair<string, string>[] user = People("GAME_FACEBOOK_USER");
            Result result;
            if (user.Length == 0)
            {
                Host.Record("Facebook", "login cancelled");
                result = new Result { Cancelled = true, ResultDictionary = new Dictionary<string, object> { { "cancelled", true } } };
            }
            else
            {
                AccessToken token = Token(user[0]);
                AccessToken.CurrentAccessToken = token;
                File.WriteAllText(LoginFile(), token.UserId);
                // The requested permissions are only recorded. No dialog asks for them, so none
                // can be declined as in the real login.
                Host.Record("Facebook", "login " + token.UserId + " " + token.userName + " (" + string.Join(",", permissions ?? new string[0]) + ")");
                result = new Result
                {
                    AccessToken = token,
                    ResultDictionary = new Dictionary<string, object> { { "access_token", token.TokenString }, { "user_id", token.UserId } }
                };
            }
            // The login dialog answers after the call has returned.
            if (callback != null)
            {
                Task.CompletedTask.ContinueWith(t => callback(result), CancellationToken.None, TaskContinuationOptions.HideScheduler, Host.MainThread);
            }
        }

        // Answers "/me/friends" with the friends named by GAME_FACEBOOK_FRIENDS ("id:Name,id:Name").
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            Result result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "An active access token must be used to query information about the current user.";
            }
            else if (query.Split('?')[0].TrimEnd('/') != "/me/friends" || method != HttpMethod.GET)
            {
                result.Error = "Unsupported request: " + method + " " + query;
            }
            else
            {
                List<object> data = People("GAME_FACEBOOK_FRIENDS")
                    .Select(p => (object)new Dictionary<string, object> { { "id", p.Key }, { "name", p.Value } }).ToList();
                result.ResultDictionary = new Dictionary<string, object> { { "data", data } };
            }
            Host.Record("Facebook", "API " + method + " " + query + (result.Error != null ? " error: " + result.Error : " -> " + result.RawResult));
            if (callback != null)
            {
                // The callback runs before API returns, whereas a real Graph request answers
                // later.
                callback(result);
            }
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            // No share dialog appears and the result is never cancelled. The callback runs before
            // ShareLink returns, while the real SDK answers after the user closes its dialog.
            string postId = "post-" + DateTime.Now.Ticks;
            Host.Record("Facebook", "share " + contentURL + (string.IsNullOrEmpty(contentTitle) ? "" : " \"" + contentTitle + "\"") + " -> " + postId);
            Result result = new Result { PostId = postId, ResultDictionary = new Dictionary<string, object> { { "id", postId } } };
            if (callback != null)
            {
                callback(result);
            }
        }

        static AccessToken Token(KeyValuePair<string, string> user)
        {
            AccessToken token = new AccessToken("token-" + user.Key, user.Key);
            token.userName = user.Value;
            return token;
        }

        static string LoginFile()
        {
            return Path.Combine(Application.persistentDataPath, "facebook-login.txt");
        }

        internal static KeyValuePair<string, string>[] People(string setting)
        {
            string text = Environment.GetEnvironmentVariable(setting) ?? "";
            return text.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(p => p.Split(':', 2))
                .Select(p => new KeyValuePair<string, string>(p[0].Trim(), p.Length > 1 ? p[1].Trim() : p[0].Trim()))
                .ToArray();
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        static JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Gives Dictionary<string, object>, List<object>, long, double, string, bool or null; null for malformed text.
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                return ToObject(JsonNode.Parse(json));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            return obj == null ? "null" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        internal static object ToObject(JsonNode node)
        {
            if (node == null)
            {
                return null;
            }
            if (node is JsonObject obj)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (var pair in obj)
                {
                    dict[pair.Key] = ToObject(pair.Value);
                }
                return dict;
            }
            if (node is JsonArray arr)
            {
                return arr.Select(ToObject).ToList();
            }
            switch (node.GetValueKind())
            {
                case JsonValueKind.Number:
                    string text = node.ToJsonString();
                    if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l))
                    {
                        return l;
                    }
                    return double.Parse(text, CultureInfo.InvariantCulture);
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return node.GetValue<string>();
            }
        }
    }
}

/*
 * Links the player to a Facebook account and a Firebase Realtime Database record, then loads
 * friends for leaderboards. Start initializes both SDKs; AuthStateChanged is called from both init
 * paths and from Firebase's state events, and creates the user only once a Firebase user and a
 * Facebook token both exist, so either SDK can finish first. On the first login a stored record is
 * restored or a new one is created with a diamond bonus, then friends are resolved through the
 * Links and Users nodes and CompletedLoadFriend notifies listeners.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class CoreUser : MonoBehaviour
{
    public static CoreUser instance = null;
    public DatabaseReference db;
    FirebaseAuth auth;

    public enum FirebaseStatus
    {
        INIT, READY, FAILED
    }
    /// <summary>
    /// READY after InitializeFirebase succeeds; FAILED when dependencies cannot be fixed or setup
    /// throws.
    /// </summary>
    public static FirebaseStatus firebaseStatus;
    public UserEntry user;
    /// <summary>
    /// Friends who have a linked record; ReloadFriends fills each entry through Bind.
    /// </summary>
    List<UserEntry> friendList = new List<UserEntry>();

    public delegate void FriendLoadedHandler();
    public event FriendLoadedHandler onFriendLoaded;
    public delegate void LoggedHandler();
    public event LoggedHandler onLogged;

    /// <summary>
    /// Set by CompletedLoadFriend; ReloadFriends does nothing until it is true unless forced.
    /// </summary>
    [HideInInspector]
    public bool loadedFriend = false;

    
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        InitializeFacebook();
        // When dependencies are missing, Firebase is set up only after the async fix reports them
        // available; the continuation runs on the main thread.
        Firebase.DependencyStatus dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWithOnMainThread(task =>
            {
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    firebaseStatus = FirebaseStatus.FAILED;
                }
            });
        }
        else
        {
            InitializeFirebase();
        }
    }

    /// <summary>
    /// Downloads every record under Users and turns them into a CSV on a coroutine.
    /// </summary>
    void GetStats()
    {
        Task t = instance.db.Child("Users").GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                Debug.Log(task.Exception.ToString());
            }
            else if (task.IsCompleted)
            {
                StartCoroutine(ParseStatsData(task.Result));
            }
        });
    }
    /// <summary>
    /// Builds one CSV: a header of Total, each song name and fixed fields, then one row per user.
    /// Song columns follow the song list's dictionary order in both header and rows, so they line
    /// up because the same collection is iterated each time. Missing values leave empty cells
    /// between commas.
    /// </summary>
    IEnumerator ParseStatsData(DataSnapshot data)
    {
        string alldt = "Total";
        foreach (Item it in RemoteFilesData.instance.songList.Values)
        {
            alldt += "," + it.name;
        }
        alldt += ",createdDate";
        alldt += ",lastDate";
        alldt += ",lang";
        alldt += ",version";
        alldt += ",Diamonds";
        alldt += ",Retry";
        alldt += ",Revive";
        alldt += ",PerfectCount";
        alldt += ",SelectedTheme";
        alldt += "\n";
        int i = 0;
        Debug.Log(data.ChildrenCount);
        foreach (DataSnapshot childSnapshot in data.Children)
        {
            UserEntry usr = new UserEntry(childSnapshot);
            if (usr.scores.ContainsKey("Total"))
            {
                alldt += usr.scores["Total"];
            }
            foreach(Item it in RemoteFilesData.instance.songList.Values)
            {
                string boardId = Util.SongToBoardId(it.path);
                alldt += ",";
                if (usr.scores.ContainsKey(boardId))
                {
                    alldt += usr.scores[boardId];
                }
            }
            alldt += ",";
            if (usr.createdDate != null)
            {
                alldt += usr.createdDate;
            }
            alldt += ",";
            if (usr.lastDate != null)
            {
                alldt += usr.lastDate;
            }
            alldt += ",";
            if (usr.lang != null)
            {
                alldt += usr.lang;
            }
            alldt += ",";
            if (usr.version != null)
            {
                alldt += usr.version;
            }

            // The five game-data cells are appended only when gameData parses as a JSON object.
            if (usr.gameData != null)
            {
                System.Object resultObject = Json.Deserialize(usr.gameData);
                
                if (resultObject != null)
                {
                    var itemList = (Dictionary<string, object>)resultObject;
                    if (itemList != null)
                    {
                        alldt += ",";
                        if (itemList.ContainsKey("diamonds"))
                        {
                            alldt += itemList["diamonds"].ToString();
                        }
                        alldt += ",";
                        if (itemList.ContainsKey("retry"))
                        {
                            alldt += itemList["retry"].ToString();
                        }
                        alldt += ",";
                        if (itemList.ContainsKey("revive"))
                        {
                            alldt += itemList["revive"].ToString();
                        }
                        alldt += ",";
                        if (itemList.ContainsKey("perfect_count"))
                        {
                            alldt += itemList["perfect_count"].ToString();
                        }
                        alldt += ",";
                        if (itemList.ContainsKey("selected_theme"))
                        {
                            alldt += itemList["selected_theme"].ToString();
                        }
                    }
                }
            }
            alldt += "\n";
            i++;
            // Yields a frame after every 200 users so a large download is spread over several
            // frames.
            if (i % 200 == 0)
            {
                Debug.Log(i);
                yield return null;
            }
        }

        // Written through RemoteFilesData under the name stats.csv.
        RemoteFilesData.instance.SaveFile(alldt, "stats.csv");
    }

    void InitializeFacebook()
    {
        FB.Init(OnInitFacebookComplete, OnFacebookHideUnity);
    }

    /// <summary>
    /// Subscribes to auth state changes and calls the handler once directly, so a user already
    /// signed in from an earlier session is picked up. On an exception auth is cleared, which makes
    /// FacebookLogin do nothing.
    /// </summary>
    protected virtual void InitializeFirebase()
    {
        try
        {
            db = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference;
            auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
            auth.StateChanged += AuthStateChanged;
            AuthStateChanged(this, null);
            firebaseStatus = FirebaseStatus.READY;
            Firebase.Analytics.FirebaseAnalytics.SetUserProperty("uid", SystemInfo.deviceUniqueIdentifier);
        }
        catch (Exception e)
        {
            auth = null;
            Debug.Log(e.ToString());
            firebaseStatus = FirebaseStatus.FAILED;
        }
    }

    /// <summary>
    /// Without a Firebase user this starts the Facebook login with read permissions and shows the
    /// overlay, which stays until a failure or CompletedLoadFriend hides it; a signed-in user
    /// instead shares the app link.
    /// </summary>
    public void FacebookLogin()
    {
        if (auth != null)
        {
            if (auth.CurrentUser == null)
            {
                List<string> perms = new List<string>() { "public_profile", "email", "user_friends" };
                FB.LogInWithReadPermissions(perms, FacebookLoginHandleResult);
                SceneFader.instance.ShowOverlay();
            }
            else
            {
                FB.ShareLink(new Uri(Util.GetAppUrl()), null, null, null, FacebookShareBonus);
            }

        }
    }

    protected void FacebookShareBonus(IShareResult result)
    {
        // The 20-diamond sharing reward is paid once: only for a share without error or cancel
        // while the bonus_sharing flag is still 0.
        if (string.IsNullOrEmpty(result.Error) && !result.Cancelled && PlayerPrefs.GetInt("bonus_sharing", 0) == 0)
        {
            AnalyticHelper.FireEvent(FIRE_EVENT.Facebook_Share);
            TopBar.instance.UpdateDiamond(20, Income_Type.SHARING);
            PlayerPrefs.SetInt("bonus_sharing", 1);
            if (SongList.instance != null)
            {
                SongList.instance.DisableFacebookButton();
            }
            
        }
    }

    /// <summary>
    /// A successful login hands the Facebook token to Firebase; otherwise the overlay is hidden.
    /// </summary>
    protected void FacebookLoginHandleResult(IResult result)
    {
        if (FB.IsLoggedIn)
        {
            var aToken = AccessToken.CurrentAccessToken;
            FacebookLoginFireBase(aToken.TokenString);
        }
        else
        {
            SceneFader.instance.HideOverlay();
        }
    }

    /// <summary>
    /// Firebase may have run AuthStateChanged before the Facebook token existed, so it is run again
    /// here when a token is present.
    /// </summary>
    void OnInitFacebookComplete()
    {
        if (AccessToken.CurrentAccessToken != null)
        {
            AuthStateChanged(this, null);
        }
    }

    void OnFacebookHideUnity(bool isGameShown)
    {

    }

    void FacebookLoginFireBase(string accessToken)
    {
        Firebase.Auth.Credential credential = Firebase.Auth.FacebookAuthProvider.GetCredential(accessToken);
        // Only failure is handled here; a successful sign-in raises the auth StateChanged event,
        // which continues in AuthStateChanged.
        auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task =>
        {
            if (task.IsCanceled || task.IsFaulted)
            {
                SceneFader.instance.HideOverlay();
                return;
            }
            
        });
    }

    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        // Runs once per session: user stays set afterwards, so later state events skip this block.
        // Both a Firebase user and a Facebook token are required.
        if (user == null && auth != null && auth.CurrentUser != null && AccessToken.CurrentAccessToken != null)
        {
            bool needBonus = PlayerPrefs.GetInt("bonus_fb_login", 0) == 0;
            // Built from the Firebase user and the Facebook id, and replaced if a stored record is
            // found below.
            user = new UserEntry(auth.CurrentUser, Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
            if (needBonus)
            {
                
                // Flag is set before the request completes; a failed load clears it, so a later
                // launch takes the bonus path again.
                PlayerPrefs.SetInt("bonus_fb_login", 1);
                Task t = db.Child("Users").Child(user.auId).GetValueAsync().ContinueWithOnMainThread(task =>
                {
                    if (task.IsFaulted)
                    {
                        user = null;
                        PlayerPrefs.SetInt("bonus_fb_login", 0);
                        Util.ShowMessage("Can't load the user. Please restart the game!");
                    }
                    else if (task.IsCompleted)
                    {
                        DataSnapshot snapshot = task.Result;
                        // An existing record replaces local game data and the UI is refreshed; a
                        // missing one means a new user, whose local scores are uploaded, creation
                        // time stamped and data backed up, with 50 diamonds granted.
                        if(snapshot.Value != null)
                        {
                            AnalyticHelper.FacebookLogin(LOGIN_TYPE.Existing_User);
                            user = new UserEntry(snapshot);
                            user.RestoreGameData();
                            ReloadUI();
                        }
                        else
                        {
                            AnalyticHelper.FacebookLogin(LOGIN_TYPE.New_User);
                            StartCoroutine(UpdateMyScores());
                            user.createdDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            user.Backup();
                            TopBar.instance.UpdateDiamond(50, Income_Type.ACHIEVEMENT);
                            
                        }
                        
                        // Friends are requested only once the record lookup has finished.
                        FB.API("/me/friends", HttpMethod.GET, HandleLoadFriends);
                    }
                });
            }
            else
            {
                // Later launches skip the lookup and just upload local scores and load friends.
                StartCoroutine(UpdateMyScores());
                FB.API("/me/friends", HttpMethod.GET, HandleLoadFriends);
            }

            // onLogged fires at once, before the record lookup finishes on the bonus path.
            if (onLogged != null)
            {
                onLogged();
            }
        }
    }

    void ReloadUI()
    {
        if (SongList.instance != null)
        {
            SongList.instance.ReloadSongs();
        }
        TopBar.instance.diamiondText.text = CoreData.instance.GetDiamonds().ToString();
    }


    /// <summary>
    /// Waits until the song list is loaded, then rebuilds scores from local best scores of open
    /// songs, e.g. open songs at 120 and 0 give one board entry of 120 and Total 120, before saving
    /// the profile.
    /// </summary>
    IEnumerator UpdateMyScores()
    {
        while(RemoteFilesData.instance.songList.Count == 0)
        {
            yield return null;
        }

        user.scores = new Dictionary<string, int>();
        int totalScore = 0;
        foreach (Item it in RemoteFilesData.instance.songList.Values)
        {
            SONGTYPE status = CoreData.GetSongType(it.path, it.type);
            if (status == SONGTYPE.OPEN)
            {
                int bestScore = CoreData.GetBestScore(it.path);
                if (bestScore > 0)
                {
                    user.scores[Util.SongToBoardId(it.path)] = bestScore;
                    totalScore += bestScore;
                }
            }
        }
        user.scores["Total"] = totalScore;
        user.SaveProfiles();
    }

    void HandleLoadFriends(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            friendList = new List<UserEntry>();

            IDictionary<string, object> dict = result.ResultDictionary;
            // The data array of the result lists friends; an empty list completes loading at once
            // because no lookup callback would arrive.
            List<object> friends = (List<object>)dict["data"];
            if(friends.Count == 0)
            {
                CompletedLoadFriend();
                return;
            }


            // Counts finished lookups; callbacks run on the main thread, so the shared counter
            // needs no locking, and the last one, failed or not, starts ReloadFriends with force.
            int count = 0;
            foreach (var entry in friends)
            {
                Dictionary<string, object> friendData = (Dictionary<string, object>)entry;
                // Links maps a Facebook id to the friend's record key; friends without a link are
                // left out.
                Task t = db.Child("Links").Child(friendData["id"].ToString()).GetValueAsync().ContinueWithOnMainThread(task =>
                {
                    count += 1;
                    if (task.IsFaulted)
                    {
                    
                    }else if (task.IsCompleted)
                    {
                       
                        DataSnapshot snapshot = task.Result;
                        if (snapshot != null && snapshot.Value != null)
                        {
                            UserEntry friend = new UserEntry();
                            friend.fbId = snapshot.Key;
                            friend.auId = snapshot.Value.ToString();
                            friendList.Add(friend);
                        }
                    }
                    if(count == friends.Count)
                    {
                        ReloadFriends(true);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Fetches each friend's record under Users and binds it; completion is detected by counting
    /// callbacks against friendList.Count, as in HandleLoadFriends.
    /// </summary>
    public void ReloadFriends(bool force = false)
    {
        if (loadedFriend || force)
        {
            int count = 0;
            if (friendList.Count > 0)
            {
                foreach (UserEntry friend in friendList)
                {
                    Task t = db.Child("Users").Child(friend.auId).GetValueAsync().ContinueWithOnMainThread(task =>
                    {
                        count += 1;
                        if (task.IsFaulted)
                        {

                        }
                        else if (task.IsCompleted)
                        {
                            if (task.Result.Value != null)
                            {
                                friend.Bind(task.Result);
                            }
                        }

                        if (count == friendList.Count)
                        {
                            CompletedLoadFriend();
                        } 
                    });
                }
            }
            else
            {
                CompletedLoadFriend();
            }          
        }
    }

    /// <summary>
    /// Hides the overlay, marks friends loaded and notifies event subscribers and any open
    /// leaderboard.
    /// </summary>
    public void CompletedLoadFriend()
	{
        SceneFader.instance.HideOverlay();
        loadedFriend = true;
        if (onFriendLoaded != null)
        {
            onFriendLoaded();
        }

        if (LeaderBoardUI.instance != null)
        {
            LeaderBoardUI.instance.FriendLoadedTrigger();
        }
    }

    /// <summary>
    /// Writes score as the song's best as given, then recomputes Total as the sum of best scores
    /// over remote song ids, e.g. 300 and 500 give 800. The upload is skipped when there is no user
    /// or the song is local.
    /// </summary>
    public void ReportScore(int score, string songID)
    {
        CoreData.SetBestScore(score, songID);
        
        int total = 0;
        foreach (string id in RemoteFilesData.instance.songList.Keys)
        {
            total += CoreData.GetBestScore(id);
        }
        CoreData.SetBestScore(total, "Total");

        if (user != null && !RemoteFilesData.instance.IsLocalSong(songID))
        {
            user.SaveScores(Util.SongToBoardId(songID), score, total);
        }
    }

    /// <summary>
    /// Collects the user and friends who have a score on boardId, sorts them highest first by
    /// negating the comparison, and writes 1-based ranks into each entry, e.g. 500, 300, 100 get
    /// ranks 1, 2, 3. Equal scores may come out in either order.
    /// </summary>
    public List<UserEntry> GetFriendList(string boardId)
    {
        List<UserEntry> listUsers = new List<UserEntry>();
        if(user!=null && user.scores != null && user.scores.ContainsKey(boardId))
        {
            listUsers.Add(user);
        }

        for (int i = 0; i < friendList.Count; i ++)
        {
            if (friendList[i].scores != null && friendList[i].scores.ContainsKey(boardId))
            {
                listUsers.Add(friendList[i]);
            }
        }

        listUsers.Sort((x, y) => -1 * x.scores[boardId].CompareTo(y.scores[boardId]));

        for (int i = 0; i < listUsers.Count; i ++)
        {
            listUsers[i].ranks[boardId] = i + 1;
        }

        return listUsers;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On pause PlayerPrefs are flushed and the user's data is backed up; quitting only flushes
        // PlayerPrefs.
        if (pauseStatus)
        {
            PlayerPrefs.Save();
            if (user != null)
            {
                user.Backup();
            }
        }
    }

    void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }
}

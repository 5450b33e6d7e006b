/*
 * A record is either built from a FirebaseUser at login or filled from a DataSnapshot by Bind.
 * Backup packs the device progress into gameData and then calls SaveProfiles, which writes the
 * record and the Facebook link. RestoreGameData applies a loaded record to this device: stored
 * progress replaces the local values, while stored scores win only where they beat the local best.
 * SaveScores writes just one board and the total. Every write starts from CoreUser.instance.db and
 * is started without waiting for its result.
 */
using Facebook.MiniJSON;
using Firebase.Auth;
using Firebase.Database;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player's record on the database, kept at Users/&lt;auId&gt;, with the link Links/&lt;fbId&gt; = auId
/// that lets friends find it from their Facebook ids.
/// </summary>
public class UserEntry
{
    public string auId;
    public string fbId;
    public string name;
    public string photoUrl;
    /// <summary>
    /// Keyed by the board ids from Util.SongToBoardId, plus "Total".
    /// </summary>
    public Dictionary<string, int> scores = new Dictionary<string, int>();
    /// <summary>
    /// Filled by CoreUser.GetFriendList; never stored.
    /// </summary>
    public Dictionary<string, long> ranks = new Dictionary<string, long>();
    public string createdDate;
    public string lastDate;
    public string lang;
    public string version;
    /// <summary>
    /// JSON of the device progress: diamonds, retry, revive, perfect_count, selected_theme.
    /// </summary>
    public string gameData;

    public UserEntry()
    {
    }

    public UserEntry(FirebaseUser user, string facebookId)
    {
        auId = user.UserId;
        fbId = facebookId;
        name = user.DisplayName;
        // PhotoUrl is a Uri; without one, photoUrl stays null and SaveProfiles leaves the stored
        // photo alone.
        if (user.PhotoUrl != null)
        {
            photoUrl = user.PhotoUrl.ToString();
        }
    }

    public UserEntry(DataSnapshot snapshot)
    {
        Bind(snapshot);
    }

    public void Bind(DataSnapshot snapshot)
    {
        // The node's key is the auth id, because records sit at Users/<auId>.
        auId = snapshot.Key;
        fbId = GetString(snapshot, "fbId");
        name = GetString(snapshot, "name");
        photoUrl = GetString(snapshot, "photoUrl");
        createdDate = GetString(snapshot, "createdDate");
        lastDate = GetString(snapshot, "lastDate");
        lang = GetString(snapshot, "lang");
        version = GetString(snapshot, "version");
        gameData = GetString(snapshot, "gameData");

        // Replaced, not merged, so local boards missing from the snapshot are dropped.
        scores = new Dictionary<string, int>();
        if (snapshot.HasChild("scores"))
        {
            foreach (DataSnapshot score in snapshot.Child("scores").Children)
            {
                // Convert.ToInt32 accepts the long or double the database returns; a value beyond
                // int range throws OverflowException.
                scores[score.Key] = Convert.ToInt32(score.Value);
            }
        }
    }

    static string GetString(DataSnapshot snapshot, string key)
    {
        // An absent child or null value gives null, which SaveProfiles then skips when writing.
        if (snapshot.HasChild(key) && snapshot.Child(key).Value != null)
        {
            return snapshot.Child(key).Value.ToString();
        }
        return null;
    }

    DatabaseReference Record()
    {
        // auId must be set before any write, or the path cannot be built.
        return CoreUser.instance.db.Child("Users").Child(auId);
    }

    /// <summary>
    /// Stores the device progress with the record, so a login on another device gets it back.
    /// </summary>
    public void Backup()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["diamonds"] = CoreData.instance.GetDiamonds();
        data["retry"] = PlayerPrefs.GetInt("retry", 0);
        data["revive"] = PlayerPrefs.GetInt("revive", 0);
        data["perfect_count"] = PlayerPrefs.GetInt("perfect_count", 0);
        data["selected_theme"] = PlayerPrefs.GetInt("selected_theme", 0);
        // Only these five values are kept; the JSON string replaces any earlier gameData.
        gameData = Json.Serialize(data);

        SaveProfiles();
    }

    public void RestoreGameData()
    {
        if (gameData != null)
        {
            // A top-level value that is not an object gives null here, leaving local progress
            // unchanged.
            Dictionary<string, object> data = Json.Deserialize(gameData) as Dictionary<string, object>;
            if (data != null)
            {
                if (data.ContainsKey("diamonds"))
                {
                    // Numbers come back from MiniJSON as long, hence Convert. The stored count
                    // overwrites local gems even when it is lower, unlike the scores below.
                    CoreData.instance.SetDiamonds(Convert.ToInt32(data["diamonds"]));
                }
                if (data.ContainsKey("retry"))
                {
                    PlayerPrefs.SetInt("retry", Convert.ToInt32(data["retry"]));
                }
                if (data.ContainsKey("revive"))
                {
                    PlayerPrefs.SetInt("revive", Convert.ToInt32(data["revive"]));
                }
                if (data.ContainsKey("perfect_count"))
                {
                    PlayerPrefs.SetInt("perfect_count", Convert.ToInt32(data["perfect_count"]));
                }
                if (data.ContainsKey("selected_theme"))
                {
                    PlayerPrefs.SetInt("selected_theme", Convert.ToInt32(data["selected_theme"]));
                }
            }
        }

        // Board ids are the catalogue songs' ids; a better local score is kept.
        foreach (Item it in RemoteFilesData.instance.songList.Values)
        {
            // Only catalogue songs are checked, so stored boards for the player's own files are
            // not restored.
            string boardId = Util.SongToBoardId(it.path);
            // E.g. stored 120 with local best 90 sets 120; stored 80 leaves 90.
            if (scores.ContainsKey(boardId) && scores[boardId] > CoreData.GetBestScore(it.path))
            {
                CoreData.SetBestScore(scores[boardId], it.path);
            }
        }
        if (scores.ContainsKey("Total") && scores["Total"] > CoreData.GetBestScore("Total"))
        {
            CoreData.SetBestScore(scores["Total"], "Total");
        }
    }

    /// <summary>
    /// Writes every known field of the record (unknown ones stay as stored) and the Facebook link.
    /// </summary>
    public void SaveProfiles()
    {
        // Device local time, not UTC.
        lastDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        lang = Application.systemLanguage.ToString();
        version = Application.version;

        Dictionary<string, object> record = new Dictionary<string, object>();
        record["lastDate"] = lastDate;
        record["lang"] = lang;
        record["version"] = version;
        // Null fields are left out so UpdateChildrenAsync keeps their stored values.
        if (fbId != null)
        {
            record["fbId"] = fbId;
        }
        if (name != null)
        {
            record["name"] = name;
        }
        if (photoUrl != null)
        {
            record["photoUrl"] = photoUrl;
        }
        if (createdDate != null)
        {
            record["createdDate"] = createdDate;
        }
        if (gameData != null)
        {
            record["gameData"] = gameData;
        }
        // Writing scores as one child replaces the whole stored scores node with this dictionary;
        // an empty one is left out so stored scores stay.
        if (scores.Count > 0)
        {
            Dictionary<string, object> boardScores = new Dictionary<string, object>();
            foreach (KeyValuePair<string, int> score in scores)
            {
                boardScores[score.Key] = score.Value;
            }
            record["scores"] = boardScores;
        }
        Record().UpdateChildrenAsync(record);

        if (fbId != null)
        {
            // Lets friends map their Facebook ids to this record's auth id.
            CoreUser.instance.db.Child("Links").Child(fbId).SetValueAsync(auId);
        }
    }

    public void SaveScores(string board, int score, int total)
    {
        // The local copy is updated first, so a later SaveProfiles carries these values too.
        scores[board] = score;
        scores["Total"] = total;

        Dictionary<string, object> boardScores = new Dictionary<string, object>();
        boardScores[board] = score;
        boardScores["Total"] = total;
        // Updating under scores touches only this board and Total; other stored boards stay.
        Record().Child("scores").UpdateChildrenAsync(boardScores);
    }

    public long GetMyRank(string board)
    {
        // Ranks are set by ordering the board's friends, so they follow the latest scores.
        CoreUser.instance.GetFriendList(board);
        // 0 means ranks holds no entry for the board.
        if (ranks.ContainsKey(board))
        {
            return ranks[board];
        }
        return 0;
    }
}

/*
 * Shows the friends' leaderboard. SetupBoard stores the board id and your score, then takes the
 * title from the catalogue song whose board id matches, falling back to the localized total.
 * BuildRows destroys the earlier rows and lays out one clone per friend. OnDestroy unsubscribes
 * BuildRows from CoreUser's friend event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Friends' leaderboard of one board (a song id, or "Total"). Rows are copies of rowTemplate, whose
/// children "Rank", "Name" and "Score" hold the texts.
/// </summary>
public class BoardManager : PopupUI
{
    public static BoardManager instance;
    public GameObject rowTemplate;
    public Text titleText;
    public Text yourScoreText;

    string board;
    List<GameObject> rows = new List<GameObject>();
    CoreUser.FriendLoadedHandler handler;

    void Awake()
    {
        instance = this;
        // The template stays hidden, and only its clones are shown.
        rowTemplate.SetActive(false);
    }

    public void SetupBoard(string board, int yourScore)
    {
        this.board = board;
        yourScoreText.text = yourScore.ToString();
        titleText.text = LocalizationManager.instance.GetLocalizedValue("TOTAL");
        foreach (Item item in RemoteFilesData.instance.songList.Values)
        {
            // If several songs map to this board, the last one in the dictionary's order sets the
            // title.
            if (Util.SongToBoardId(item.path) == board)
            {
                titleText.text = item.name;
            }
        }

        AnalyticHelper.Rank_View(FIRE_EVENT.Rank_View_Song, board);

        // Friends can arrive later, so the rows are built again then.
        handler = new CoreUser.FriendLoadedHandler(BuildRows);
        CoreUser.instance.onFriendLoaded += handler;
        BuildRows();
    }

    void BuildRows()
    {
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        // Clearing first keeps repeated builds from stacking duplicate rows.
        rows.Clear();

        List<UserEntry> users = CoreUser.instance.GetFriendList(board);
        for (int i = 0; i < users.Count; i++)
        {
            GameObject go = GameObject.Instantiate(rowTemplate);
            go.transform.SetParent(rowTemplate.transform.parent, false);
            // Row i sits i item heights below the template, so row 2 is 2 * itemHeight lower.
            go.transform.localPosition = rowTemplate.transform.localPosition + Vector3.down * SongList.itemHeight * i;
            go.transform.Find("Rank").GetComponent<Text>().text = users[i].GetMyRank(board).ToString();
            go.transform.Find("Name").GetComponent<Text>().text = users[i].name;
            go.transform.Find("Score").GetComponent<Text>().text = users[i].scores[board].ToString();
            go.SetActive(true);
            rows.Add(go);
        }
    }

    void OnDestroy()
    {
        instance = null;
        // The handler check skips unsubscribing when SetupBoard was never called.
        if (handler != null && CoreUser.instance != null)
        {
            CoreUser.instance.onFriendLoaded -= handler;
        }
    }
}

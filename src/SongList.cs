/*
 * Builds and manages the scrolling song list: a shared slot of upload buttons first, then a row
 * for each local song, then a row for each remote song. Rows are placed at fixed itemHeight steps
 * below facebookButton's local position, with positionY as the running offset that also sizes the
 * container. Local rows are recreated on every rebuild. Remote rows in items are reused when their
 * type is unchanged and replaced otherwise. The class also moves the list back to the top, swaps a
 * bought row for an opened one, and runs the upload flow, which on Android asks for storage
 * permission before showing the file selector.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class SongList : MonoBehaviour {
    
    public static SongList instance;
    public RectTransform container;

    public GameObject openedItem;
    public GameObject upButton;
    public GameObject lineObj;
    public GameObject lockedItem;
    public GameObject videoItem;
    public GameObject inviteItem;
    public GameObject facebookButton;

    public Transform currentTransform;
    public GameObject localItem;
    /// <summary>
    /// Diamond cost of the third upload button; freeAdding is how many local songs may be added for
    /// free, and itemHeight is the vertical step between rows.
    /// </summary>
    public static int localItemPrice = 50;
    public static int freeAdding = 1;
    public static int itemHeight = 90;
    /// <summary>
    /// Running offset for the next row; reset in BuidListNew and advanced by ShowUploadButton2 and
    /// by each row.
    /// </summary>
    private float positionY = 0;
    private Item importingSong;

    public int buttonType;
    private const string STORAGE_PERMISSION = "android.permission.READ_EXTERNAL_STORAGE";

    /// <summary>
    /// Remote rows keyed by song path, kept across rebuilds; localItems, by contrast, are destroyed
    /// and recreated on every rebuild.
    /// </summary>
    public Dictionary<string, GameObject> items = new Dictionary<string, GameObject> ();
    public Dictionary<string, GameObject> localItems = new Dictionary<string, GameObject>();
	private void Awake () {
        instance = this;
	}

	void Start () {
        Util.UpdateBannerContent (transform);
        BuidList(0);
    }

    /// <summary>
    /// tabid is ignored; every call rebuilds the whole list.
    /// </summary>
    public void BuidList(int tabid)
    {
        BuidListNew();
    }

    public void BuidListNew()
    {
        container.anchoredPosition = Vector2.zero;
        positionY = 0;
        Dictionary<string, Item> songList = RemoteFilesData.instance.localSongList;
        foreach (GameObject item in localItems.Values)
        {
            Destroy(item);
        }
        localItems.Clear();
        // Hidden before ShowUploadButton2 runs, so its activeSelf check adds no slot here, but its
        // localPosition still anchors every row.
        facebookButton.SetActive(false);
        ShowUploadButton2();
        foreach (Item item in songList.Values)
        {
            SONGTYPE type = CoreData.GetSongType(item.path, item.type);
            GameObject go = null;
            // not yet existed:
            go = GameObject.Instantiate(localItem);
            go.GetComponent<SongItem>().SetSong(type, item);
            go.transform.SetParent(facebookButton.transform.parent, false);
            // DelayUpdate has no yield before its work, so StartCoroutine applies the position and
            // activation at once.
            StartCoroutine(DelayUpdate(go, facebookButton.transform.localPosition + Vector3.down * positionY, true));
            localItems[item.path] = go;
            positionY += itemHeight;
        }

        songList = RemoteFilesData.instance.songList;
            // A row is reused when its type still matches the computed type; otherwise it is
            // destroyed and a prefab for the new type is created below.
            foreach (Item item in songList.Values)
            {
                SONGTYPE type = CoreData.GetSongType(item.path, item.type);
                GameObject go = null;
                // existed:
                if (items.ContainsKey(item.path) && items[item.path] != null)
                {
                    // same:
                    if (items[item.path].GetComponent<SongItem>().type == type)
                    {
                        go = items[item.path];
                    }
                    // different:
                    else
                    {
                        Destroy(items[item.path]);
                    }
                }

                if (go == null)
                {
                    // LOCK, LOCK_VIDEO and any other unlisted type use the locked prefab.
                    switch (type)
                    {
                        case SONGTYPE.VIDEO:
                            go = GameObject.Instantiate(videoItem);
                            break;
                        case SONGTYPE.OPEN:
                            go = GameObject.Instantiate(openedItem);
                            break;
                        case SONGTYPE.INVITE:
                            go = GameObject.Instantiate(inviteItem);
                            break;
                        default:
                            go = GameObject.Instantiate(lockedItem);
                            break;
                    }
                }

                go.GetComponent<SongItem>().SetSong(type, item);
                go.transform.SetParent(facebookButton.transform.parent, false);
                StartCoroutine(DelayUpdate(go, facebookButton.transform.localPosition + Vector3.down * positionY, true));
                items[item.path] = go;
            positionY += itemHeight;
        }
           

        // The height is the rows plus 400 extra, e.g. 3 local and 10 remote songs with the button
        // slot give 90 + 13 × 90 = 1260, so 1660.
        container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY + 400f);
    }

    /// <summary>
    /// The active flag can only turn an object on, never off.
    /// </summary>
    IEnumerator DelayUpdate(GameObject item, Vector3 localPosition, bool active = true)
    {
        if (item != null)
        {
            if (active)
            {
                item.SetActive(true);
            }
            item.transform.localPosition = localPosition;
        }
        yield break;
    }

    void ShowUploadButton2()
    {
        // The three upload buttons are found as siblings of the localItem prefab.
        GameObject button1 = localItem.transform.parent.Find("Button1").gameObject;
        GameObject button2 = localItem.transform.parent.Find("Button2").gameObject;
        GameObject button3 = localItem.transform.parent.Find("Button3").gameObject;
        if (facebookButton.activeSelf)
        {
            positionY += itemHeight;
        }
        // Buttons 1 and 2 are placed without being activated; the branch below decides which one
        // shows.
        StartCoroutine(DelayUpdate(button1, facebookButton.transform.localPosition + Vector3.down * positionY, false));
        StartCoroutine(DelayUpdate(button2, facebookButton.transform.localPosition + Vector3.down * positionY, false));

        // Example with freeAdding 1 and Video_LocalSong 2: with no local songs and free adding on,
        // the free button shows; with 1 or 2 local songs, or fewer than 50 diamonds, the video
        // button shows; otherwise the diamond button shows. Debug mode always shows the free
        // button.
        if ((RemoteFilesData.instance.localSongList.Count < freeAdding && Configuration.FreeAddSongIsOn()) || Configuration.instance.isDebug)
        {
            button1.SetActive(true);
            button2.SetActive(false);
            button3.SetActive(false);
        }
        else if (RemoteFilesData.instance.localSongList.Count < (freeAdding + RemoteVariables.Video_LocalSong) || CoreData.instance.GetDiamonds() < localItemPrice)
        {
            button1.SetActive(false);
            button2.SetActive(true);
            button3.SetActive(false);
        }
        else
        {
            StartCoroutine(DelayUpdate(button3, facebookButton.transform.localPosition + Vector3.down * positionY, true));
            button1.SetActive(false);
            button2.SetActive(false);
            button3.SetActive(true);
        }
        // All three buttons share one row slot, so the offset advances only once.
        positionY += itemHeight;
    }

    public void ScrollChange()
    {
        // The up button shows once the content is scrolled 300 or more down, sliding in from y 100
        // to 0.
        if (container.anchoredPosition.y >= 300)
        {
            if (!upButton.activeSelf)
            {
                Vector3 position = upButton.transform.localPosition;
                position.y = 100;
                upButton.transform.localPosition = position;
                // The tween slides the local y from 100 to 0 over 0.3 seconds.
                iTween.MoveTo(upButton, iTween.Hash("y", 0, "time", 0.3f, "delay", 0f, "easetype", "easeOutExpo", "islocal", true));
                upButton.SetActive(true);
            }
        }
        else
        {
            if (upButton.activeSelf)
            {
                upButton.SetActive(false);
            }
        }
    }

    public void ScrollToTop()
    {
        StartCoroutine(ScrollToTop_IE());
    }

    IEnumerator ScrollToTop_IE()
    {
        // Stops scroll inertia so it does not fight the lerp below.
        transform.Find("Scroll View").GetComponent<ScrollRect>().StopMovement();
        float t = 0;
        float time = 0.3f;
        Vector2 from = container.anchoredPosition;
        while (t < time)
        {
            t += Time.deltaTime;
            // t / time runs from 0 to 1 over 0.3 seconds, moving linearly from the start position
            // to zero.
            container.anchoredPosition = Vector2.Lerp(from, Vector2.zero, t / time);
            yield return null;
        }
        // Snaps to exactly zero once the loop ends.
        container.anchoredPosition = Vector2.zero;
    }

    public void ReloadSongs()
    {
        BuidList(0);
    }

    public void DisableFacebookButton()
    {
        Configuration.instance.showFacebookLogin = false;
        BuidListNew();
    }

    /// <summary>
    /// Marks the song open, then swaps the locked row for an opened row at the same spot.
    /// </summary>
    public void OpenSong(Transform source)
    {
        string songId = source.GetComponent<SongItem>().songID;
        CoreData.SetOpenSong(songId, true);
        // The new row's data comes from songList, so source must be a remote row; it is parented
        // under openedItem's parent at source's position.
        GameObject go = GameObject.Instantiate(openedItem);
        go.GetComponent<SongItem> ().SetSong (SONGTYPE.OPEN, RemoteFilesData.instance.songList [songId]);
        go.SetActive (true);
        go.transform.SetParent (openedItem.transform.parent, false);
        go.transform.localPosition = source.localPosition;
        // The items entry is replaced before the old row is destroyed, so later rebuilds reuse the
        // opened row.
        items[songId] = go;
        Destroy(source.gameObject);
    }

    public void OpenSongByID(string songId)
    {
        // Unknown ids and rows already destroyed are ignored.
        if (items.ContainsKey(songId) && items[songId] != null)
        {
            OpenSong (items [songId].transform);
        }
    }

    public void UploadButton_Click(int type)
    {
        buttonType = type;
        SoundManager.instance.PlayGameButton();
        // Type 1 is the free path and type 2 a reward video; any other value is the diamond path,
        // e.g. 30 diamonds against 50 calls ShowNeedMore(20).
        if (type == 1)
        {
            PrepareShowFileSelector();
        }
        else if (type == 2)
        {
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.UPLOADSONG, null, true);
        }
        else if (CoreData.instance.GetDiamonds() >= localItemPrice)
        {
            PrepareShowFileSelector();
        }
        else
        {
            Util.ShowNeedMore(localItemPrice - CoreData.instance.GetDiamonds());
        }
    }

    public void PrepareShowFileSelector(float waitTime = 0f)
    {
        StartCoroutine(ShowFileSelector(waitTime));
    }

    IEnumerator ShowFileSelector(float waitTime)
    {
        // Only one selector is opened at a time; FileSelector.instance is set from the popup
        // before the wait.
        if (FileSelector.instance == null)
        {
            GameObject popup = Util.ShowPopUp("FileSelector");
            FileSelector.instance = popup.GetComponent<FileSelector>();
            yield return new WaitForSeconds(waitTime);
            if (Application.platform == RuntimePlatform.Android)
            {
                
                if (!AndroidPermissionsManager.IsPermissionGranted(STORAGE_PERMISSION))
                {
                    // The popup is shown if storage permission is granted and destroyed if it is
                    // denied; other platforms show it directly.
                    AndroidPermissionsManager.RequestPermission(new[] { STORAGE_PERMISSION }, new AndroidPermissionCallback(
                        (grantedPermission) =>
                        {
                            popup.SetActive(true);
                        },
                        (deniedPermission) =>
                        {
                            Destroy(popup);
                        }
                    ));
                }
                else
                {
                    popup.SetActive(true);
                }
            }
            else
            {
                popup.SetActive(true);
            }
        }
    }
}

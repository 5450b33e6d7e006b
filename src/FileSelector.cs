using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the .mp3 files on the device; picking one imports it as the player's own song, paid the
/// way SongList.buttonType says. Rows are copies of rowTemplate (a Button with a "Name" text).
/// </summary>
public class FileSelector : PopupUI
{
    public static FileSelector instance;
    public GameObject rowTemplate;
    public RectTransform container;

    void Start()
    {
        rowTemplate.SetActive(false);
        string root = SuperpoweredSDK.instance.AndroidSdCardPath();
        // No card mounted: nothing to list.
        string[] files = Directory.Exists(root) ? Directory.GetFiles(root, "*.mp3", SearchOption.AllDirectories) : new string[0];
        System.Array.Sort(files);

        float positionY = 0;
        foreach (string file in files)
        {
            GameObject go = GameObject.Instantiate(rowTemplate);
            go.transform.SetParent(rowTemplate.transform.parent, false);
            go.transform.localPosition = rowTemplate.transform.localPosition + Vector3.down * positionY;
            go.transform.Find("Name").GetComponent<Text>().text = Path.GetFileName(file);
            string path = file;
            go.GetComponent<Button>().onClick.AddListener(() => Select(path));
            go.SetActive(true);
            positionY += SongList.itemHeight;
        }
        container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY);
    }

    public void Select(string file)
    {
        SoundManager.instance.PlaySelect();
        if (RemoteFilesData.instance.IsLocalSong(file))
        {
            Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("SONG_ALREADY_ADDED"));
            return;
        }

        // The device analysis answers [bpm, offset of the first beat].
        float[] bpm = SuperpoweredSDK.instance.GetBPM(file);
        Item item = new Item();
        item.path = file;
        item.name = Path.GetFileNameWithoutExtension(file);
        item.bmp = bpm[0];
        item.startTime = bpm[1];
        item.type = SONGTYPE.OPEN.ToString();
        RemoteFilesData.instance.AddSongLocal(item);

        // 1 is a free import and 2 was paid with a video already watched; the rest cost gems.
        int buttonType = SongList.instance.buttonType;
        if (buttonType != 1 && buttonType != 2)
        {
            TopBar.instance.UpdateDiamond(-SongList.localItemPrice);
        }
        AnalyticHelper.LocalSongAdd(buttonType);
        SongList.instance.BuidListNew();
        Close();
    }

    void OnDestroy()
    {
        instance = null;
    }
}

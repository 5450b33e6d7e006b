using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of one of the player's own songs, with the button that removes it from the list.
/// </summary>
public class SongDetails : PopupUI
{
    public Text nameText;
    public Text pathText;

    Item item;

    public void SetSong(Item item)
    {
        this.item = item;
        nameText.text = item.name;
        pathText.text = item.path;
    }

    public void Remove()
    {
        RemoteFilesData.instance.RemoveSongLocal(item.path);
        SongList.instance.BuidListNew();
        Close();
    }
}

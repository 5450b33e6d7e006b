/*
 * Plain data for one song entry; stages starts as an empty list.
 */
using System.Collections.Generic;

public class Item
{
    public string path;
    public string name;
    public float bmp;
    public float startTime;
    public int diamonds;
    public string type;
    public int version;
    public List<GAME_STAGE> stages = new List<GAME_STAGE>();
}

/// <summary>
/// What playing a song costs: unset, free, gems or a video.
/// </summary>
public enum SONG_PLAY_COST
{
    None,
    Free,
    Diamonds,
    Video
}

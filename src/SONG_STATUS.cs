/// <summary>
/// Steps of one song play: start, end, fail, result, retry, revival.
/// </summary>
public enum SONG_STATUS
{
    song_start,
    song_end,
    song_fail,
    song_result,
    song_retry,
    song_revival
}

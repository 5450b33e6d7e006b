/// <summary>
/// Five ways a song can be listed, from OPEN to LOCK_VIDEO.
/// </summary>
public enum SONGTYPE
{
    OPEN,
    LOCK,
    VIDEO,
    INVITE,
    LOCK_VIDEO
}

/// <summary>
/// States of a remote file; GroundMusic waits for READY and stops on ERROR.
/// </summary>
public enum FILE_DATA_STATUS
{
    NONE,
    NEED_UPDATE,
    READY,
    ERROR
}

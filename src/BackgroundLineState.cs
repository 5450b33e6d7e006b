/// <summary>
/// Names whether a background line is idle or running.
/// </summary>
public enum BackgroundLineState
{
    IDLE,
    RUNNING
}

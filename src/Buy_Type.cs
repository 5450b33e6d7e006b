/// <summary>
/// Whether a purchase is of a song or of a ball.
/// </summary>
public enum Buy_Type
{
    SONG,
    BALL
}

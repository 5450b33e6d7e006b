/// <summary>
/// Names a turn as either right or left.
/// </summary>
public enum RotateType
{
    RIGHT,
    LEFT
}

/// <summary>
/// Five praise words held in a shared static array.
/// </summary>
public class CONFIG_STRING
{
    public static string[] PerfectText = { "Perfect", "Great", "Awesome", "Excellent", "Amazing" };
}

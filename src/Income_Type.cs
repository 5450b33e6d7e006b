/// <summary>
/// Sources of gem income; TopBar reports all but NONE to analytics.
/// </summary>
public enum Income_Type
{
    NONE,
    COLLECT_DIAMOND,
    ACHIEVEMENT,
    SHARING,
    VIDEO_X2,
    DAILY_GIFT,
    PURCHASE
}

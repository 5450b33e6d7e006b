// 0 is kept for "not computed yet" in PlayerPrefs. The list is sorted by this value, so
// claimable entries come first and received ones last.
public enum AchievementStatus
{
    UNLOCK = 1,
    LOCK = 2,
    RECEIVED = 3
}

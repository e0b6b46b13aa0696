/// <summary>
/// Names the two trophy kinds, a trophy and a user event achievement.
/// </summary>
public class TrophyType {
    public const string TROPHY = "Trophy";
    public const string USER_EVENT_ACHIEVEMENT = "UserEventAchievement";
}

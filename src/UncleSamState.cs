/// <summary>
/// The pose of the Uncle Sam mascot.
/// </summary>
public enum UncleSamState
{
    Neutral_Idle,
    Neutral_Hatsoff,
    Aggressive_Idle,
    Aggressive_Fist,
    CTA_Idle
}

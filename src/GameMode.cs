/// <summary>
/// The regular game, or a time-limited user event with its own configs.
/// </summary>
public enum GameMode
{
    Default,
    UserEvent
}

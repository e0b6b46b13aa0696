/// <summary>
/// Names the four resource kinds: points, premium, prestige and event.
/// </summary>
public class ResourceType {
    public const string POINTS = "Points";
    public const string PREMIUM = "Premium";
    public const string PRESTIGE = "Prestige";
    public const string EVENT = "Event";
}

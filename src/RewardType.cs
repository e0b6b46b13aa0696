/// <summary>
/// The kind of a RewardConfig. Names appear in the data.
/// </summary>
public enum RewardType
{
    Resource,
    Item,
    BankedPrestige,
    TimeWarp
}

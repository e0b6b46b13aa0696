/// <summary>
/// The kind of rewarded video being shown, which decides its reward.
/// </summary>
public enum AdType
{
    None,
    Stackable,
    AdHoc,
    Welcome,
    Election
}

/// <summary>
/// The kind of a toaster notification.
/// </summary>
public enum ToasterType
{
    InvestmentBonus,
    TrophyUnlocked
}

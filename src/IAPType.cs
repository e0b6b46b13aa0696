/// <summary>
/// The store type of an IAP bundle. Only Consumable bundles can be bought. Names appear in the data.
/// </summary>
public enum IAPType
{
    UnSpecified,
    Consumable,
    NonConsumable
}

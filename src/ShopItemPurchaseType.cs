/// <summary>
/// How a shop item is paid for. Names appear in the data.
/// </summary>
public enum ShopItemPurchaseType
{
    Resource,
    IAP,
    OfferWall
}

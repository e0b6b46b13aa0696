/// <summary>
/// A store product as the store reports it: its id and its price, formatted by the store, with the
/// price's currency code.
/// </summary>
public class IAPProduct
{
    public string productId;
    public string price;
    public string currencyCode;

    public IAPProduct(GoogleSkuInfo sku)
    {
        productId = sku.productId;
        price = sku.price;
        currencyCode = sku.priceCurrencyCode;
    }
}

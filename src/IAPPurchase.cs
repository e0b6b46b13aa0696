/// <summary>
/// Record of one in-app purchase, carrying the callback and context to the result handler.
/// </summary>
public class IAPPurchase
{
    public string productId;
    public IAPManager.IAPPurchaseDelegate purchaseCallback;
    public string context;

    // the following contain confidential security data, do not output to string or debug
    public string validationCode;
    public string purchaseData;

    public IAPPurchase()
    {
    }
}

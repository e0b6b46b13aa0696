/*
 * Wraps the Google in-app billing plugin behind callback-style calls for querying products, buying
 * and consuming consumables, and passes purchases to PlayFabManager for server validation. Awake
 * subscribes to the plugin events and then sets m_callbacksInitialized, which Initialize waits for
 * before calling GoogleIAB.init. Each kind of request keeps one success and failure callback pair.
 * A new request of that kind is refused while its success callback is stored, and the matching
 * plugin event calls one of the pair and clears both. Owned purchases from the inventory query are
 * kept until GetUnprovisionedPurchases hands them out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alvedex;
using UnityEngine;
using UnityEngine.Events;

public class IAPPlatformManager : MonoBehaviourSingleton<IAPPlatformManager>
{
    /// <summary>
    /// Every purchase is sent with CONSUMABLE_PAYLOAD.
    /// </summary>
    private const string CONSUMABLE_PAYLOAD = "consume";
    private const string NON_CONSUMABLE_PAYLOAD = "nonconsume";

    public bool initialized { get; private set; }

    private bool m_callbacksInitialized = false;
    /// <summary>
    /// Starts false, so requests go to the plugin until it reports billing as unsupported.
    /// </summary>
    private bool m_billingNotSupported = false;
    /// <summary>
    /// Set by either billing event; outside the editor Initialize waits on it.
    /// </summary>
    private bool m_billingInformationReceived = false;

    private Action<List<IAPProduct>> m_productListRequestSuccessCallback;
    private Action<string> m_productListRequestFailureCallback;
    private Action<string, string> m_purchaseSuccessCallback;
    private Action<string> m_purchaseFailureCallback;
    private Action m_consumeSuccessCallback;
    private Action<string> m_consumeFailureCallback;

    /// <summary>
    /// Holds the owned purchases from the last successful inventory query;
    /// GetUnprovisionedPurchases sets it to null.
    /// </summary>
    private List<GooglePurchase> m_androidPurchasedItems = new List<GooglePurchase>();

    private IAPPlatformManager() { }
    
    private void Awake()
    {
        // Keeps the object across scene loads so the event subscriptions and any pending callbacks
        // survive.
        DontDestroyOnLoad(gameObject);
        
        GoogleIABManager.queryInventorySucceededEvent += (purchases, skus)=>
        {
            // Each successful query replaces the stored purchases, including any not yet handed
            // out.
            m_androidPurchasedItems = purchases;
            
            List<IAPProduct> products = new List<IAPProduct>();
            foreach (GoogleSkuInfo skuInfo in skus) 
            {
                products.Add(new IAPProduct(skuInfo));
            }

            _debug("GoogleIABManager inventory request success!");

            if (m_productListRequestSuccessCallback != null) {
                m_productListRequestSuccessCallback(products);
            }

            // Because the reset comes after the callback, a RequestProductData issued from inside
            // the success callback is refused as still pending.
            ResetProductListRequestCallbacks();
        };
        GoogleIABManager.queryInventoryFailedEvent += (error)=> {
            Debug.LogWarning("GoogleIABManager inventory request failed: " + error);

            if (m_productListRequestFailureCallback != null) {
                m_productListRequestFailureCallback(error);
            }

            ResetProductListRequestCallbacks();
        };
        GoogleIABManager.billingNotSupportedEvent += (error)=> {
            Debug.LogWarning("GoogleIABManager billing not supported: " + error);
            // Later product requests fail at once with "Billing not supported" instead of
            // querying.
            m_billingNotSupported = true;
            m_billingInformationReceived = true;
        };
        GoogleIABManager.billingSupportedEvent += ()=> {
            m_billingNotSupported = false;
            m_billingInformationReceived = true;
        };
        GoogleIABManager.purchaseSucceededEvent += (purchase)=> {
            _debug("GoogleIABManager purchase success!");

            if (m_purchaseSuccessCallback != null) {
                // Signature comes first and the JSON second, matching the parameter order
                // PurchaseProduct's caller receives.
                m_purchaseSuccessCallback(purchase.signature, purchase.originalJson);
            }

            ResetPurchaseCallbacks();
        };
        GoogleIABManager.purchaseFailedEvent += (error, response)=> {
            Debug.LogWarning("GoogleIABManager purchase failed: " + error);

            if (m_purchaseFailureCallback != null) {
                m_purchaseFailureCallback(error);
            }

            ResetPurchaseCallbacks();
        };
        GoogleIABManager.consumePurchaseSucceededEvent += (purchase)=> {
            _debug("GoogleIABManager consume success!");

            if (m_consumeSuccessCallback != null) {
                m_consumeSuccessCallback();
            }

            ResetConsumeCallbacks();
        };
        GoogleIABManager.consumePurchaseFailedEvent += (error)=> {
            Debug.LogWarning("GoogleIABManager consume failed: " + error);

            if (m_consumeFailureCallback != null) {
                m_consumeFailureCallback(error);
            }

            ResetConsumeCallbacks();
        };

        // Set only after every handler is attached, so Initialize never starts billing before
        // events can be caught.
        m_callbacksInitialized = true;
    }

    public IEnumerator Initialize()
    {
        _debug("initializing...");
        
        while(!m_callbacksInitialized)
        {
            // Polls every 0.3 seconds rather than each frame.
            yield return new WaitForSeconds(0.3f);
        }

        string publicKey = (string)MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("MNC");
        string unObfPublicKey = UnobfuscatePublicKey(publicKey);
        GoogleIAB.init(unObfPublicKey);

        // Wait for callback from GoogleIAB
        while (!PlatformUtil.isEditor && !m_billingInformationReceived)
        {
            // In the editor this loop does not wait, so initialized becomes true without any
            // billing event; elsewhere it waits, with no timeout, until a billing event arrives.
            yield return new WaitForSeconds(0.3f);
        }

        initialized = true;

        yield return null;
    }

    public Queue<IAPPurchase> GetUnprovisionedPurchases()
    {
        Queue<IAPPurchase> purchases = new Queue<IAPPurchase>();
        
        // With no query yet, or after an earlier call, the list is null and an empty queue is
        // returned.
        if(m_androidPurchasedItems != null)
        {
            foreach (GooglePurchase googlePurchase in m_androidPurchasedItems)
            {
                IAPPurchase purchase = new IAPPurchase();
                purchase.productId = googlePurchase.productId;
                purchase.context = string.Empty;
                // The purchase signature serves as the validation code and the raw JSON as the
                // purchase data; context is always empty.
                purchase.validationCode = googlePurchase.signature;
                purchase.purchaseData = googlePurchase.originalJson;
                _debug("pending android purchase:" + Newtonsoft.Json.JsonConvert.SerializeObject(purchase));
                purchases.Enqueue(purchase);
            }    
        }
        
        // A second call gives an empty queue until the next inventory query refills the list.
        m_androidPurchasedItems = null;
        return purchases;
    }

    public void RequestProductData(string[] productIds, Action<List<IAPProduct>> successCallback, Action<string> failureCallback)
    {
        // A request counts as pending while its success callback is stored; the new caller is told
        // through its own failure callback.
        if (m_productListRequestSuccessCallback != null) {
            string message = "Another product data request is pending.";
            Debug.LogWarning(message);

            if (failureCallback != null) {
                failureCallback(message);
            }

            return;
        }

        m_productListRequestSuccessCallback = successCallback;
        m_productListRequestFailureCallback = failureCallback;

        // Until a billing event arrives this is still false, so the query is sent anyway.
        if(m_billingNotSupported) {
            if (m_productListRequestFailureCallback != null) {
                m_productListRequestFailureCallback("Billing not supported");
            }

            ResetProductListRequestCallbacks();
        }
        else {
            GoogleIAB.queryInventory(productIds);
        }
    }

    public void PurchaseProduct(IAPBundleConfig bundleConfig, Action<string, string> successCallback, Action<string> failureCallback)
    {
        if (m_purchaseSuccessCallback != null)
        {
            string message = "Another purchase is pending.";
            Debug.LogWarning(message);

            if (failureCallback != null)
            {
                failureCallback(message);
            }

            return;
        }

        // Only consumable bundles proceed; UnSpecified and NonConsumable fail at once, and the
        // stored callbacks are not touched.
        if (bundleConfig.type == IAPType.UnSpecified || bundleConfig.type == IAPType.NonConsumable)
        {
            string message = "Unsupported type, purchase aborted: " + bundleConfig.type;
            Debug.LogWarning(message);

            if (failureCallback != null)
            {
                failureCallback(message);
            }

            return;
        }

        m_purchaseSuccessCallback = successCallback;
        m_purchaseFailureCallback = failureCallback;

        GoogleIAB.purchaseProduct(bundleConfig.productId, CONSUMABLE_PAYLOAD);
    }

    public void ProvisionRewards(IAPBundleConfig bundleConfig, IAPPurchase pendingPurchase, UnityAction<bool, IDictionary<string, object>> callback)
    {
        // The bundle id, product id, signature and purchase JSON go to PlayFabManager under the
        // keys it reads.
        var args = new Dictionary<string, object>
        {
            {"bundleId", SystemInfoHelper.bundleIdentifier},
            {"productId", pendingPurchase.productId},
            {"vc",pendingPurchase.validationCode},
            {"pd",pendingPurchase.purchaseData},
        };
		
		args.Add("rm", bundleConfig.realMoneyValue);


        // The callback gets true on validation success and false on failure, with null data in
        // both cases.
        MonoBehaviourSingleton<PlayFabManager>.instance.ValidateGooglePlayPurchase(args, ()=>
        {
            if (callback != null)
            {
                callback(true, null);
            }
        }, ()=>
        {
            if (callback != null)
            {
                callback(false, null);
            }
        });
    }
    
    public void ConsumeProduct(string productId, string transactionId, Action successCallback, Action<string> failureCallback)
    {
        // Same single-pending rule as purchases: a second consume is refused until the plugin
        // reports on the first.
        if (m_consumeSuccessCallback != null)
        {
            string message = "Another consumption is pending.";
            Debug.LogWarning(message);
            
            if (failureCallback != null)
            {
                failureCallback(message);
            }
            
            return;
        }
        
        m_consumeSuccessCallback = successCallback;
        m_consumeFailureCallback = failureCallback;
        
        GoogleIAB.consumeProduct(productId);
    }

    private void ResetProductListRequestCallbacks()
    {
        m_productListRequestSuccessCallback = null;
        m_productListRequestFailureCallback = null;
    }

    private void ResetPurchaseCallbacks()
    {
        m_purchaseSuccessCallback = null;
        m_purchaseFailureCallback = null;
    }

    private void ResetConsumeCallbacks()
    {
        m_consumeSuccessCallback = null;
        m_consumeFailureCallback = null;
    }
	
    /// <summary>
    /// Splits the string on commas, parses each part as a 16-bit integer, XORs it with 6 and
    /// appends that character; for example "71" becomes 71 XOR 6 = 65, the character 'A'. Null or
    /// empty input gives an empty string, and a part that is not a number makes Convert.ToInt16
    /// throw.
    /// </summary>
    private string UnobfuscatePublicKey(string key)
    {
        string result = string.Empty;

        if (!string.IsNullOrEmpty(key))
        {
            string[] parts = key.Split(',');

            foreach (string part in parts)
            {
                int num = Convert.ToInt16(part) ^ 6;
                result += Convert.ToChar(num);
            }
        }

        return result;
    }

    private void _debug(string message)
    {
    }
}

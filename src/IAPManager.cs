/*
 * Runs the in-app purchase flow: it loads purchase config, asks the platform layer for product
 * data, and carries one purchase at a time through buy, reward provisioning, consumption and
 * completion. Initialize waits until product data has either arrived or failed three times. A
 * single pending-purchase slot acts as the lock for both new purchases and queued unprovisioned
 * purchases. OnPurchaseComplete frees that slot, then calls ProcessPendingProvisions, so the queue
 * drains one purchase per completion. Platform calls are asynchronous and report back through the
 * On* callbacks, which all end in OnPurchaseComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Alvedex;

public class IAPManager : MonoBehaviourSingleton<IAPManager> {

    /// <summary>
    /// Total number of product-data requests, counting the first one; with 3, the third failure
    /// gives up and marks the manager initialized without products.
    /// </summary>
    private const int MAX_REQUEST_ATTEMPTS = 3;
    
    public bool initialized { get; private set; }
    public IAPConfig config { get; private set; }
    /// <summary>
    /// Counts failed product-data requests, not successful ones; it stays 0 after a first-try
    /// success.
    /// </summary>
    public int requestAttempts { get; private set; }

    /// <summary>
    /// Products returned by the platform; null until a product-data request succeeds, so GetProduct
    /// returns null before then.
    /// </summary>
    private List<IAPProduct> m_products;
    /// <summary>
    /// The one purchase in flight, whether it came from Purchase or from the provisioning queue;
    /// while it is non-null, new purchases and queue processing are refused.
    /// </summary>
    private IAPPurchase m_pendingPurchase;
    /// <summary>
    /// Purchases the platform reported as paid but not yet provisioned, filled on product-data
    /// success or replaced through ProcessPendingProvisions.
    /// </summary>
    private Queue<IAPPurchase> m_pendingProvisionQueue;
    /// <summary>
    /// Progress dialog that stays open while the provisioning queue drains; non-null means it is
    /// currently shown.
    /// </summary>
    private AlertDialog m_pendingProvisionAlert;
    /// <summary>
    /// Receives the finished purchase on success and on failure alike; on failure, validationCode
    /// and purchaseData may be unset.
    /// </summary>
    public delegate void IAPPurchaseDelegate(IAPPurchase purchase);
    
    /**
     * Unity Lifecycle
     */

    private void Awake() {

        // Keeps this manager across scene loads so that platform callbacks arriving later still
        // find it.
        DontDestroyOnLoad(gameObject);


    }

    /**
     * Lifecycle
     */

    public IEnumerator PreInitialize() {

        // fetch IAP config from config manager
        config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<IAPConfig>("config", "iap");
        // Without config, every coroutine running on this component is stopped before yielding.
        if (config == null) {

            StopAllCoroutines();
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Blocks its caller until the initialized flag is set, which happens on product success or
    /// after the last retry fails; when IAP is disabled, it is set at once.
    /// </summary>
    public IEnumerator Initialize() {

        if (!config.disabled) {

            // initialize platform manager
            yield return MonoBehaviourSingleton<IAPPlatformManager>.instance.StartCoroutine(MonoBehaviourSingleton<IAPPlatformManager>.instance.Initialize());

            // request product data. this also starts the active bundle check.
            RequestProductData();

            while (!initialized) yield return new WaitForSeconds(0.2f);
        }
        else initialized = true;

        yield return null;
    }

    /**
     * Requests
     */
    
    private void RequestProductData() {

        // Runs for the first attempt and for each retry scheduled by Invoke below; the Invoke uses
        // this method's name as a string, so renaming it breaks the retries.
        if (!PlatformUtil.isEditor) Debug.Log("requesting product data attempt " + requestAttempts + "...");

        List<IAPBundleConfig> bundleConfigs = GetBundleConfigs();
        if (bundleConfigs != null) {

            // setup args
            var productIdsToRequest = new List<string>();
            // Every configured bundle's product id is requested in one call, in config order.
            foreach (IAPBundleConfig bundleConfig in bundleConfigs) productIdsToRequest.Add(bundleConfig.productId);

            // invoke request product data
            MonoBehaviourSingleton<IAPPlatformManager>.instance.RequestProductData(productIdsToRequest.ToArray(), OnRequestProductDataSuccess, OnRequestProductDataFailure);

            // activate bundles once the install data is available
            StartCoroutine(WaitForApplicationInstallData());
        }
    }
    
    /// <summary>
    /// Marks the manager initialized only after storing products and the unprovisioned queue, so
    /// code that waits on initialized sees both.
    /// </summary>
    void OnRequestProductDataSuccess(List<IAPProduct> products) {

        if (!PlatformUtil.isEditor) Debug.Log("product data request success: " + JsonConvert.SerializeObject(products));

        // store products
        m_products = products;

        // request pending purchase data, since some purchases cannot be provisioned instantly. These require server validation before completion
        m_pendingProvisionQueue = MonoBehaviourSingleton<IAPPlatformManager>.instance.GetUnprovisionedPurchases();

        // set initialized
        initialized = true;

        if (!PlatformUtil.isEditor) Debug.Log("IAPManager initialized.");
    }

    /// <summary>
    /// Retry trace: a failure takes attempts from 0 to 1 and retries after 1 s, then from 1 to 2
    /// and retries again; at 3 it stops retrying and only sets initialized.
    /// </summary>
    void OnRequestProductDataFailure(string error) {

        Debug.LogWarning("RequestProductDataFailure - product data request failed: " + error);

        requestAttempts++;
        if (requestAttempts < MAX_REQUEST_ATTEMPTS) Invoke("RequestProductData", 1);
        else {
            // set initialized
            initialized = true;
        }
    }

    /**
     * Active Bundles
     */
     
    IEnumerator WaitForApplicationInstallData() {

        // wait for kongregate balance to load
        if (PlatformUtil.isWeb) while (!MonoBehaviourSingleton<KongregateKredsManager>.instance.initialized) yield return new WaitForSeconds(0.2f); // wait for kongregate user balance

        // activate bundles
        ActivateBundles(true);
    }
    
    /**
     * Purchases
     */
     
    public bool HasPendingPurchase() {
        // True from Purchase or queue dequeue until OnPurchaseComplete clears it, including while
        // the purchase callback itself runs.
        return m_pendingPurchase != null;
    }
    
    /// <summary>
    /// Refuses with only a warning when another purchase is in flight or the bundle name is
    /// unknown; in those cases the callback is never invoked.
    /// </summary>
    public void Purchase(string bundleName, string context, IAPPurchaseDelegate callback) {

        if (m_pendingPurchase == null) {

            IAPBundleConfig bundleConfig = GetBundleConfig(bundleName);

            if (bundleConfig != null) {

                // store pending purchase
                m_pendingPurchase = new IAPPurchase {
                    productId = bundleConfig.productId,
                    context = context,
                    purchaseCallback = callback
                };

                // track purchase event
                Alvedex.AnalyticsHelper.TrackStartPurchase(bundleConfig, context);

                // purchase via platform manager
                MonoBehaviourSingleton<IAPPlatformManager>.instance.PurchaseProduct(bundleConfig, OnPurchaseSuccess, OnPurchaseFailure);

            } else Debug.LogWarning("Bundle config not found");
        } else Debug.LogWarning("Pending purchase in progress");
    }
    
    /// <summary>
    /// Stores the platform's receipt on the pending purchase so that ProvisionRewards and
    /// consumption can hand it back to the platform.
    /// </summary>
    void OnPurchaseSuccess(string validationCode, string purchaseData) {

        if (!PlatformUtil.isEditor) Debug.Log("OnPurchaseSuccess");

        if (m_pendingPurchase != null) {

            // store purchase data
            m_pendingPurchase.validationCode = validationCode;
            m_pendingPurchase.purchaseData = purchaseData;

            // provision rewards (some platforms require server-side validation, which can take a while)
            ProvisionRewards();

        } else Debug.LogWarning("Pending purchase was null");
    }

    /// <summary>
    /// A failed purchase skips provisioning and consumption and goes straight to completion, which
    /// still invokes the caller's callback.
    /// </summary>
    void OnPurchaseFailure(string error) {

        if (!PlatformUtil.isEditor) Debug.Log("OnPurchaseFailure " + error);

        // track failure
        Alvedex.AnalyticsHelper.TrackFailedPurchase(error);

        // purchase complete
        OnPurchaseComplete();
    }

    /// <summary>
    /// Handles one queued purchase per call; the chain continues because each purchase's completion
    /// calls this method again, until the queue is empty and the progress alert is swapped for a
    /// done alert.
    /// </summary>
    public void ProcessPendingProvisions(Queue<IAPPurchase> queueOverride=null) {


        if (queueOverride != null) {
            // A supplied queue replaces the stored one entirely instead of being merged into it.
            m_pendingProvisionQueue = queueOverride;
        }


        // if nothing is left to process, close alert
        if ((m_pendingProvisionQueue == null || m_pendingProvisionQueue.Count == 0)) {

            // The "processed" alert appears only if a progress alert was open, so an empty queue
            // on a plain purchase completion shows nothing.
            if (m_pendingProvisionAlert != null) {

                // close window
                m_pendingProvisionAlert.Close();
                m_pendingProvisionAlert = null;

                // show alert
                var title = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchasesProcessed", "AlertTitle_");
                var message = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchasesProcessed", "AlertMessage_");
                DialogHelper.DisplayAlert(title, message);
            }
            return;
        }

        // make sure there's nothing in progress
        if (m_pendingPurchase != null) {
            // The queue resumes when the in-flight purchase completes, since OnPurchaseComplete
            // calls this method.
            Debug.LogWarning("ProcessPendingProvisions - another iap transaction is pending.");
            return;
        }

        // show processing alert
        if (m_pendingProvisionAlert == null) {    
            var title = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("ProcessingPurchases", "AlertTitle_");
            var message = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("ProcessingPurchases", "AlertMessage_");
            // Opened once for the whole drain and reused across dequeues; it is closed only when
            // the queue runs empty.
            m_pendingProvisionAlert = DialogHelper.DisplayAlert(title, message);

            // disable enter/exit/close
            m_pendingProvisionAlert.DisableAllSelectableComponents();
        }

        // dequeue next purchase
        m_pendingPurchase = m_pendingProvisionQueue.Dequeue();

        // process pending purchase
        if (m_pendingPurchase != null) {
            // A null entry in the queue leaves the slot empty and stops the chain until the next
            // call.
            ProvisionRewards();
        }
    }
    
    /// <summary>
    /// In the editor, platform validation is skipped and rewards are granted at once.
    /// </summary>
    void ProvisionRewards() {

        if (!PlatformUtil.isEditor) Debug.Log("ProvisionRewards " + m_pendingPurchase.productId);

        if (PlatformUtil.isEditor) OnProvisionSuccess();
        else {

            // get bundle config
            IAPBundleConfig bundleConfig = GetBundleConfigByProductId(m_pendingPurchase.productId);

            // give platform manager the purchase data to validate (may require network callback)
            MonoBehaviourSingleton<IAPPlatformManager>.instance.ProvisionRewards(bundleConfig, m_pendingPurchase, OnProvisionRewardsResult);
        }
    }

    /// <summary>
    /// When the result has no ErrorMessage, the reason passed on is an empty string.
    /// </summary>
    void OnProvisionRewardsResult(bool success, IDictionary<string, object> results) {
        if (success) OnProvisionSuccess();
        else {
            string reason = "";
            if (results != null && results.ContainsKey("ErrorMessage")) reason = results["ErrorMessage"].ToString();
            OnProvisionFailure(reason);
        }
    }

    void OnProvisionSuccess() {

        // provision rewards
        IAPBundleConfig bundleConfig = GetBundleConfigByProductId(m_pendingPurchase.productId);
        // An unknown product id grants no rewards, but the purchase is still tracked and consumed.
        if (bundleConfig != null) {
            
            // give rewards
            Alvedex.RewardHelper.ApplyRewards(bundleConfig.rewards);

            // track purchase count
            IncrementBundlePurchasedCounter(bundleConfig);

            // set payer user flag
            SetIsPayer();

            // set most recent purchase time
            SetMostRecentPurchaseTime();

            // save user
            MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
        }

        // track success
        Alvedex.AnalyticsHelper.TrackSuccessfulPurchase(bundleConfig, m_pendingPurchase);

        // consume purchase
        MonoBehaviourSingleton<IAPPlatformManager>.instance.ConsumeProduct(m_pendingPurchase.productId, m_pendingPurchase.purchaseData, OnConsumeSuccess, OnConsumeFailure);
    }

    /// <summary>
    /// The purchase is not consumed on this path; the dialog's accept button restarts the game.
    /// </summary>
    void OnProvisionFailure(string reason) {
        // tracking
        Alvedex.AnalyticsHelper.TrackReceiptFailedPurchase(m_pendingPurchase, reason);
        // alert
        DialogHelper.DisplayConfirm(new ConfirmDialog.Options {
            titleText = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseProvisioningFailed", "AlertTitle_"),
            messageText = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseProvisioningFailed", "AlertMessage_", new Dictionary<string, string> {
                { "error", reason }
            }),
            acceptButtonCallback = () => {
                // HardRestart runs on GameManager's coroutine host, not on this component.
                MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.HardRestart(false));
            }
        });
        // logging
        if (!string.IsNullOrEmpty(reason)) Debug.LogError("ProvisionFailure: " + reason);
        
        // purchase complete
        OnPurchaseComplete();
    }

    void OnConsumeSuccess() {

        OnPurchaseComplete();
    }

    /// <summary>
    /// Rewards were already applied and saved before consumption, so this path only alerts, logs
    /// and completes.
    /// </summary>
    void OnConsumeFailure(string reason) {

        // show alert
        var title = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseConsumptionFailed", "AlertTitle_");
        var message = MonoBehaviourSingleton<LocalizationManager>.instance.GetPrefixedText("PurchaseConsumptionFailed", "AlertMessage_", new Dictionary<string, string> {
            { "error", reason }
        });
        DialogHelper.DisplayAlert(title, message);

        Debug.LogError("ConsumeFailure: " + reason);

        // purchase complete
        OnPurchaseComplete();
    }

    /// <summary>
    /// The order matters: the callback runs while the slot is still set, so a Purchase call from
    /// inside the callback is refused; the slot is then cleared so the queue can proceed.
    /// </summary>
    void OnPurchaseComplete() {

        // invoke callback
        if (m_pendingPurchase != null && m_pendingPurchase.purchaseCallback != null) m_pendingPurchase.purchaseCallback(m_pendingPurchase);

        // clear pending
        m_pendingPurchase = null;

        // give update attempt to pending purchases
        ProcessPendingProvisions();

        // check active bundles (again, for a new unlocks), except on web before user balance is known
        if (!PlatformUtil.isWeb || MonoBehaviourSingleton<KongregateKredsManager>.instance.initialized) {
            // Re-evaluated after every completion, because new counters and flags can satisfy
            // bundle prerequisites.
            ActivateBundles();
        }
    }

    /**
     * Config Utils
     */

    public List<IAPBundleConfig> GetBundleConfigs() {
        // Returns null when config failed to load, and every lookup below treats that as "no
        // bundles".
        List<IAPBundleConfig> bundleConfigs = null;
        if (config != null) bundleConfigs = config.bundles;
        return bundleConfigs;
    }
    
    // NOTE: this is O(n) function. Do not call often!
    public IAPBundleConfig GetBundleConfig(string name) {
        // Linear scan that returns the first bundle whose name matches, or null.
        IAPBundleConfig bundleConfig = null;
        List<IAPBundleConfig> bundleConfigs = GetBundleConfigs();
        if (bundleConfigs != null) {
            foreach (IAPBundleConfig config in bundleConfigs) {
                if (config.name == name) {
                    bundleConfig = config;
                    break;
                }
            }
        }
        return bundleConfig;
    }

    public IAPBundleConfig GetBundleConfigByProductId(string productId) {
        // First bundle with a matching product id, or null; used to map a purchase back to its
        // rewards.
        IAPBundleConfig bundleConfig = null;
        List<IAPBundleConfig> bundleConfigs = GetBundleConfigs();
        if (bundleConfigs != null) {
            foreach (IAPBundleConfig config in bundleConfigs) {
                if (config.productId == productId) {
                    bundleConfig = config;
                    break;
                }
            }
        }
        return bundleConfig;
    }
    
    public IAPProduct GetProduct(string productId) {
        // Searches only products returned by the platform, so it returns null before data arrives
        // or after all retries fail.
        IAPProduct product = null;
        if (m_products != null) {
            foreach (IAPProduct p in m_products) {
                if (p.productId == productId) {
                    product = p;
                    break;
                }
            }
        }
        return product;
    }

    /**
     * Bundle Utils
     */

    public bool IsBundleActive(IAPBundleConfig bundleConfig) {

        // check for valid product
        bool isActive = PlatformUtil.isEditor || GetProduct(bundleConfig.productId) != null;

        // check prerequisites
        if (isActive) isActive = Alvedex.PrerequisiteHelper.CheckPrerequisites(bundleConfig.prereqs);

        return isActive;
    }

    /// <summary>
    /// Because IsBundleActive already checks the same prerequisites, this is true only when
    /// prerequisites pass but the product is missing (never in the editor).
    /// </summary>
    public bool IsBundleEligibleForActivation(IAPBundleConfig bundleConfig) {

        bool canActivate = false;

        if (!IsBundleActive(bundleConfig)) {

            // check prerequisites
            bool meetsPrereqs = Alvedex.PrerequisiteHelper.CheckPrerequisites(bundleConfig.prereqs);
            if (meetsPrereqs) { 
                
                canActivate = meetsPrereqs;
            }
        }
        return canActivate;
    }

    public void ActivateBundles(bool canShowInterstitial=false) {

        List<IAPBundleConfig> newlyUnlockedBundleConfigs = new List<IAPBundleConfig>();

        List<IAPBundleConfig> bundleConfigs = GetBundleConfigs();
        if (bundleConfigs != null) {
            foreach (IAPBundleConfig bundleConfig in bundleConfigs) {

                // A bundle is collected when it is inactive and eligible, which reduces to
                // "prerequisites met but no product".
                if (!IsBundleActive(bundleConfig) && IsBundleEligibleForActivation(bundleConfig)) {

                    newlyUnlockedBundleConfigs.Add(bundleConfig);
                }
            }
        }
    }

    /**
     * Counters
     */
    
    void IncrementBundlePurchasedCounter(IAPBundleConfig bundleConfig) {
        // For example, a bundle named "starter" uses counter "IAPPurchase_starter", which goes
        // from 0 to 1 on its first provisioned purchase.
        string counterName = "IAPPurchase_" + bundleConfig.name;
        int counter = MonoBehaviourSingleton<UserManager>.instance.GetCounter(counterName);
        MonoBehaviourSingleton<UserManager>.instance.SetCounter(counterName, counter + 1);
    }

    /**
     * User flags & timers
     */

    void SetIsPayer() {
        MonoBehaviourSingleton<UserManager>.instance.SetFlag("isPayer", true);
    }

    void SetMostRecentPurchaseTime() {
        // Uses server time rather than device time, so the stored value does not depend on the
        // device clock.
        MonoBehaviourSingleton<UserManager>.instance.SetTimer("MostRecentPurchaseTime", MonoBehaviourSingleton<TimeManager>.instance.serverTime);
    }
}

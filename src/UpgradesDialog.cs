/*
 * Drives the upgrades page: a header with available endorsement points and a sorted grid of
 * purchasable upgrades. Populate waits for the upgrade and endorsement managers, fills
 * endorsements and then upgrades, sets populated and asks FTUEManager to try the upgrades
 * tutorial. From then on Update refreshes the headers and the grid order about once a second.
 * Callbacks registered in Awake and removed in OnDestroy refresh them on purchases, skill changes,
 * reclaimed points and alignment updates.
 */
using Alvedex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UpgradesDialog : BaseDialog, IEnumeratorPopulate {
    private const float UPDATE_INTERVAL = 1f;

    [SerializeField]
    private GameObject endorsementsContainer;

    [SerializeField]
    private Text endorsementsHeader;

    [SerializeField]
    private Text upgradesHeader;

    [SerializeField]
    private GameObject buyAllUpgradesContainer;

    [SerializeField]
    private GridLayoutGroup upgradesGridLayout;

    [SerializeField]
    private UpgradeGridItem upgradeGridItem;

    public static UpgradesDialog instance {
        get;
        private set;
    }

    public bool populated {
        get;
        private set;
    }

    private float m_lastUpdateTime;

    /// <summary>
    /// Set once the endorsements header has been filled. Until then the skill and points callbacks
    /// do nothing, and the alignment and prestige callbacks retry population.
    /// </summary>
    private bool m_endorsementsPopulated;

    protected override void Awake() {
        base.Awake();

        // These subscriptions happen before the singleton check, so a duplicate dialog also
        // receives the callbacks until it is destroyed.
        MonoBehaviourSingleton<UpgradeManager>.instance.upgradePurchasedCallbacks += OnPurchaseUpgradeSuccess;
        MonoBehaviourSingleton<CandidateManager>.instance.onAlignmentUpdatedCallbacks += OnAlignmentUpdated;
        MonoBehaviourSingleton<EndorsementManager>.instance.skillUpdatedCallbacks += OnSkillUpdated;
        MonoBehaviourSingleton<EndorsementManager>.instance.pointsReclaimedCallbacks += OnPointsReclaimed;

        if(instance == null) {
            instance = this;
        }
        else {
            Debug.LogWarning("Multiple UpgradesDialog detected.");
        }
    }

    void Update() {
        // Nothing is refreshed before Populate has finished, even when the game is ready.
        if(populated && GameManager.IsReady()) {
            float time = Time.realtimeSinceStartup;
            if(time > m_lastUpdateTime + UPDATE_INTERVAL) {
                RefreshEndorsements();
                RefreshUpgrades();
                m_lastUpdateTime = time;
            }
        }
    }

    void OnDestroy() {
        // A destroyed duplicate leaves the first dialog as the instance.
        if(instance == this) {
            instance = null;
        }
        MonoBehaviourSingleton<UpgradeManager>.instance.upgradePurchasedCallbacks -= OnPurchaseUpgradeSuccess;
        MonoBehaviourSingleton<CandidateManager>.instance.onAlignmentUpdatedCallbacks -= OnAlignmentUpdated;
        MonoBehaviourSingleton<EndorsementManager>.instance.skillUpdatedCallbacks -= OnSkillUpdated;
        MonoBehaviourSingleton<EndorsementManager>.instance.pointsReclaimedCallbacks -= OnPointsReclaimed;
    }

    public override void OnUnstack(bool refreshDialog = false) {
        RefreshUpgrades();
    }

    public IEnumerator Populate() {
        // The wait ends only when both managers are initialized.
        while(!MonoBehaviourSingleton<UpgradeManager>.instance.initialized ||
              !MonoBehaviourSingleton<EndorsementManager>.instance.initialized) {
            yield return null;
        }
        // Yielding the started coroutine waits for it to finish, so upgrades are built after
        // endorsements and populated is set only after both.
        yield return StartCoroutine(PopulateEndorsements());
        yield return StartCoroutine(PopulateUpgrades());
        populated = true;
        MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerUpgradesFTUE();
    }

    #region Endorsements

    private IEnumerator PopulateEndorsements() {
        bool isReady = MonoBehaviourSingleton<EndorsementManager>.instance.IsReady();
        if(endorsementsContainer != null) {
            // The container mirrors readiness. When the manager is not ready, the header stays
            // unfilled and m_endorsementsPopulated stays false.
            endorsementsContainer.SetActive(isReady);
        }

        if(isReady && m_endorsementsPopulated == false) {
            RefreshEndorsements();
            m_endorsementsPopulated = true;
        }
        yield return null;
    }

    private void RefreshEndorsements() {
        Dictionary<string, string> textVars = new Dictionary<string, string>();

        if(endorsementsHeader != null) {
            textVars.Clear();
            // The format groups thousands and always prints at least one digit: 1234567 becomes
            // "1,234,567" and 0 becomes "0", with the current culture's separator.
            textVars.Add("points", MonoBehaviourSingleton<EndorsementManager>.instance.GetAvailablePoints().ToString("#,###,##0"));
            endorsementsHeader.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("endorsements_available", textVars).ToUpper();
        }
    }

    public void OnSkillUpdated(EndorsementSkillConfig skillConfig) {
        if(m_endorsementsPopulated) {
            RefreshEndorsements();
        }
    }

    public void OnPointsReclaimed() {
        if(m_endorsementsPopulated) {
            RefreshEndorsements();
        }
    }

    public void OnPrestigeCurrencyChanged() {
        // Population starts only while nothing is populated yet and the endorsement manager is
        // ready; later calls have no effect.
        if(m_endorsementsPopulated == false && MonoBehaviourSingleton<EndorsementManager>.instance.IsReady()) {
            StartCoroutine(PopulateEndorsements());
        }
    }

    private void OnAlignmentUpdated() {
        if(m_endorsementsPopulated == false && MonoBehaviourSingleton<EndorsementManager>.instance.IsReady()) {
            StartCoroutine(PopulateEndorsements());
        }
    }

    #endregion

    #region Upgrades

    private IEnumerator PopulateUpgrades() {
        if(buyAllUpgradesContainer != null) {
            buyAllUpgradesContainer.SetActive(MonoBehaviourSingleton<UpgradeManager>.instance.AllowBuyAllUpgrades());
        }
        if(upgradesGridLayout != null) {
            GameObjectUtil.DestroyChildren(upgradesGridLayout.gameObject);

            List<UpgradeItemConfig> purchasableConfigs = MonoBehaviourSingleton<UpgradeManager>.instance.GetPurchasableUpgradeItemConfigs();
            if(purchasableConfigs != null) {
                foreach(UpgradeItemConfig upgradeConfig in purchasableConfigs) {
                    AddUpgradeGridItem(upgradeConfig);
                }
            }
        }
        // RefreshUpgrades sorts the new items one frame after they were added.
        yield return null;

        RefreshUpgrades();
        yield return null;
    }

    private void RefreshUpgrades() {
        Dictionary<string, string> textVars;

        if(upgradesHeader != null) {
            textVars = new Dictionary<string, string>();
            textVars.Add("amount", MonoBehaviourSingleton<UpgradeManager>.instance.GetCurrentUpgradesCount().ToString());
            upgradesHeader.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("upgrades_header", textVars);
        }

        if(upgradesGridLayout != null) {
            List<PurchasableGridItem> gridItems = new List<PurchasableGridItem>();
            // Enumerating the transform visits direct children only, and children without a
            // PurchasableGridItem are skipped.
            foreach(Transform itemTransform in upgradesGridLayout.transform) {
                PurchasableGridItem upgradeItem = itemTransform.GetComponent<PurchasableGridItem>();
                if(upgradeItem != null) {
                    gridItems.Add(upgradeItem);
                }
            }
            gridItems.Sort(UpgradeGridSort);
            
            int i = 0;
            foreach(PurchasableGridItem upgradeItem in gridItems) {
                // Sibling order decides the order in the grid layout, and children without the
                // component end up after the sorted ones. For example, children [A without the
                // component, B, C] sorted to [C, B] become C, B, A.
                upgradeItem.transform.SetSiblingIndex(i);
                i++;
            }
        }
    }

    public void OnEndorsementsClick() {
        MonoBehaviourSingleton<DialogManager>.instance.StackDialog<EndorsementDialog>( true );
        MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerEndorsementsFTUE();
    }

    public void OnEndorsementsInfo() {
        GameHelpDialog dialogScript = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<GameHelpDialog>(true);
        dialogScript.Populate("endorsements", false);
    }

    public void OnPurchaseAllAvailableUpgradesClick() {
        PurchaseAllAvailableUpgrades();
    }

    public void OnUpgradesInfo() {
        GameHelpDialog dialogScript = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<GameHelpDialog>(true);
        dialogScript.Populate("upgrades", false);
    }

    public void PushNewUpgrade(UpgradeItemConfig upgradeConfig) {
        // Don't resend
        UpgradeGridItem[] upgradeItems = upgradesGridLayout.GetComponentsInChildren<UpgradeGridItem>();
        foreach(UpgradeGridItem upgradeItem in upgradeItems) {
            if(upgradeItem.upgradeConfig.name == upgradeConfig.name) {
                return;
            }
        }

        AddUpgradeGridItem(upgradeConfig);
        RefreshUpgrades();
    }

    private void AddUpgradeGridItem(UpgradeItemConfig upgradeConfig) {
        if(upgradeConfig != null && upgradesGridLayout != null && upgradeGridItem != null) {
            GameObject itemGO = UIUtil.AddChild(upgradesGridLayout.gameObject, upgradeGridItem.gameObject);
            UpgradeGridItem upgradeItem = itemGO.GetComponent<UpgradeGridItem>();
            upgradeItem.Populate(upgradeConfig);
        }
    }

    private void PurchaseAllAvailableUpgrades() {
        if(upgradesGridLayout != null) {
            List<string> purchasedItems = new List<string>();
            BigInteger purchaseCost = new BigInteger(0);
            UpgradeGridItem[] upgradeItems = upgradesGridLayout.GetComponentsInChildren<UpgradeGridItem>();
            // Items are walked in sibling order, which RefreshUpgrades keeps purchasable first and
            // cheapest first. Items without a Points cost are skipped, and the walk stops at the
            // first item whose running total HasResourceAmount rejects. For example, with costs
            // 30, 50 and 40 and a balance that covers 80 but not 120, the first two are bought.
            foreach(UpgradeGridItem upgradeItem in upgradeItems) {
                if(upgradeItem.upgradeConfig.cost.ContainsKey("Points") == false) {
                    continue;
                }
                purchaseCost += upgradeItem.upgradeConfig.cost["Points"];
                if(!MonoBehaviourSingleton<ResourceManager>.instance.HasResourceAmount("Points", purchaseCost)) {
                    break;
                }
                purchasedItems.Add(upgradeItem.upgradeConfig.name);
            }

            // All purchases happen after the scan, so each running total is checked against the
            // balance before any Points are spent.
            foreach(string itemName in purchasedItems) {
                MonoBehaviourSingleton<UpgradeManager>.instance.PurchaseUpgrade(itemName);
            }
        }
    }

    private void OnPurchaseUpgradeSuccess(UpgradeItemConfig config) {
        m_refreshDialogOnBack = true;
        MonoBehaviourSingleton<AudioManager>.instance.Play("purchase_upgrade");

        // This searches the whole dialog, not just the grid. Items with a completed upgrade, with
        // failing prerequisites or with no config are destroyed, and newly unlocked upgrades are
        // not added here.
        UpgradeGridItem[] upgradeItems = GetComponentsInChildren<UpgradeGridItem>();
        foreach(UpgradeGridItem upgradeItem in upgradeItems) {
            UpgradeItemConfig upgradeConfig = upgradeItem.upgradeConfig;
            if(upgradeConfig != null) {
                if(MonoBehaviourSingleton<UpgradeManager>.instance.HasCompletedUpgrade(upgradeConfig.name) || PrerequisiteHelper.CheckPrerequisites(upgradeConfig.prereqs) == false) {
                    GameObject.Destroy(upgradeItem.gameObject);
                }
            }
            else {
                GameObject.Destroy(upgradeItem.gameObject);
            }
        }

        RefreshUpgrades();
    }

    /// <summary>
    /// Sorts purchasable items first, then by ascending cost, then by case-insensitive unique name.
    /// A purchasable item costing 500 therefore sorts before an unpurchasable one costing 10.
    /// </summary>
    private int UpgradeGridSort(PurchasableGridItem t1, PurchasableGridItem t2) {
        if(t1.CanPurchase() && !t2.CanPurchase()) {
            return -1;
        }

        if(t2.CanPurchase() && !t1.CanPurchase()) {
            return 1;
        }

        if(t1.GetCostAmount() > t2.GetCostAmount()) {
            return 1;
        }
        if(t1.GetCostAmount() < t2.GetCostAmount()) {
            return -1;
        }

        return new CaseInsensitiveComparer().Compare(t1.GetUniqueName(), t2.GetUniqueName());
    }

    #endregion
}

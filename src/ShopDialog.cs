/*
 * Keeps a shop screen in step with ShopManager: a featured item slot plus a grid of the other
 * active shop items. Populate waits for ShopManager to initialize, then PopulateItems rebuilds the
 * grid and ends with RefreshItems. After that, RefreshItems runs about once a second from Update,
 * on unstack, when the dialog grid snaps to this page and after a purchase completes. A refresh
 * only updates or removes existing grid items, so newly active items appear only when
 * PopulateItems runs again.
 */
using Alvedex;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShopDialog : BaseDialog, IEnumeratorPopulate {
    private const float REFRESH_INTERVAL = 1f;

    [SerializeField]
    private ShopGridItem featuredGridItem;

    [SerializeField]
    private GridLayoutGroup itemsGridLayout;

    [SerializeField]
    private ShopGridItem itemGridItem;

    public static ShopDialog instance {
        get;
        private set; 
    }

    /// <summary>
    /// Realtime seconds of the last timed refresh. It starts at 0, so the first timed refresh comes
    /// once the game is ready and more than a second has passed since startup.
    /// </summary>
    public float lastRefreshTime {
        get;
        private set;
    }

    protected override void Awake() {
        base.Awake();
        if(instance == null) {
            instance = this;
        }
        else {
            Debug.LogWarning("Multiple " + this.GetType().Name + " instances detected.");
        }

        if(DialogGrid.instance && DialogGrid.instance.scrollRectSnap) {
            DialogGrid.instance.scrollRectSnap.onIndexChangedCallbacks += OnDialogGridIndexChanged;
        }
    }

    void Update() {
        if(GameManager.IsReady()) {
            float time = Time.realtimeSinceStartup;
            // The comparison is strictly greater: with lastRefreshTime at 10.0, a frame at 10.5
            // does nothing and a frame at 11.2 refreshes and stores 11.2.
            if(time > lastRefreshTime + REFRESH_INTERVAL) {
                RefreshItems();
                lastRefreshTime = time;
            }
        }
    }

    void OnDestroy() {
        if(DialogGrid.instance && DialogGrid.instance.scrollRectSnap) {
            DialogGrid.instance.scrollRectSnap.onIndexChangedCallbacks -= OnDialogGridIndexChanged;
        }
    }

    public override void OnUnstack(bool refreshDialog = false) {
        RefreshItems();
    }

    public IEnumerator Populate() {
        // Checked once per frame, so PopulateItems runs only after ShopManager reports
        // initialized.
        while(MonoBehaviourSingleton<ShopManager>.instance.initialized == false) {
            yield return null;
        }

        PopulateItems();
        yield return null;
    }

    public override void OnImpression() {
        if(featuredGridItem != null) {
            featuredGridItem.OnImpression();
        }
    }

    private void PopulateItems() {
        if(itemsGridLayout != null) {
            // Clearing the grid first keeps a repeated populate from duplicating items.
            GameObjectUtil.DestroyChildren(itemsGridLayout.gameObject);

            ShopItemConfig featuredShopItemConfig = null;
            if(featuredGridItem) {
                featuredShopItemConfig = MonoBehaviourSingleton<ShopManager>.instance.GetFeaturedShopItemConfig();
                if(featuredShopItemConfig != null) {
                    featuredGridItem.Populate(featuredShopItemConfig, false, true);
                    featuredGridItem.gameObject.SetActive(true);
                }
                else {
                    featuredGridItem.gameObject.SetActive(false);
                }
            }

            List<ShopItemConfig> itemConfigs = MonoBehaviourSingleton<ShopManager>.instance.GetActiveShopItemConfigs();
            if(itemConfigs != null) {
                foreach(ShopItemConfig itemConfig in itemConfigs) {
                    // The reference comparison keeps the featured item out of the grid, so it is
                    // shown only in its own slot.
                    if(itemConfig != featuredShopItemConfig) {
                        AddGridItem(itemConfig);
                    }
                }
            }
        }

        RefreshItems();
    }

    private void RefreshItems() {
        // True only when the game is ready and this dialog is the page currently selected in the
        // dialog grid. The flag is passed to every RefreshState and Populate call below.
        bool refreshResetTime = (GameManager.IsReady() && DialogGrid.instance && DialogGrid.instance.scrollRectSnap && DialogGrid.instance.scrollRectSnap.selectedDialog == this);

        ShopItemConfig featuredShopItemConfig = null;
        if(featuredGridItem) {
            featuredShopItemConfig = MonoBehaviourSingleton<ShopManager>.instance.GetFeaturedShopItemConfig();
            if(featuredShopItemConfig != null) {
                // An unchanged featured config is only refreshed, while a different one rebuilds
                // the slot.
                if(featuredGridItem.shopItemConfig == featuredShopItemConfig) {
                    featuredGridItem.RefreshState(refreshResetTime);
                }
                else {
                    featuredGridItem.Populate(featuredShopItemConfig, refreshResetTime);
                }
                featuredGridItem.gameObject.SetActive(true);
            }
            else {
                featuredGridItem.gameObject.SetActive(false);
            }
        }

        if(itemsGridLayout) {
            // Passing true includes inactive items, so hidden ones are also refreshed or removed.
            ShopGridItem[] itemGridItems = itemsGridLayout.gameObject.GetComponentsInChildren<ShopGridItem>(true);
            foreach(ShopGridItem gridItem in itemGridItems) {
                // An item is destroyed when it is no longer active or has since become the
                // featured item, so nothing is shown twice.
                if(MonoBehaviourSingleton<ShopManager>.instance.IsShopItemActive(gridItem.shopItemConfig)) {
                    if(gridItem.shopItemConfig != featuredShopItemConfig) {
                        gridItem.RefreshState(refreshResetTime);
                    }
                    else {
                        GameObject.Destroy(gridItem.gameObject);
                    }
                }
                else {
                    GameObject.Destroy(gridItem.gameObject);
                }
            }
        }
    }

    private void AddGridItem(ShopItemConfig itemConfig) {
        if(itemConfig != null && itemsGridLayout != null && itemGridItem != null) {
            GameObject itemGridItemGO = UIUtil.AddChild(itemsGridLayout.gameObject, itemGridItem.gameObject);
            ShopGridItem shopGridItem = itemGridItemGO.GetComponent<ShopGridItem>();
            shopGridItem.Populate(itemConfig  );
            shopGridItem.purchaseStartCallbacks += OnPurchaseItemStart;
            shopGridItem.purchaseCompleteCallbacks += OnPurchaseItemComplete;
        }
    }

    private void OnDialogGridIndexChanged(int index) {
        if(DialogGrid.instance && DialogGrid.instance.scrollRectSnap && DialogGrid.instance.scrollRectSnap.selectedDialog == this) {
            RefreshItems();
            // Resetting the timer keeps Update from refreshing again within the next second.
            lastRefreshTime = Time.realtimeSinceStartup;
        }
    }

    private void OnPurchaseItemStart(ShopGridItem gridItem) {
    }

    private void OnPurchaseItemComplete(ShopGridItem gridItem) {
        m_refreshDialogOnBack = true;
        MonoBehaviourSingleton<AudioManager>.instance.Play("purchase_upgrade");

        RefreshItems();
    }
}

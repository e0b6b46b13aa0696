/*
 * Shows trophy progress, or event achievement progress outside the default game mode, with a
 * header count, the premium currency balance in default mode, and a grid with one item per trophy
 * entry. Populate sets the title for the current mode and refreshes. TrophyManager's update
 * callback, subscribed in Start and removed in OnDestroy, triggers the same refresh.
 */
using Alvedex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrophiesDialog : BaseDialog {
    public Text                 trophyCount;
    public GameObject           premiumCurrencyContainer;
    public Text                 premiumCurrencyAmount;

    public GameObject           trophiesGridItemPrefab;
    public GridLayoutGroup      trophiesGridItemLayout;

    protected override void Start() {
        base.Start();
        MonoBehaviourSingleton<TrophyManager>.instance.trophiesUpdatedCallbacks += Refresh;
    }
    protected void OnDestroy() {
        MonoBehaviourSingleton<TrophyManager>.instance.trophiesUpdatedCallbacks -= Refresh;
    }

    public void Populate() {
        bool isDefaultGameMode = (MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.Default);

        string titleText = (isDefaultGameMode) ? "DialogTitle_TrophiesDialog" : "DialogTitle_TrophiesDialog_UserEventAchievements";
        SetTitleText(MonoBehaviourSingleton<LocalizationManager>.instance.GetText(titleText));
        
        Refresh();
    }

    private void Refresh() {
        RefreshHeaderPanel();
        RefreshTrophiesPanel();
    }

    private void RefreshHeaderPanel() {
        bool isDefaultGameMode = (MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.Default);

        if(trophyCount != null) {
            string trophyCountLabel = (isDefaultGameMode) ? "TrophyCount" : "UserEventAchievementCount";
            Dictionary<string, string> trophyCountVars = new Dictionary<string, string>();
            trophyCountVars.Add("current", MonoBehaviourSingleton<TrophyManager>.instance.currTrophies.ToString());
            trophyCountVars.Add("max", MonoBehaviourSingleton<TrophyManager>.instance.maxTrophies.ToString());
            trophyCount.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(trophyCountLabel, trophyCountVars);
        }

        if(premiumCurrencyContainer != null) {
            premiumCurrencyContainer.SetActive(isDefaultGameMode);
        }
        // activeInHierarchy also requires every parent to be active, so the balance is looked up
        // only while the label is actually shown. If the label sits under the currency container,
        // that means default mode only.
        if(premiumCurrencyAmount != null && premiumCurrencyAmount.gameObject.activeInHierarchy) {
            BigInteger premiumAmount = MonoBehaviourSingleton<ResourceManager>.instance.GetResource("Premium");
            premiumCurrencyAmount.text = BigIntegerUtil.Abbreviate(premiumAmount, 3);
        }
    }

    private void RefreshTrophiesPanel() {
        // Make sure we have all components
        if(trophiesGridItemPrefab == null || trophiesGridItemLayout == null) {
            return;
        }

        // Make sure grid is populated and fill if it isn't
        if(trophiesGridItemLayout.transform.childCount == 0) {
            Dictionary<string, TrophyEntry> trophyEntriesCache = MonoBehaviourSingleton<TrophyManager>.instance.trophyEntriesByName;
            if(trophyEntriesCache != null) {
                foreach(TrophyEntry trophyEntry in trophyEntriesCache.Values) {
                    // Items are added in the order in which the dictionary's Values enumerate.
                    GameObject itemGO = UIUtil.AddChild(trophiesGridItemLayout.gameObject, trophiesGridItemPrefab);
                    TrophiesGridItem gridItem = itemGO.GetComponent<TrophiesGridItem>();
                    if(gridItem != null) {
                        gridItem.Populate(trophyEntry);
                    }
                }
            }
        }
        else {
            // Without the includeInactive argument, only items on active objects are refreshed.
            TrophiesGridItem[] trophyGridItems = trophiesGridItemLayout.gameObject.GetComponentsInChildren<TrophiesGridItem>();
            if(trophyGridItems != null) {
                foreach(TrophiesGridItem trophyItem in trophyGridItems) {
                    trophyItem.Refresh();
                }
            }
        }
    }
}

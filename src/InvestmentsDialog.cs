/*
 * Builds and manages the grid of investment cards. A coroutine waits for the user, resource and
 * investment managers to finish initializing, then rebuilds the grid from the unlocked investment
 * configs and sets populated. The first dialog to wake stores itself in the static instance and
 * clears it on destroy. The FTUE and per-second toggle methods act on whatever cards sit under the
 * grid object right now, found by searching the hierarchy rather than through childGridItems. The
 * unstack override makes notification dots reprocess when a refresh is requested.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Alvedex;

public class InvestmentsDialog : BaseDialog, IEnumeratorPopulate
{
    public static InvestmentsDialog instance { get; private set; }
    /// <summary>
    /// Holds the cards from the last PopulateInvestments call that had an InvestmentGridItem
    /// component. It is emptied at the start of each rebuild and on destroy.
    /// </summary>
    public List<InvestmentGridItem> childGridItems { get; private set; }
    public bool populated { get; private set; }

    public GridLayoutGroup investmentsGridLayoutGroup = null;
    public InvestmentGridItem investmentGridItemPrefab = null;

    protected override void Awake()
    {
        base.Awake();

        // A second dialog only logs a warning and keeps running, and the static instance keeps
        // pointing at the first one.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Multiple InvestmentsDialog detected.");
        }

        // PopulateInvestments and OnDestroy both call Clear on this list, so it must exist once
        // Awake has run.
        childGridItems = new List<InvestmentGridItem>();
    }

    void OnDestroy()
    {
        // A destroyed duplicate leaves the first instance in the static field.
        if (instance == this)
        {
            instance = null;
        }
        childGridItems.Clear();
    }

    public override void OnUnstack(bool refreshDialog = false)
    {
        base.OnUnstack(refreshDialog);

        if (refreshDialog == true)
        {
            // Runs only when the caller asks for a refresh, and makes every UINotificationDot
            // under this dialog reprocess its state.
            UINotificationDot[] notificationDots = GetComponentsInChildren<UINotificationDot>();
            if (notificationDots != null)
            {
                foreach (UINotificationDot dot in notificationDots)
                {
                    dot.ForceProcess();
                }
            }
        }
    }

    #region IEnumeratorPopulate
    public IEnumerator Populate()
    {
        // Data check.
        while ((UserManager.instance.initialized == false) || (ResourceManager.instance.initialized == false) || (InvestmentManager.instance.initialized == false))
        {
            yield return null;
        }

        // Create investment grid items.
        // Get list of unlocked investments.
        PopulateInvestments();

        populated = true;
    }
    #endregion

    public void PopulateInvestments()
    {
        if (investmentsGridLayoutGroup != null)
        {
            // Clearing both the list and the grid's children first means a repeated call replaces
            // the grid rather than appending to it.
            childGridItems.Clear();
            investmentsGridLayoutGroup.gameObject.DestroyChildren();

            // Get unlocked investments.
            List<InvestmentItemConfig> unlockedInvestmentConfigs = InvestmentManager.instance.GetUnlockedInvestmentConfigs();
            if (unlockedInvestmentConfigs != null)
            {
                foreach (InvestmentItemConfig investmentConfig in unlockedInvestmentConfigs)
                {
                    if (investmentConfig == null)
                    {
                        continue;
                    }

                    GameObject go = investmentsGridLayoutGroup.gameObject.AddChild(investmentGridItemPrefab.gameObject, false);
                    InvestmentGridItem investmentGridItem = go.GetComponent<InvestmentGridItem>();
                    // A spawned object without an InvestmentGridItem stays in the grid but is
                    // neither populated nor tracked.
                    if (investmentGridItem != null)
                    {
                        investmentGridItem.Populate(investmentConfig);
                        childGridItems.Add(investmentGridItem);
                    }
                }
            }
        }
    }

    public void ToggleFTUEInvestmentClick(string investmentName, bool toggle)
    {
        if (investmentsGridLayoutGroup != null)
        {
            // Searches the live hierarchy, which by Unity's default skips inactive objects. Every
            // card whose config name matches gets the flag, not just the first.
            var children = investmentsGridLayoutGroup.gameObject.GetComponentsInChildren<InvestmentGridItem>();
            foreach (InvestmentGridItem child in children)
            {
                if (child.investmentConfig.name == investmentName)
                {
                    child.showFTUEInvestmentClick = toggle;
                }
            }
        }
    }

    public void ToggleFTUEPurchaseLock(string investmentName, bool toggle)
    {
        if (investmentsGridLayoutGroup != null)
        {
            var children = investmentsGridLayoutGroup.gameObject.GetComponentsInChildren<InvestmentGridItem>();
            foreach (InvestmentGridItem child in children)
            {
                if (child.investmentConfig.name == investmentName)
                {
                    child.isFTUEPurchaseLocked = toggle;
                }
            }
        }
    }

    public void ToggleForceShowPerSec()
    {
        if (investmentsGridLayoutGroup != null)
        {
            var children = investmentsGridLayoutGroup.gameObject.GetComponentsInChildren<InvestmentGridItem>();
            foreach (InvestmentGridItem child in children)
            {
                // Each card's flag is flipped on its own, so cards that start in different states
                // stay different.
                child.forceShowPerSec = !child.forceShowPerSec;
            }
        }
    }
}

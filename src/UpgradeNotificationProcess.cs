using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The red dot that tells of upgrades: shown while some purchasable upgrade is affordable. It also
/// pushes upgrades that became purchasable into the upgrades dialog. There is one in the UI;
/// UpgradeManager resets it when the upgrades are reset.
/// </summary>
public class UpgradeNotificationProcess : UINotificationDot
{
    public static UpgradeNotificationProcess instance { get; private set; }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Multiple UpgradeNotificationProcess detected.");
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Hides the dot until the next check, so it does not tell of upgrades that were removed.
    /// </summary>
    public void Reset()
    {
        HideDot();
    }

    protected override bool ShouldShow()
    {
        bool show = false;
        UpgradeManager upgradeManager = MonoBehaviourSingleton<UpgradeManager>.instance;
        if (upgradeManager.initialized)
        {
            List<UpgradeItemConfig> purchasableConfigs = upgradeManager.GetPurchasableUpgradeItemConfigs();
            if (purchasableConfigs != null)
            {
                foreach (UpgradeItemConfig upgradeConfig in purchasableConfigs)
                {
                    // Upgrades whose prereqs were met since the dialog was built join its grid.
                    if (UpgradesDialog.instance != null && UpgradesDialog.instance.populated)
                    {
                        UpgradesDialog.instance.PushNewUpgrade(upgradeConfig);
                    }
                    if (MonoBehaviourSingleton<ResourceManager>.instance.HasResourceAmounts(upgradeConfig.cost))
                    {
                        show = true;
                    }
                }
            }
        }
        return show;
    }
}

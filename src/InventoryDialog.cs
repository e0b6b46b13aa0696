/*
 * Rebuilds the inventory grid from ItemManager's available item configs, adding one grid item per
 * item shown.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

public class InventoryDialog : BaseDialog
{
    public GameObject gridItemPrefab;
    public GridLayoutGroup gridItemLayout;

    public void Populate()
    {
        if (gridItemLayout)
        {
            // The grid is cleared before the prefab check, so a missing prefab leaves an empty
            // grid.
            GameObjectUtil.DestroyChildren(gridItemLayout.gameObject);
            if (gridItemPrefab)
            {
                var itemConfigs = MonoBehaviourSingleton<ItemManager>.instance.GetAvailableItemConfigs();
                if (itemConfigs != null)
                {
                    foreach (var itemConfig in itemConfigs)
                    {
                        int count = MonoBehaviourSingleton<ItemManager>.instance.GetItemCount(itemConfig);
                        // An item with a count of 0 is skipped unless alwaysVisible is true, in
                        // which case it is still added.
                        if (!itemConfig.alwaysVisible && count <= 0)
                        {
                            continue;
                        }

                        GameObject inventoryGridItemObj = UIUtil.AddChild(gridItemLayout.gameObject, gridItemPrefab);
                        InventoryGridItem inventoryGridItem = inventoryGridItemObj.GetComponent<InventoryGridItem>();
                        if (inventoryGridItem != null)
                        {
                            inventoryGridItem.Populate(itemConfig, true);
                        }
                    }
                }
            }
        }
    }
}

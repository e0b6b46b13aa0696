/*
 * Fills an inventory cell from an ItemConfig. Populate looks up the icon, the localized name and
 * description by keys built from the item name, the owned count with its limit, and whether an
 * info entry exists. OnInfoClick later opens an alert from the stored config's name and info
 * texts, so it relies on Populate having run with a non-null config.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class InventoryGridItem : MonoBehaviour
{
	// ----------------------------------------
	// VARIABLES
	// ----------------------------------------
	[SerializeField]
	UnityEngine.UI.Image iconImage;
	[SerializeField]
	UnityEngine.UI.Text nameText;
	[SerializeField]
	UnityEngine.UI.Text descriptionText;
	[SerializeField]
	UnityEngine.UI.Text countText;
	[SerializeField]
	UnityEngine.UI.Button infoButton;

	public ItemConfig itemConfig { get; private set; }

	// ----------------------------------------
	// METHODS
	// ----------------------------------------
	public void Populate(ItemConfig itemConfig, bool allowRedDot = false)
	{
		this.itemConfig = itemConfig;

		// A null config is still stored, but every widget keeps what it showed before.
		if (itemConfig != null)
		{
			if (iconImage)
			{
				iconImage.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetItemIcon(itemConfig.name);
			}

			if (nameText)
			{
				nameText.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ItemName_" + itemConfig.name);
			}

			if (descriptionText)
			{
				descriptionText.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ItemDescription_" + itemConfig.name);
			}

			if (countText)
			{
				int count = MonoBehaviourSingleton<ItemManager>.instance.GetItemCount(itemConfig);
				int limit = MonoBehaviourSingleton<ItemManager>.instance.GetItemLimit(itemConfig);
				// With a limit, 3 owned out of 10 reads "3 / 10"; a limit of 0 or less shows just
				// "3".
				countText.text = (limit > 0) ? count + " / " + limit : count.ToString();
			}

			if (infoButton)
			{
				bool infoExists = MonoBehaviourSingleton<LocalizationManager>.instance.HasText("ItemInfo_" + itemConfig.name);
				infoButton.gameObject.SetActive(infoExists);
			}

			// Only callers passing allowRedDot consume the new flag; other Populate calls leave it
			// set for later.
			if (allowRedDot && MonoBehaviourSingleton<ItemManager>.instance.IsItemMarkedNew(itemConfig))
			{
				UIUtil.SetNotificationDotVisibility(gameObject, true, Color.red);

				// Mark it as seen, so it doesn't show red next time
				MonoBehaviourSingleton<ItemManager>.instance.MarkItemAsOld(itemConfig);
			}
		}
	}

	// ----------------------------------------
	// METHODS
	// ----------------------------------------
	public void OnInfoClick()
	{
		DialogHelper.DisplayAlert(
			MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ItemName_" + itemConfig.name),
			MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ItemInfo_" + itemConfig.name));
	}
}

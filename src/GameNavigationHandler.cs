/*
 * Button handlers that each stack a dialog through DialogManager and usually call its Populate.
 * Trophy and event-achievement clicks open the same TrophiesDialog. Help is populated with null
 * and false, and settings is stacked without Populate. Only the inventory handler checks for a
 * null dialog.
 */
using UnityEngine;

public class GameNavigationHandler : MonoBehaviour {


	public void OnTrophiesClick() {
		TrophiesDialog d = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<TrophiesDialog>();
		d.Populate();
	}

	public void OnEventAchievementsClick() {
		TrophiesDialog d = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<TrophiesDialog>();
		d.Populate();
	}

	public void OnNewsClick() {
		GameNewsDialog d = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<GameNewsDialog>();
		d.Populate();
	}

	public void OnHelpClick() {
		GameHelpDialog d = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<GameHelpDialog>();
		d.Populate(null, false);
	}

	public void OnInventoryClick() {
		InventoryDialog d = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<InventoryDialog>();
		if(d) {
			d.Populate();
		}
	}

	public void OnStatsClick() {
		StatsDialog d = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<StatsDialog>();
		d.Populate();
	}

	public void OnGameSettingsClick() {
		MonoBehaviourSingleton<DialogManager>.instance.StackDialog<GameSettingsDialog>();
	}

}

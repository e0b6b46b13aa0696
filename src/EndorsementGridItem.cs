/*
 * Card for one endorsement, showing its icon, localized name, description, an amount-of-max line
 * and a collapsible list of skill cards. Populate fills the fixed text and restores the skills'
 * show/hide choice. That choice is stored per endorsement name in a static dictionary shared by
 * all cards, so it survives rebuilding a card. While GameManager reports ready, Update refreshes
 * the amount and every existing skill card about once per second. Showing the skills builds new
 * skill cards from config; hiding them destroys the cards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndorsementGridItem : MonoBehaviour {

	public EndorsementItemConfig config { get; private set; }

	/// <summary>
	/// The dictionary is keyed by config.name. A name with no entry yet counts as shown.
	/// </summary>
	private static Dictionary<string, bool> m_endorsementToggle = new Dictionary<string, bool>();

	//info
	[SerializeField] private Image endorsementIcon;
	[SerializeField] private Text endorsementName;
	[SerializeField] private Text endorsementDesc;
	[SerializeField] private Text endorsementAmount;

	//skills
	[SerializeField] private EndorsementShowHideButtonNotificationDot skillsButtonRedDot;
	[SerializeField] private Button skillsButton;
	[SerializeField] private Text skillsLabel;
	[SerializeField] private GameObject skillsContainer;
	[SerializeField] private GameObject skillsGridItemPrefab;

	//refresh
	private float m_refreshTimer;
	/// <summary>
	/// Refresh resets the timer, so with this 1-second interval a card refreshes about once per
	/// second of scaled game time, since Time.deltaTime follows the time scale.
	/// </summary>
	private const float REFRESH_INTERVAL = 1f;

	private void Update() {
		if(GameManager.IsReady()) {
			// Time only accumulates while the game is ready; any time spent not ready is not
			// counted.
			m_refreshTimer += Time.deltaTime;
			if(m_refreshTimer >= REFRESH_INTERVAL) {
				Refresh();
			}
		}
	}

	public void Populate(EndorsementItemConfig config) {
		// config has to be set before the helpers run, because each of them reads config.name or
		// passes config on.
		this.config = config;
		PopulateInfoContainer();
		ToggleSkillsContainer(GetEndorsementToggle(config.name));
		m_refreshTimer = 0f;
	}

	public void Refresh() {
		RefreshInfoContainer();
		RefreshSkillsContainer();
		m_refreshTimer = 0f;
	}

	private void PopulateInfoContainer() {
		if(endorsementIcon != null) {
			endorsementIcon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetEndorsementIcon(config.name);
		}
		if(endorsementName != null) {
			// The localized name is upper-cased after lookup.
			endorsementName.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("endorsement_name_"+config.name).ToUpper();
		}
		if(endorsementDesc != null) {
			endorsementDesc.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("endorsement_desc_"+config.name);
		}
		if(skillsButtonRedDot != null) {
			skillsButtonRedDot.config = config;
		}
		RefreshInfoContainer();
	}

	private void RefreshInfoContainer() {
		if(endorsementAmount != null) {
			int amount = MonoBehaviourSingleton<EndorsementManager>.instance.GetEndorsementAmount(config);
			int max = MonoBehaviourSingleton<EndorsementManager>.instance.GetMaxEndorsementAmount(config);
			// The endorsement_amount text receives the current and maximum counts as the named
			// replacements amount and max.
			Dictionary<string, string> replacements = new Dictionary<string, string>();
			replacements.Add("amount", amount.ToString());
			replacements.Add("max", max.ToString());
			endorsementAmount.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("endorsement_amount", replacements);
		}
	}

	private void PopulateSkillsContainer() {
		if(skillsGridItemPrefab != null && skillsContainer != null) {
			// Existing cards are cleared first so showing the skills twice does not duplicate
			// them.
			Alvedex.GameObjectUtil.DestroyChildren(skillsContainer);
			foreach(EndorsementSkillConfig skillConfig in config.skills) {
				GameObject skillGridItemGameObject = Alvedex.UIUtil.AddChild(skillsContainer, skillsGridItemPrefab);
				EndorsementSkillGridItem skillGridItem = skillGridItemGameObject.GetComponent<EndorsementSkillGridItem>();
				// A prefab instance without an EndorsementSkillGridItem is still added, but left
				// unpopulated.
				if(skillGridItem != null) {
					skillGridItem.Populate(skillConfig);
				}
			}
		}
	}

	private void DestroySkillsContainer() {
		if(skillsContainer != null) {
			Alvedex.GameObjectUtil.DestroyChildren(skillsContainer);
		}
	}

	private void RefreshSkillsContainer() {
		if(skillsContainer != null) {
			EndorsementSkillGridItem[] skillGridItems = skillsContainer.GetComponentsInChildren<EndorsementSkillGridItem>();
			foreach(EndorsementSkillGridItem skillGridItem in skillGridItems) {
				skillGridItem.Refresh();
			}
		}
	}

	public void ToggleSkillsContainer(bool enabled) {
		if(skillsLabel != null) {
			skillsLabel.text = enabled ? MonoBehaviourSingleton<LocalizationManager>.instance.GetText("Hide") : MonoBehaviourSingleton<LocalizationManager>.instance.GetText("Show");
		}
		if(skillsContainer != null) {
			skillsContainer.SetActive(enabled);
			// Hiding destroys the skill cards rather than only deactivating them, so showing again
			// builds them fresh from config.
			if(enabled) {
				PopulateSkillsContainer();
			} else {
				DestroySkillsContainer();
			}
		}
		// The choice is recorded even when skillsContainer is unassigned.
		SetEndorsementToggle(config.name, enabled);
	}

	public void OnSkillsButtonClick() {
		if(skillsContainer != null) {
			// This reads activeInHierarchy, so while a parent is inactive a click treats the
			// skills as hidden and shows them.
			ToggleSkillsContainer(!skillsContainer.activeInHierarchy);
		}
	}

	private static bool GetEndorsementToggle(string endorsementName) {
		bool enabled = true;
		if(m_endorsementToggle.ContainsKey(endorsementName)) {
			enabled = m_endorsementToggle[endorsementName];
		}
		return enabled;
	}

	private static void SetEndorsementToggle(string endorsementName, bool enabled) {
		m_endorsementToggle[endorsementName] = enabled;
	}

}

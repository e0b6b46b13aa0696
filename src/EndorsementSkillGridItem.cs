/*
 * Card for one endorsement skill, showing its icon and basic or super background, the level as
 * current / max, prerequisites while locked, the effect description, and a level-up button with
 * its point cost. UpdateState derives a state from EndorsementManager's level for the skill, the
 * number of cost entries in config.levels, the prerequisites and the available points. Every
 * Refresh step reads that state, so UpdateState runs first in both Populate and Refresh. A click
 * asks EndorsementManager for a level-up only in CanSkillUp.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndorsementSkillGridItem : MonoBehaviour {

	public EndorsementSkillConfig config { get; private set; }

	//background
	[SerializeField] private Image skillIcon;
	[SerializeField] private Image skillBackground;
	[SerializeField] private Sprite backgroundBasic;
	[SerializeField] private Sprite backgroundSuper;

	//name
	[SerializeField] private Text skillName;
	[SerializeField] private Text skillLevel;
	[SerializeField] private Image skillTypeIcon;
	[SerializeField] private Sprite skillTypeSuper;

	//prereq
	[SerializeField] private GameObject prereqContainer;
	[SerializeField] private Text skillPrereqs;

	//desc
	[SerializeField] private Text skillDesc;
	[SerializeField] private Button skillUpButton;
	[SerializeField] private Text skillUpLabel;
	[SerializeField] private GameObject maxedCheckmark;

	//state
	public int currLevel { get; private set; }
	public int maxLevel { get; private set; }
	public EndorsementSkillState state { get; private set; }
	/// <summary>
	/// States are tested in the order Maxed, Locked, then points, so a maxed skill never shows as
	/// locked even when its prerequisites fail.
	/// </summary>
	public enum EndorsementSkillState {
		Maxed,
		Locked,
		NotEnoughPoints,
		CanSkillUp
	}

	private void UpdateState() {
		if(config != null) {
			currLevel = MonoBehaviourSingleton<EndorsementManager>.instance.GetEndorsementSkillLevel(config.name);
			// levels[i] is the cost of the next level when the current level is i. For levels
			// [1,2,3], maxLevel is 3, and at level 1 the next level costs 2.
			maxLevel = config.levels.Count;
			if(currLevel >= maxLevel) {
				state = EndorsementSkillState.Maxed;
			} else if(config.prereqs != null && !Alvedex.PrerequisiteHelper.CheckPrerequisites(config.prereqs)) {
				state = EndorsementSkillState.Locked;
			} else {
				int cost = config.levels[currLevel];
				int availablePoints = MonoBehaviourSingleton<EndorsementManager>.instance.GetAvailablePoints();
				// Having exactly enough is enough: a cost of 2 with 2 points available gives
				// CanSkillUp.
				state = cost > availablePoints ? EndorsementSkillState.NotEnoughPoints : EndorsementSkillState.CanSkillUp;
			}
		} else {
			// With no config, state keeps its previous value, which starts as Maxed, the enum's
			// first member.
			Debug.LogError("Endorsement skill config is null", this.gameObject);
		}
	}

	public void Populate(EndorsementSkillConfig config) {
		this.config = config;
		UpdateState();
		PopulateBackgroundContainer();
		PopulateNameContainer();
		PopulatePrereqContainer();
		PopulateDescContainer();
	}

	public void Refresh() {
		UpdateState();
		RefreshNameContainer();
		RefreshPrereqContainer();
		RefreshDescContainer();
	}

	private void PopulateBackgroundContainer() {
		if(skillIcon != null) {
			skillIcon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetEndorsementSkillIcon(config.name);
		}
		if(skillBackground != null) {
			if(config.type == "basic") {
				skillBackground.sprite = backgroundBasic;
			} else if(config.type == "super") {
				skillBackground.sprite = backgroundSuper;
			} else {
				// Any other type logs an error and falls back to the basic background.
				Debug.LogError("Unable to populate background, unsupported type "+config.type, this.gameObject);
				skillBackground.sprite = backgroundBasic;
			}
		}
	}

	private void PopulateNameContainer() {
		if(skillName != null) {
			skillName.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("endorsement_skill_"+config.name);
		}
		if(skillTypeIcon != null) {
			if(config.type == "super") {
				skillTypeIcon.sprite = skillTypeSuper;
			} else {
				// Only super skills get the type sprite; every other type hides the icon object.
				skillTypeIcon.gameObject.SetActive(false);
			}
		}
		RefreshNameContainer();
	}

	private void RefreshNameContainer() {
		if(skillLevel != null) {
			skillLevel.text = currLevel + " / " + maxLevel;
		}
	}

	private void PopulatePrereqContainer() {
		RefreshPrereqContainer();
	}
	
	private void RefreshPrereqContainer() {
		if(prereqContainer != null && skillPrereqs != null) {
			if(state == EndorsementSkillState.Locked) {
				prereqContainer.SetActive(true);
				string prereqStr = string.Empty;
				// This branch only runs when Locked, which requires prereqs to be non-null. Each
				// prerequisite goes on its own line, and met ones are wrapped in a green rich-text
				// colour tag so they stand apart from unmet ones.
				for(int x=0;x<config.prereqs.Count;x++) {
					if(x != 0) prereqStr += "\n";
					Dictionary<string, object> prereq = config.prereqs[x];
					if(Alvedex.PrerequisiteHelper.CheckPrerequisite(prereq)) {
						prereqStr += "<color='#00FF16FF'>- " + Alvedex.PrerequisiteHelper.LocalizePrerequisite(prereq) + "</color>";
					} else {
						prereqStr += "- " + Alvedex.PrerequisiteHelper.LocalizePrerequisite(prereq) ;
					}
				}
				skillPrereqs.text = prereqStr;
			} else {
				prereqContainer.SetActive(false);
				skillPrereqs.text = string.Empty;
			}
		}
	}

	private void PopulateDescContainer() {
		RefreshDescContainer();
	}

	private void RefreshDescContainer() {
		if(skillDesc != null) {
			// The effect is built for the current and maximum level, with an empty string as its
			// third argument. Its localized text becomes the description.
			EndorsementEffect effect = EndorsementEffect.CreateEffect(
				config.effectType,
				config.effectOptions,
				string.Empty,
				currLevel,
				maxLevel
			);
			skillDesc.text = effect.GetLocalizedDescription();
		}
		if(skillUpButton != null && skillUpLabel != null) {
			if(state == EndorsementSkillState.Maxed) {
				skillUpButton.gameObject.SetActive(false);
				skillUpLabel.text = string.Empty;
			} else {
				skillUpButton.gameObject.SetActive(true);
				// In Locked or NotEnoughPoints the button is shown but cannot be pressed.
				skillUpButton.interactable = state == EndorsementSkillState.CanSkillUp;
				// A state other than Maxed means currLevel is below maxLevel, so this index falls
				// inside config.levels.
				int cost = config.levels[currLevel];
				// A cost of 1 uses the singular key; any other cost, including 0, uses the plural
				// key.
				string locKey = cost == 1 ? "endorsement_points_singular" : "endorsement_points_plural";
				Dictionary<string, string> replacements = new Dictionary<string, string>();
				replacements.Add("points", cost.ToString());
				skillUpLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(locKey, replacements);
			}
		}
		if(maxedCheckmark != null) {
			maxedCheckmark.SetActive(state == EndorsementSkillState.Maxed);
		}
	}

	public void OnSkillUpClick() {
		// state comes from the last UpdateState. The card itself is not refreshed here, so the new
		// level shows on the next Refresh, such as the parent card's once-per-second refresh.
		if(state == EndorsementSkillState.CanSkillUp) {
			MonoBehaviourSingleton<EndorsementManager>.instance.SkillUpEndorsementSkill(config);
		}
	}

}

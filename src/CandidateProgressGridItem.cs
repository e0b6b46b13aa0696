/*
 * One node in a candidate progress row, showing a level number with one of three node images and
 * an optional highlight. SetLevel sets the label and picks the node type, asking CandidateManager
 * whether the level has a milestone. SetHighlightState clears every highlight before lighting the
 * set for the given state. Populate runs both, in that order. Every image reference is
 * null-checked, so a prefab may leave any of them unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CandidateProgressGridItem : IconAndLabelBehaviour {

	public enum NodeType {
		Default,
		Milestone,
		Small
	}

	public enum HighlightState {
		None,
		Left,
		Center,
		Right
	}

	[SerializeField] private Image defaultNode;
	[SerializeField] private Image defaultNodeHighlight;
	[SerializeField] private Image milestoneNode;
	[SerializeField] private Image milestoneNodeHighlight;
	[SerializeField] private Image smallNode;
	[SerializeField] private Image smallNodeHighlight;
	[SerializeField] private Image leftConnector;
	[SerializeField] private Image leftNodeHighlight;
	[SerializeField] private Image rightConnector;
	[SerializeField] private Image rightNodeHighlight;

	public int level { get; private set; }
	public NodeType nodeType { get; private set; }
	public HighlightState highlightState { get; private set; }

	public void Populate(int level, HighlightState highlightState = HighlightState.None) {
		SetLevel(level);
		SetHighlightState(highlightState);
	}

	public void SetLevel(int level) {
		this.level = level;
		labelText = level.ToString();
		// The left connector appears only above level 0, so the first node has no line leading
		// into it.
		if(leftConnector) leftConnector.gameObject.SetActive(level > 0);
		var cm = MonoBehaviourSingleton<CandidateManager>.instance;
		// Level 0 is always Small, because the milestone lookup happens only in the else branch.
		// Other levels become Milestone when the lookup returns non-null, and Default otherwise.
		NodeType nodeType = NodeType.Default;
		if(level == 0) {
			nodeType = NodeType.Small;
		} else if(cm.GetCandidateMilestone(level) != null) {
			nodeType = NodeType.Milestone;
		}
		SetNodeType(nodeType);
	}

	public void SetNodeType(NodeType nodeType) {
		this.nodeType = nodeType;
		// Each image is compared against a different enum value, so exactly one node image stays
		// active.
		if(defaultNode) defaultNode.gameObject.SetActive(nodeType == NodeType.Default);
		if(milestoneNode) milestoneNode.gameObject.SetActive(nodeType == NodeType.Milestone);
		if(smallNode) smallNode.gameObject.SetActive(nodeType == NodeType.Small);
	}

	public void SetHighlightState(HighlightState highlightState) {
		this.highlightState = highlightState;
		// Turning everything off first means no earlier highlight survives a state change; None
		// leaves all of them off.
		if(defaultNodeHighlight) defaultNodeHighlight.gameObject.SetActive(false);
		if(milestoneNodeHighlight) milestoneNodeHighlight.gameObject.SetActive(false);
		if(smallNodeHighlight) smallNodeHighlight.gameObject.SetActive(false);
		if(leftNodeHighlight) leftNodeHighlight.gameObject.SetActive(false);
		if(rightNodeHighlight) rightNodeHighlight.gameObject.SetActive(false);
		switch(highlightState) {
			case HighlightState.Center:
				// Center lights all three node highlights, whatever the current nodeType is.
				if(defaultNodeHighlight) defaultNodeHighlight.gameObject.SetActive(true);
				if(milestoneNodeHighlight) milestoneNodeHighlight.gameObject.SetActive(true);
				if(smallNodeHighlight) smallNodeHighlight.gameObject.SetActive(true);
				break;
			case HighlightState.Left:
				if(leftNodeHighlight) leftNodeHighlight.gameObject.SetActive(true);
				break;
			case HighlightState.Right:
				if(rightNodeHighlight) rightNodeHighlight.gameObject.SetActive(true);
				break;
		}
	}

}

/*
 * Shows one news article. Its title and description are looked up in LocalizationManager by
 * appending the article key to GameNewsTitle_ and GameNewsDesc_. Either text field may be left
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameNewsGridItem : MonoBehaviour {

	[SerializeField] private Text articleTitle;
	[SerializeField] private Text articleDesc;


	public void Populate(string article) {
		if(articleTitle != null) {
			articleTitle.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("GameNewsTitle_"+article);
		}

		if(articleDesc != null) {
			articleDesc.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("GameNewsDesc_"+article);
		}
	}
}

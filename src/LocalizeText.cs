/*
 * Sets a Text from a localization key on Start, logging a warning instead when the key is empty or
 * no text field is assigned.
 */
using UnityEngine;

public class LocalizeText : MonoBehaviour
{
	public UnityEngine.UI.Text textfield;
	public string localizationKey = "";

	private void Start()
	{
		if (Application.isPlaying)
		{
			if (localizationKey != "" && textfield != null)
			{
				textfield.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(localizationKey);
			}
			else
			{
				Debug.LogWarning("Could not localize textfield", gameObject);
			}
		}
	}
}

/*
 * Wraps an Image and a Text behind pass-through properties; when either is unassigned, getters
 * return null, an empty string or white, and setters do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconAndLabelBehaviour : MonoBehaviour
{
	public Image icon;
	public Text label;

	public Sprite iconSprite
	{
		get
		{
			return icon ? icon.sprite : null;
		}

		set
		{
			if (icon) icon.sprite = value;
		}
	}

	public string labelText
	{
		get
		{
			return label ? label.text : string.Empty;
		}

		set
		{
			if (label) label.text = value;
		}
	}

	public Color labelColor
	{
		get
		{
			return label ? label.color : Color.white;
		}

		set
		{
			if (label) label.color = value;
		}
	}
}

/*
 * Switches a table row between captured default colors and a highlight pair, tinting its
 * background image and every text field. SetDefaultColors must run before the first highlight,
 * because turning the highlight off restores whatever it captured.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssetExplorerHighlightableEntryManager : GUI2TableRowManager
{
	// Functions
	#region Implementation

	[Space]
	public bool isHighlighted = false;
	public Image highlightBG;
	public Color highlightedBGColor;
	public Color highlightedTextColor;

	protected Color defaultBGColor;
	protected Color[] defaultTextColors = new Color[0];

	public virtual void SetDefaultColors ()
	{
		defaultBGColor = highlightBG.color;
		defaultTextColors = new Color[textFields.Count];
		for (int i = 0; i < textFields.Count; i++)
		{
			defaultTextColors[i] = textFields[i].textField.color;
		}
	}

	public virtual void SetHighlightColors (Color inBGColor, Color inTextColor)
	{
		highlightedBGColor = inBGColor;
		highlightedTextColor = inTextColor;
	}

	/// <summary>
	/// Acts only when the requested state differs from isHighlighted, so repeated calls with the
	/// same value change nothing; without SetDefaultColors, turning it off writes the zero default
	/// Color, which is fully transparent.
	/// </summary>
	public virtual void SetHighlightState (bool inState)
	{
		if (inState == true && isHighlighted == false)
		{
			isHighlighted = true;

			highlightBG.color = highlightedBGColor;

			for (int i = 0; i < textFields.Count; i++)
			{
				textFields[i].textField.color = highlightedTextColor;
			}
		}

		else if (inState == false && isHighlighted == true)
		{
			isHighlighted = false;

			highlightBG.color = defaultBGColor;

			for (int i = 0; i < textFields.Count; i++)
			{
				textFields[i].textField.color = i < defaultTextColors.Length ? defaultTextColors[i] : default(Color);
			}
		}
	}
	#endregion
}

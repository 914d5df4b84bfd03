using UnityEngine;

/// <summary>
/// A font from Resources, applied to a style at a given size.
/// </summary>
public class UniversalFont
{
	private readonly Font font;

	public UniversalFont(string path)
	{
		font = Resources.Load<Font>(path);
	}

	public void ForSize(GUIStyle style, int size)
	{
		style.font = font;
		style.fontSize = size;
	}
}

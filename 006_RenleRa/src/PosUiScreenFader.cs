/*
 * Fades the whole screen from a colour (FadeIn) or to it (FadeOut), drawn over everything else.
 */
using UnityEngine;

public class PosUiScreenFader : MonoBehaviour
{
	private Color color;
	private float from;
	private float to;
	private float duration = 1f;
	private float elapsed;
	private Texture2D texture;

	/// <summary>
	/// The overlay's current opacity, from 0 (clear) to 1 (solid colour).
	/// </summary>
	public float Alpha { get; private set; }

	public static PosUiScreenFader Create()
	{
		PosUiScreenFader fader = FindObjectOfType<PosUiScreenFader>();
		// Reuses any fader in the scene. A new one is not kept across scene loads.
		return fader != null ? fader : PosGuiLayers.CreateGUILayer<PosUiScreenFader>("Screen Fader");
	}

	public void FadeIn(Color color, float duration = 1f)
	{
		Fade(color, 1f, 0f, duration);
	}

	public void FadeOut(Color color, float duration = 1f)
	{
		Fade(color, 0f, 1f, duration);
	}

	private void Fade(Color color, float from, float to, float duration)
	{
		this.color = color;
		this.from = from;
		this.to = to;
		this.duration = duration;
		elapsed = 0f;
		// Set at once so that an OnGUI before the next Update already draws the starting opacity.
		Alpha = from;
	}

	public void Update()
	{
		elapsed += Time.deltaTime;
		// Lerp clamps its factor at 1, so alpha holds at the end value once elapsed passes
		// duration. A FadeOut of 2 seconds gives 0.25 after 0.5 seconds, and a duration of 0 or
		// less jumps straight to the end.
		Alpha = Mathf.Lerp(from, to, duration > 0f ? elapsed / duration : 1f);
	}

	public void OnGUI()
	{
		// Lower depth draws on top, so this covers the topic window at -5.
		GUI.depth = -10;
		if (Alpha <= 0f)
			return;
		if (texture == null)
		{
			// A white pixel, created once, that GUI.color tints to the fade colour.
			texture = new Texture2D(1, 1);
			texture.SetPixel(0, 0, Color.white);
			texture.Apply();
		}
		Color old = GUI.color;
		GUI.color = new Color(color.r, color.g, color.b, Alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texture);
		// Restoring the colour keeps later GUI drawing from being tinted.
		GUI.color = old;
	}
}

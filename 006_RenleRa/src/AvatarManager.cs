/*
 * The players' avatars. Resources/Avatars/avatarlist names each picture as Category/Avatar_Style,
 * and the picture lies at Avatars/Category/Avatar_Style. A player's avatar is that name and a colour
 * "R,G,B" (0-255), kept on the server. The settings edit a copy, stepping through categories,
 * avatars of a category, styles of an avatar and each colour channel, and commit it when changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Lanlavel.Base.Errors;
using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using UnityEngine;

/// <summary>
/// Builds the avatar catalogue from avatarlist, answers a player's avatar and colour with
/// fallbacks, and keeps one edit in progress as three indices and three channels that the step
/// methods change and CommitAvatar sends.
/// </summary>
public static class AvatarManager
{
	/// <summary>
	/// Each arrow click moves a channel by 15, clamped to 0..255, so from 128 upward: 143, 158, ...
	/// 248, 255.
	/// </summary>
	private const int ColorStep = 15;
	private const string DefaultColor = "128,128,128";

	/// <summary>
	/// Category names in the order they first appear in avatarlist; the index category points into
	/// this list.
	/// </summary>
	private static readonly List<string> categories = new List<string>();
	// For each category its avatars, and for each avatar its styles, in the order of the list.
	private static readonly Dictionary<string, List<string>> avatars = new Dictionary<string, List<string>>();
	/// <summary>
	/// Keyed by "Category/Avatar", so the same avatar name in two categories keeps separate styles.
	/// </summary>
	private static readonly Dictionary<string, List<string>> styles = new Dictionary<string, List<string>>();

	/// <summary>
	/// True while an edit is under way; the getters and step methods start one through
	/// UpdateAvatarProperties, and ClearAvatarProperties ends it.
	/// </summary>
	private static bool isLoaded;
	private static int category, avatar, style;
	private static int red = 128, green = 128, blue = 128;

	public static void LoadAssets()
	{
		// Parses the list only once; without this guard repeated calls would add every style
		// again.
		if (categories.Count > 0)
			return;
		TextAsset list = Resources.Load<TextAsset>("Avatars/avatarlist");
		foreach (string line in list.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] parts = line.Trim().Split('/');
			// Each line needs a '/' and an '_' after it, or the indexing or Substring throws; the
			// last '_' splits avatar from style, so Cat/Big_Tom_blue gives avatar Big_Tom and
			// style blue.
			string name = parts[1].Substring(0, parts[1].LastIndexOf('_'));
			if (!avatars.ContainsKey(parts[0]))
			{
				categories.Add(parts[0]);
				avatars[parts[0]] = new List<string>();
			}
			string key = parts[0] + "/" + name;
			if (!styles.ContainsKey(key))
			{
				avatars[parts[0]].Add(name);
				styles[key] = new List<string>();
			}
			styles[key].Add(parts[1].Substring(parts[1].LastIndexOf('_') + 1));
		}
	}

	private static string CurrentName()
	{
		string c = categories[category];
		string a = avatars[c][avatar];
		return c + "/" + a + "_" + styles[c + "/" + a][style];
	}

	private static string CurrentColor()
	{
		return red + "," + green + "," + blue;
	}

	private static bool IsKnown(string name)
	{
		string[] parts = (name ?? string.Empty).Split('/');
		// Null counts as empty; a name needs exactly one '/', and split > 0 rejects an '_' at the
		// start or a missing one, so Cat/_blue and Cat/Tom are unknown.
		int split = parts.Length == 2 ? parts[1].LastIndexOf('_') : -1;
		return split > 0 && styles.ContainsKey(parts[0] + "/" + parts[1].Substring(0, split))
			&& styles[parts[0] + "/" + parts[1].Substring(0, split)].Contains(parts[1].Substring(split + 1));
	}

	/// <summary>
	/// The player's avatar, or the first avatar when the player has none that is known here.
	/// </summary>
	public static string GetSafeAvatarName(InstanceID<IPlayer> player)
	{
		LoadAssets();
		string name = SYNETORGlobals.GetAvatar(player);
		if (IsKnown(name))
			return name;
		// Falls back to the first style of the first avatar of the first category, so the list
		// must hold at least one line.
		string c = categories[0];
		return c + "/" + avatars[c][0] + "_" + styles[c + "/" + avatars[c][0]][0];
	}

	public static string GetSafeAvatarColor(InstanceID<IPlayer> player)
	{
		string color = SYNETORGlobals.GetAvatarColor(player);
		// Keeps the server's text as it is when it parses, so "10, 20, 30" comes back with its
		// spaces; otherwise DefaultColor.
		return ParseColor(color) == null ? DefaultColor : color;
	}

	private static int[] ParseColor(string color)
	{
		string[] parts = (color ?? string.Empty).Split(',');
		int[] channels = new int[3];
		// Needs exactly three parts, each an integer in 0..255; NumberStyles.Integer allows
		// surrounding spaces and a sign, so " 10" passes while "256,0,0" or "1,2" gives null.
		if (parts.Length != 3)
			return null;
		for (int i = 0; i < 3; i++)
			if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out channels[i]) || channels[i] < 0 || channels[i] > 255)
				return null;
		return channels;
	}

	public static Color ConvertToColor(string color)
	{
		int[] channels = ParseColor(color) ?? ParseColor(DefaultColor);
		return new Color(channels[0] / 255f, channels[1] / 255f, channels[2] / 255f);
	}

	public static void ClearAvatarProperties()
	{
		isLoaded = false;
	}

	/// <summary>
	/// Starts editing from the player's own avatar, unless an edit is already under way.
	/// </summary>
	public static void UpdateAvatarProperties()
	{
		// Every getter and step method calls this, so the guard keeps their edits from being
		// overwritten by the player's stored avatar on the next call.
		if (isLoaded)
			return;
		LoadAssets();
		isLoaded = true;
		// Only a known avatar sets the indices; otherwise they stay at 0, the first avatar.
		string name = SYNETORGlobals.HasPlayer() && IsKnown(SYNETORGlobals.GetAvatar()) ? SYNETORGlobals.GetAvatar() : null;
		category = avatar = style = 0;
		if (name != null)
		{
			string[] parts = name.Split('/');
			string a = parts[1].Substring(0, parts[1].LastIndexOf('_'));
			// None of these IndexOf calls gives -1, because IsKnown has just found the same
			// category, avatar and style.
			category = categories.IndexOf(parts[0]);
			avatar = avatars[parts[0]].IndexOf(a);
			style = styles[parts[0] + "/" + a].IndexOf(parts[1].Substring(parts[1].LastIndexOf('_') + 1));
		}
		int[] channels = ParseColor(SYNETORGlobals.GetAvatarColor()) ?? ParseColor(DefaultColor);
		red = channels[0];
		green = channels[1];
		blue = channels[2];
	}

	public static bool IsAvatarChanged()
	{
		// Compares strings, so a stored colour "10, 20, 30" differs from the edit's "10,20,30" and
		// counts as a change; before an edit starts this is false.
		return isLoaded && (CurrentName() != SYNETORGlobals.GetAvatar() || CurrentColor() != SYNETORGlobals.GetAvatarColor());
	}

	public static void CommitAvatar(Action<IError> callback)
	{
		SYNETORGlobals.SetAvatar(CurrentName(), CurrentColor(), callback);
	}

	public static string GetAvatarCategory()
	{
		UpdateAvatarProperties();
		return PosTranslator.GetValue("GUI_Avatar_" + categories[category], categories[category]);
	}

	public static Texture2D GetAvatarTexture()
	{
		UpdateAvatarProperties();
		return GetTexture(CurrentName());
	}

	private static Texture2D GetTexture(string name)
	{
		return Resources.Load<Texture2D>("Avatars/" + name);
	}

	public static Vector2 GetAvatarDim()
	{
		LoadAssets();
		// Measures the first avatar's texture; DrawAvatarSettings lays out any avatar at that
		// size.
		Texture2D first = GetTexture(categories[0] + "/" + avatars[categories[0]][0] + "_" + styles[categories[0] + "/" + avatars[categories[0]][0]][0]);
		return new Vector2(first.width, first.height);
	}

	public static Color GetConvertedAvatarColor()
	{
		UpdateAvatarProperties();
		return ConvertToColor(CurrentColor());
	}

	public static string GetAvatarColorR() { UpdateAvatarProperties(); return red.ToString(); }
	public static string GetAvatarColorG() { UpdateAvatarProperties(); return green.ToString(); }
	public static string GetAvatarColorB() { UpdateAvatarProperties(); return blue.ToString(); }

	private static int Step(int value, int by, int count)
	{
		// Wraps in both directions: the second modulo fixes C#'s negative remainder, so Step(0,
		// -1, 5) gives (-1 + 5) % 5 = 4 and Step(4, 1, 5) gives 0.
		return ((value + by) % count + count) % count;
	}

	private static void StepCategory(int by)
	{
		UpdateAvatarProperties();
		category = Step(category, by, categories.Count);
		// The old avatar and style indices may be out of range in the new category, so both
		// restart at 0.
		avatar = style = 0;
	}

	private static void StepAvatar(int by)
	{
		UpdateAvatarProperties();
		avatar = Step(avatar, by, avatars[categories[category]].Count);
		style = 0;
	}

	private static void StepStyle(int by)
	{
		UpdateAvatarProperties();
		style = Step(style, by, styles[categories[category] + "/" + avatars[categories[category]][avatar]].Count);
	}

	private static int StepColor(int value, int by)
	{
		UpdateAvatarProperties();
		// Colours clamp at the ends instead of wrapping like the other steps.
		return Mathf.Clamp(value + by, 0, 255);
	}

	public static void IncrementBaseCategory() { StepCategory(1); }
	public static void DecrementBaseCategory() { StepCategory(-1); }
	public static void IncrementBaseAvatar() { StepAvatar(1); }
	public static void DecrementBaseAvatar() { StepAvatar(-1); }
	public static void IncrementSubAvatar() { StepStyle(1); }
	public static void DecrementSubAvatar() { StepStyle(-1); }
	public static void IncrementAvatarColorR() { red = StepColor(red, ColorStep); }
	public static void DecrementAvatarColorR() { red = StepColor(red, -ColorStep); }
	public static void IncrementAvatarColorG() { green = StepColor(green, ColorStep); }
	public static void DecrementAvatarColorG() { green = StepColor(green, -ColorStep); }
	public static void IncrementAvatarColorB() { blue = StepColor(blue, ColorStep); }
	public static void DecrementAvatarColorB() { blue = StepColor(blue, -ColorStep); }

	/// <summary>
	/// Draws the avatar of that name on a background of its colour.
	/// </summary>
	public static void DrawAvatar(Rect rect, string avatarName, Color avatarColor)
	{
		Color old = GUI.color;
		// Tints the white texture with the avatar colour, then restores GUI.color so the avatar
		// and later GUI drawing are untinted; with no texture only the coloured square shows.
		GUI.color = avatarColor;
		GUI.DrawTexture(rect, Texture2D.whiteTexture);
		GUI.color = old;
		Texture2D texture = GetTexture(avatarName);
		if (texture != null)
			GUI.DrawTexture(rect, texture);
	}

	/// <summary>
	/// Draws the avatar being edited beside x, from y down, with a row of arrows for each of its
	/// parts and each colour channel; y ends below the last row.
	/// </summary>
	public static void DrawAvatarSettings(float x, ref float y, Rect area, Func<bool> isEnabled,
		Func<Rect, bool> interpretButton, Func<float, float, string, Color, Rect> displayLabel)
	{
		UpdateAvatarProperties();
		float scale = PosUiFitter.GetXScaleFactor();
		Vector2 dim = GetAvatarDim() * scale;
		float left = x + 40f * scale;
		Rect avatarRect = new Rect(left, y, dim.x, dim.y);
		DrawAvatar(avatarRect, CurrentName(), GetConvertedAvatarColor());

		float rowX = avatarRect.xMax + 60f * scale;
		float rowY = y + 20f * scale;
		// Row i uses back[i] and forth[i], so these three arrays must keep the same order.
		string[] rows = { GetAvatarCategory(), "Avatar", "Style", "R " + red, "G " + green, "B " + blue };
		Action[] back = { DecrementBaseCategory, DecrementBaseAvatar, DecrementSubAvatar, DecrementAvatarColorR, DecrementAvatarColorG, DecrementAvatarColorB };
		Action[] forth = { IncrementBaseCategory, IncrementBaseAvatar, IncrementSubAvatar, IncrementAvatarColorR, IncrementAvatarColorG, IncrementAvatarColorB };
		for (int i = 0; i < rows.Length; i++)
		{
			Rect before = displayLabel(rowX, rowY, "<", Color.white);
			Rect label = displayLabel(rowX + 150f * scale, rowY, rows[i], Color.white);
			Rect after = displayLabel(rowX + 300f * scale, rowY, ">", Color.white);
			// interpretButton is only consulted while isEnabled holds, and both arrows of a row
			// can act in the same pass.
			if (isEnabled() && interpretButton(before))
				back[i]();
			if (isEnabled() && interpretButton(after))
				forth[i]();
			rowY += Mathf.Max(label.height, 30f * scale) + 10f * scale;
		}
		// y ends below whichever is lower, the avatar or the last row.
		y = Mathf.Max(avatarRect.yMax, rowY);
	}
}

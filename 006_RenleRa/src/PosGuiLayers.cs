/*
 * Helpers for the IMGUI layers of the game: a layer is a game object holding one script that
 * draws in OnGUI. Mouse checks read the current GUI event when asked to, else the input state.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class PosGuiLayers
{
	public static T CreateGUILayer<T>(string name, bool keep = false) where T : Component
	{
		GameObject layer = new GameObject(name);
		if (keep)
			Object.DontDestroyOnLoad(layer);
		return layer.AddComponent<T>();
	}

	public static bool IsLeftMouseUp(bool useEvent)
	{
		return useEvent ? IsEvent(EventType.MouseUp) : Input.GetMouseButtonUp(0);
	}

	public static bool IsLeftMouseDown(bool useEvent)
	{
		return useEvent ? IsEvent(EventType.MouseDown) : Input.GetMouseButtonDown(0);
	}

	public static bool IsLeftMouseHeldDown(bool useEvent)
	{
		return useEvent ? IsEvent(EventType.MouseDrag) : Input.GetMouseButton(0);
	}

	private static bool IsEvent(EventType type)
	{
		return Event.current != null && Event.current.type == type && Event.current.button == 0;
	}

	/// <summary>
	/// A picture of the screen, scaled by the given factor.
	/// </summary>
	public static Texture2D TakeThumbnailedScreenshot(float scale)
	{
		Texture2D shot = new Texture2D(Mathf.CeilToInt(Screen.width * scale), Mathf.CeilToInt(Screen.height * scale));
		shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		shot.Apply();
		return shot;
	}

	/// <summary>
	/// Moves a scroll position by the mouse wheel while the pointer is over the area, keeping the
	/// content of the given height within view.
	/// </summary>
	public static Vector2 ScrollFromInput(Rect area, Vector2 position, float contentHeight)
	{
		Event e = Event.current;
		if (e != null && e.type == EventType.ScrollWheel && area.Contains(e.mousePosition))
		{
			position.y = Mathf.Clamp(position.y + e.delta.y * 20f, 0f, Mathf.Max(0f, contentHeight - area.height));
			e.Use();
		}
		return position;
	}

	/// <summary>
	/// True on the frame the user asks for the menu: Escape, which is also Android's back button.
	/// </summary>
	public static bool CheckMainMenuTriggerOnUpdate(bool checkBack)
	{
		return checkBack && Input.GetKeyDown(KeyCode.Escape);
	}

	/// <summary>
	/// Splits a comma-separated line; a field in double quotes may hold commas, and a doubled
	/// quote inside it stands for one quote.
	/// </summary>
	public static List<string> CSVSplit(string line)
	{
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else if (c == '"')
					quoted = false;
				else
					field.Append(c);
			}
			else if (c == '"')
				quoted = true;
			else if (c == ',')
			{
				fields.Add(field.ToString());
				field.Length = 0;
			}
			else
				field.Append(c);
		}
		fields.Add(field.ToString());
		return fields;
	}
}

/*
 * Stand-in for the Unity engine: immediate-mode GUI and input. OnGUI runs once per input event and
 * for Layout and Repaint; controls answer the current event (a click in a button's rect, typing
 * into the focused text control) and, in the Repaint pass, record what they show and where. Text
 * is measured at a fixed width per character, as no font is rendered. GUILayout stacks controls
 * in rows and columns from the top left of its area.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// GUI.Begin runs before each OnGUI: it sets the shared Event.current and resets the scroll
    /// offsets, the count that names unnamed text controls, and the GUILayout groups, so each
    /// script's layout starts again from the screen's top left. Record adds to Engine.Drawn only in
    /// the Repaint pass, shifted by the innermost scroll view.
    /// </summary>
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Used }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow, KeypadEnter,
        Mouse0, Mouse1, Menu
    }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag || type == EventType.MouseMove; } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public void Use() { type = EventType.Used; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<int> clicked = new HashSet<int>();

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return 0; } }

        internal static void Press(KeyCode key) { pressed.Add(key); }

        internal static void EndFrame()
        {
            pressed.Clear();
            clicked.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        /// <summary>
        /// State lasts only the frame of the press, so GetKeyUp and GetMouseButtonUp are true in
        /// the same frame as their Down forms. In Unity the release is reported in a later frame.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return pressed.Contains(key); }
        /// <summary>
        /// True only in the frame of the press, unlike Unity, where it stays true while the key is
        /// held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return pressed.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return clicked.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return clicked.Contains(button); }
        /// <summary>
        /// Always false, and GetAxis always gives 0. Unity reports a held button and the axis
        /// values.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        public static float GetAxis(string axis) { return 0f; }
        public static bool anyKeyDown { get { return pressed.Count > 0; } }

        internal static void Click(int button) { clicked.Add(button); }
    }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; text = ""; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.white;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(),
            focused = new GUIStyleState(), onNormal = new GUIStyleState(), onHover = new GUIStyleState(),
            onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public bool richText;
        public bool stretchWidth, stretchHeight;
        public float fixedWidth, fixedHeight;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            foreach (var field in typeof(GUIStyle).GetFields())
                field.SetValue(this, field.GetValue(other));
        }

        private float Size { get { return fontSize > 0 ? fontSize : 14; } }

        internal float Width(string text)
        {
            var longest = (text ?? "").Split('\n').Max(l => l.Length);
            return longest * Size * 0.5f + padding.horizontal;
        }

        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
        {
            minWidth = maxWidth = Width(content.text);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            var text = content.text ?? "";
            var lines = 0;
            foreach (var line in text.Split('\n'))
            {
                var lineWidth = line.Length * Size * 0.5f;
                var available = width - padding.horizontal;
                lines += wordWrap && available > 0 ? Math.Max(1, (int)Math.Ceiling(lineWidth / available)) : 1;
            }
            return lines * Size * 1.2f + padding.vertical;
        }

        public Vector2 CalcSize(GUIContent content)
        {
            return new Vector2(Width(content.text), CalcHeight(content, 0));
        }
    }

    public class GUISettings
    {
        public Color cursorColor = Color.white;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle(),
            toggle = new GUIStyle(), box = new GUIStyle(), horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle { fixedWidth = 20, fixedHeight = 20 },
            verticalScrollbar = new GUIStyle(), verticalScrollbarThumb = new GUIStyle { fixedWidth = 15 }, horizontalScrollbar = new GUIStyle(),
            horizontalScrollbarThumb = new GUIStyle();
        public GUISettings settings = new GUISettings();
        public Font font;
    }

    public static class GUI
    {
        private static readonly Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
        private static readonly Stack<Vector2> offsets = new Stack<Vector2>();
        private static MonoBehaviour current;
        private static string nextName;
        private static string focused;
        private static int controlCount;
        internal static string typed;

        public static GUISkin skin = new GUISkin();
        public static Color color = Color.white;
        public static bool enabled = true;
        public static Matrix4x4 matrix;

        public static int depth
        {
            get { return current == null ? 0 : DepthOf(current); }
            set { if (current != null) depths[current] = value; }
        }

        internal static int DepthOf(MonoBehaviour mono)
        {
            int d;
            return depths.TryGetValue(mono, out d) ? d : 0;
        }

        internal static void Begin(MonoBehaviour mono, Event e)
        {
            current = mono;
            offsets.Clear();
            controlCount = 0;
            // Every OnGUI of one pass shares its event, so that one used by a script stays used for the rest.
            Event.current = e;
            if (e.type == EventType.Layout || e.type == EventType.Repaint)
                e.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            GUILayout.Reset();
        }

        internal static void End()
        {
            current = null;
        }

        private static Vector2 Offset { get { return offsets.Count == 0 ? Vector2.zero : offsets.Peek(); } }

        internal static void Record(Rect rect, string text)
        {
            if (Event.current == null || Event.current.type != EventType.Repaint || string.IsNullOrEmpty(text))
                return;
            var offset = Offset;
            Engine.Drawn.Add(new KeyValuePair<Rect, string>(new Rect(rect.x + offset.x, rect.y + offset.y, rect.width, rect.height), text));
        }

        private static bool Clicked(Rect rect, EventType type)
        {
            var e = Event.current;
            return enabled && e != null && e.type == type && e.button == 0 && rect.Contains(e.mousePosition);
        }

        public static void Label(Rect rect, string text) { Record(rect, text); }
        public static void Label(Rect rect, string text, GUIStyle style) { Record(rect, text); }
        public static void Label(Rect rect, GUIContent content) { Record(rect, content.text); }
        public static void Label(Rect rect, GUIContent content, GUIStyle style) { Record(rect, content.text); }
        public static void Box(Rect rect, string text) { Record(rect, text); }

        /// <summary>
        /// A picture is recorded by the name of its texture, such as a button's or a card's; made
        /// textures have none. A part of a texture also names the part.
        /// </summary>
        private static void Picture(Rect rect, Texture texture, string part = "")
        {
            if (texture != null && !string.IsNullOrEmpty(texture.name) && texture.name != "white")
                Record(rect, "(" + texture.name + part + ")");
        }

        public static void DrawTexture(Rect rect, Texture texture) { Picture(rect, texture); }
        public static void DrawTexture(Rect rect, Texture texture, ScaleMode mode) { Picture(rect, texture); }
        public static void DrawTexture(Rect rect, Texture texture, ScaleMode mode, bool alphaBlend) { Picture(rect, texture); }

        public static void DrawTextureWithTexCoords(Rect rect, Texture texture, Rect texCoords)
        {
            Picture(rect, texture, string.Format(CultureInfo.InvariantCulture, " {0:0.###},{1:0.###}", texCoords.x, texCoords.y));
        }

        public static bool Button(Rect rect, string text) { return Button(rect, text, skin.button); }

        /// <summary>
        /// Reacts to a mouse-up inside the rect alone; Unity also needs the press to have begun on
        /// the same button.
        /// </summary>
        public static bool Button(Rect rect, string text, GUIStyle style)
        {
            Record(rect, "[" + text + "]");
            if (!Clicked(rect, EventType.MouseUp))
                return false;
            Event.current.Use();
            return true;
        }

        public static bool Toggle(Rect rect, bool value, string text)
        {
            Record(rect, (value ? "[x] " : "[ ] ") + text);
            if (!Clicked(rect, EventType.MouseUp))
                return value;
            Event.current.Use();
            return !value;
        }

        public static void SetNextControlName(string name) { nextName = name; }
        public static string GetNameOfFocusedControl() { return focused ?? ""; }
        public static void FocusControl(string name) { focused = name; }

        private static string TextControl(Rect rect, string text)
        {
            var name = nextName ?? (current == null ? "" : current.GetType().Name) + "#" + (++controlCount);
            nextName = null;
            if (Clicked(rect, EventType.MouseDown))
            {
                focused = name;
                Event.current.Use();
            }
            // Typed text replaces the whole content of the focused control, instead of being
            // inserted at a cursor as in Unity.
            if (focused == name && typed != null)
            {
                text = typed;
                typed = null;
            }
            Record(rect, "{" + text + (focused == name ? "|" : "") + "}");
            return text;
        }

        public static string TextField(Rect rect, string text) { return TextControl(rect, text); }
        public static string TextField(Rect rect, string text, GUIStyle style) { return TextControl(rect, text); }
        public static string TextArea(Rect rect, string text) { return TextControl(rect, text); }
        public static string TextArea(Rect rect, string text, GUIStyle style) { return TextControl(rect, text); }

        /// <summary>
        /// Set only from a mouse-up in its rect, and no drag is tracked, unlike Unity's slider.
        /// </summary>
        public static float HorizontalSlider(Rect rect, float value, float min, float max)
        {
            if (Clicked(rect, EventType.MouseUp))
            {
                value = min + Mathf.Clamp01((Event.current.mousePosition.x - rect.x) / rect.width) * (max - min);
                Event.current.Use();
            }
            Record(rect, "<" + value.ToString("0.##", CultureInfo.InvariantCulture) + ">");
            return value;
        }

        /// <summary>
        /// No scrollbars are drawn and scroll-wheel events are not handled, unlike Unity. The view
        /// only shifts later rects and the mouse by the clamped scroll position.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            scrollPosition = new Vector2(Mathf.Clamp(scrollPosition.x, 0f, Math.Max(0f, viewRect.width - position.width)),
                Mathf.Clamp(scrollPosition.y, 0f, Math.Max(0f, viewRect.height - position.height)));
            var offset = Offset + new Vector2(position.x - scrollPosition.x, position.y - scrollPosition.y);
            offsets.Push(offset);
            if (Event.current != null)
                Event.current.mousePosition = Event.current.mousePosition - new Vector2(position.x - scrollPosition.x, position.y - scrollPosition.y);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            var offset = offsets.Pop();
            if (Event.current != null)
                Event.current.mousePosition = Event.current.mousePosition + offset - Offset;
        }
    }

    public class GUILayoutOption
    {
        internal bool expandWidth, expandHeight;
    }

    public static class GUILayout
    {
        private class Group
        {
            public Rect area;
            public bool horizontal;
            public float x, y, extent;
        }

        private static readonly Stack<Group> groups = new Stack<Group>();

        internal static void Reset() { groups.Clear(); }

        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption { expandWidth = expand }; }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption { expandHeight = expand }; }

        private static Group Top
        {
            get
            {
                if (groups.Count == 0)
                    groups.Push(new Group { area = new Rect(0, 0, Screen.width, Screen.height) });
                return groups.Peek();
            }
        }

        /// <summary>
        /// Takes the next place of the given size in the current row or column.
        /// </summary>
        private static Rect Place(float width, float height)
        {
            // Controls are placed in the order called, in a single pass, not from sizes measured
            // in a Layout event as in Unity. A rect therefore never depends on controls that come
            // later.
            var g = Top;
            Rect rect;
            if (g.horizontal)
            {
                rect = new Rect(g.area.x + g.x, g.area.y + g.y, width, height);
                g.x += width;
                g.extent = Math.Max(g.extent, height);
            }
            else
            {
                rect = new Rect(g.area.x + g.x, g.area.y + g.y, width < 0 ? g.area.width - g.x : width, height);
                g.y += height;
                g.extent = Math.Max(g.extent, rect.width);
            }
            return rect;
        }

        private static void Open(bool horizontal)
        {
            var parent = Top;
            var area = new Rect(parent.area.x + parent.x, parent.area.y + parent.y, parent.area.width - parent.x, parent.area.height - parent.y);
            groups.Push(new Group { area = area, horizontal = horizontal });
        }

        private static void Close()
        {
            var g = groups.Pop();
            var used = g.horizontal ? new Vector2(g.x, g.extent) : new Vector2(g.extent, g.y);
            var parent = Top;
            if (parent.horizontal)
                parent.x += used.x;
            else
                parent.y += used.y;
        }

        public static void BeginArea(Rect area) { groups.Push(new Group { area = area }); }
        public static void EndArea() { groups.Pop(); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { Open(true); }
        public static void EndHorizontal() { Close(); }
        public static void BeginVertical(params GUILayoutOption[] options) { Open(false); }
        public static void EndVertical() { Close(); }

        public static void Space(float pixels)
        {
            if (Top.horizontal)
                Top.x += pixels;
            else
                Top.y += pixels;
        }

        /// <summary>
        /// Takes no space here, unlike Unity, where it absorbs the leftover room in its group.
        /// </summary>
        public static void FlexibleSpace() { }

        private static float Line(GUIStyle style) { return style.CalcHeight(new GUIContent("X"), 0) + 4; }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Label(Place(style.Width(text), Line(style)), text, style);
        }

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.TextField(Place(Top.horizontal ? 300 : -1, Line(style)), text, style);
        }

        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var tall = options.Any(o => o.expandHeight);
            return GUI.TextArea(Place(Top.horizontal ? 300 : -1, tall ? Line(style) * 8 : Line(style)), text, style);
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Toggle(Place(style.Width(text) + 24, Line(style)), value, text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Button(Place(style.Width(text) + 24, Line(style) + 8), text, style);
        }
    }
}

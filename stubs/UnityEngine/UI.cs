/*
 * Stand-in for the Unity engine: the uGUI components, events and event system the scripts use.
 * They hold their values (text, toggle state, slider value, dropdown options) and raise their
 * events when a host changes them the way a user's hand would; nothing is drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem instance;

        public static EventSystem current
        {
            // Makes an EventSystem on first use, where Unity's current is null until one exists.
            get { return instance ?? (instance = new GameObject("EventSystem").AddComponent<EventSystem>()); }
            set { instance = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color color;
        public Vector2 uv0, uv1;
    }
}

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier;
    }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material { get; set; } = new Material();
        public bool raycastTarget { get; set; } = true;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public Font font { get; set; }
        public TextAnchor alignment;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
        private bool pressed;

        /// <summary>
        /// Holds the selectable down, as a user's finger would, until Release.
        /// </summary>
        public void Press() { pressed = true; }

        public void Release() { pressed = false; }

        protected bool IsPressed() { return pressed && interactable && IsActive(); }

        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool value;

        public bool isOn
        {
            get { return value; }
            set
            {
                if (this.value == value)
                    return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        private float current;

        public float value
        {
            get { return current; }
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (current == value)
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Color selectionColor;
        private string value = "";

        public string text
        {
            get { return value; }
            set
            {
                value = value ?? "";
                if (this.value == value)
                    return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Does nothing in this stub, where Unity rebuilds the shown label; nothing is drawn here.
        /// </summary>
        public void ForceLabelUpdate() { }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        private int current;

        public int value
        {
            get { return current; }
            set
            {
                value = Math.Max(0, Math.Min(value, options.Count - 1));
                if (current == value)
                    return;
                current = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> texts)
        {
            foreach (var text in texts)
                options.Add(new OptionData(text));
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = current < options.Count ? options[current].text : "";
        }

        /// <summary>
        /// Opens the list of options, as Unity does, as a child object named "Dropdown List".
        /// </summary>
        public void Show()
        {
            // Adds only an empty child with no option items, where Unity builds the list from its
            // template with one item per option.
            if (transform.Find("Dropdown List") == null)
                new GameObject("Dropdown List").transform.SetParent(transform, false);
        }

        public void Hide()
        {
            var list = transform.Find("Dropdown List");
            if (list != null)
                Destroy(list.gameObject);
        }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; }
        public float preferredHeight { get; set; }
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> stream = new List<UIVertex>();
        public void GetUIVertexStream(List<UIVertex> vertices) { vertices.Clear(); vertices.AddRange(stream); }
        public void Clear() { stream.Clear(); }
        public void AddUIVertexTriangleStream(List<UIVertex> vertices) { stream.AddRange(vertices); }
        public int currentVertCount { get { return stream.Count; } }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);

        /// <summary>
        /// Offsets the vertices in [start, end) and appends copies of them in their old place, so
        /// the shifted ones, tinted, lie beneath the copies.
        /// </summary>
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color color, int start, int end, float x, float y)
        {
            for (var i = start; i < end; i++)
            {
                var vertex = verts[i];
                verts.Add(vertex);
                vertex.position = vertex.position + new Vector3(x, y, 0);
                // Sets the colour as given, where Unity's Shadow by default also multiplies its
                // alpha by the vertex's alpha.
                vertex.color = color;
                verts[i] = vertex;
            }
        }

        /// <summary>
        /// Adds no shadow vertices in this stub, where Unity's Shadow appends an offset, tinted
        /// copy of the mesh.
        /// </summary>
        public override void ModifyMesh(VertexHelper vh)
        {
        }
    }
}

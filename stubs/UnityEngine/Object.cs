/*
 * Stand-in for the Unity engine, which cannot be had here: the object model. Objects, game objects
 * and their components, the transform hierarchy, Unity's "fake null" for destroyed objects, and
 * Instantiate, which copies a hierarchy and points references inside it at the copies. Like
 * Unity's serializer, a new component gets its lists and [Serializable] fields created; in place
 * of the scenes, which are not written, each public or [SerializeField] field of a Unity object
 * type gets a fresh blank object named after the field. A blank's own fields get blanks only for
 * the engine's types (a blank text, field or toggle), so blanks of scripts do not nest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Every object takes an ID from a shared static counter and carries a destroyed flag, which
    /// the bool and == operators read. Instantiate works in two passes: CopyTree builds the copies
    /// and maps each original to its copy, then Remap rewrites each copied component's serialized
    /// fields; only after that are the new game objects handed to Engine.
    /// </summary>
    public class Object
    {
        private static int lastID;
        private readonly int instanceID = ++lastID;
        internal bool destroyed;

        public string name { get; set; }

        public int GetInstanceID() { return instanceID; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public override bool Equals(object other) { return base.Equals(other); }

        public override int GetHashCode() { return instanceID; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = IsNull(a);
            var bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static void Destroy(Object o)
        {
            // All of this happens at once: children, components and OnDestroy are gone before
            // Destroy returns, whereas Unity defers destruction to the end of the frame.
            if (IsNull(o))
                return;
            var go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.Children.ToList())
                    Destroy(child.gameObject);
                foreach (var c in go.components.ToList())
                    Destroy(c);
                go.transform.SetParent(null);
                Engine.Remove(go);
            }
            var component = o as Component;
            if (component != null && component.gameObject != null)
            {
                var mono = component as MonoBehaviour;
                if (mono != null)
                    Engine.Call(mono, "OnDestroy");
                component.gameObject.components.Remove(component);
            }
            o.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? ((Component)o).gameObject;
            go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .Where(type.IsInstanceOfType).Cast<Object>().ToArray();
        }

        public static Object Instantiate(Object original)
        {
            var go = original as GameObject;
            if (go != null)
                return Copy(go);
            // Any other object, a component included, comes back as the same instance, whereas
            // Unity clones it (a component together with its game object).
            return original;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        private static GameObject Copy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, null, map);
            foreach (var pair in map)
                if (pair.Key is Component)
                    foreach (var field in Fields(pair.Key.GetType()).Where(Serialized))
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
            foreach (var pair in map)
                if (pair.Value is GameObject)
                    Engine.Add((GameObject)pair.Value);
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, whereas Unity appends "(Clone)" to the root's
            // name. The tag, the transform's position, rotation and scale, and a behaviour's
            // enabled state are not copied either, though Unity copies them.
            var copy = new GameObject(original.name, false) { activeSelf = original.activeSelf, layer = original.layer };
            copy.transform.SetParent(parent, false);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components)
                if (!(c is Transform))
                    map[c] = copy.AttachNew(c.GetType(), Blanks.None);
            foreach (Transform child in original.transform.Children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            var o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            var list = value as IList;
            if (list != null && value.GetType().IsGenericType && !(value is Array))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(value.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            // An object of a [Serializable] class is copied, as Unity's serializer does.
            var type = value == null ? null : value.GetType();
            if (type != null && type.IsClass && type.IsSerializable && !(value is string) && !(value is Delegate) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = Activator.CreateInstance(type);
                foreach (var field in Fields(type).Where(Serialized))
                    field.SetValue(copy, Remap(field.GetValue(value), map));
                return copy;
            }
            return value;
        }

        private static bool Serialized(FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsNotSerialized;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null && type != typeof(object) && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return field;
        }

        /// <summary>
        /// Creates what Unity's serializer would: lists, arrays and [Serializable] objects, and, with
        /// blanks, a blank object for each public or [SerializeField] field of a Unity object type.
        /// </summary>
        internal void Prepare(GameObject owner, Blanks blanks)
        {
            foreach (var field in Fields(GetType()))
            {
                if (field.IsInitOnly || field.GetValue(this) != null)
                    continue;
                if (!Serialized(field) || field.IsDefined(typeof(HideInInspector), false))
                    continue;
                var type = field.FieldType;
                if (type.IsArray)
                    field.SetValue(this, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    field.SetValue(this, Activator.CreateInstance(type));
                else if (typeof(Object).IsAssignableFrom(type))
                {
                    if (blanks == Blanks.All || blanks == Blanks.Engine && type.Assembly == typeof(Object).Assembly)
                    {
                        var blank = Blank(type, field.Name, owner);
                        field.SetValue(this, blank);
                        Engine.NoteBlank(this, field, blank);
                    }
                }
                else if (type.IsClass && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && type != typeof(string))
                    field.SetValue(this, Activator.CreateInstance(type));
            }
        }

        private static Object Blank(Type type, string name, GameObject owner)
        {
            if (type == typeof(GameObject))
            {
                var go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                    return null;
                var go = new GameObject(name, false);
                go.transform.SetParent(owner.transform, false);
                var component = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.AttachNew(type, Blanks.Engine);
                Engine.Add(go);
                return component;
            }
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            var blank = (Object)Activator.CreateInstance(type);
            blank.name = name;
            return blank;
        }
    }

    /// <summary>
    /// Which fields of a new component get blank objects: all (a component a script or scene adds),
    /// those of the engine's own types only (a blank, so blanks stop there), or none (a copy).
    /// </summary>
    internal enum Blanks { All, Engine, None }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        private bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool enter)
        {
            this.name = name;
            // Every game object gets a RectTransform here, whereas Unity gives non-UI objects a
            // plain Transform, so GetComponent<RectTransform>() finds one on any object.
            transform = new RectTransform();
            transform.Attach(this);
            components.Add(transform);
            if (enter)
                Engine.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        public int layer { get; set; }

        /// <summary>
        /// Starts null here, whereas Unity's default tag is "Untagged".
        /// </summary>
        public string tag { get; set; }

        public bool activeSelf
        {
            get { return active; }
            internal set { active = value; }
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Engine.ActiveChanged(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = AttachNew(type, Engine.BuildingAsset ? Blanks.Engine : Blanks.All);
            Engine.Added(component);
            return component;
        }

        internal Component AttachNew(Type type, Blanks blanks)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            component.Prepare(this, blanks);
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.Children)
                Collect(child.gameObject, includeInactive, found);
        }

        public static GameObject Find(string name)
        {
            return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public void SendMessage(string method) { foreach (var c in components.OfType<MonoBehaviour>()) Engine.Call(c, method); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }

        public Transform transform { get { return gameObject.transform; } }

        public string tag { get { return gameObject.tag; } }

        internal void Attach(GameObject owner)
        {
            gameObject = owner;
            // The name is copied once, so renaming the game object later leaves the component's
            // name unchanged; in Unity a component's name is always its game object's name.
            name = owner.name;
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            // Only stores the flag, whereas Unity calls OnEnable or OnDisable when enabled
            // changes.
            set { isEnabled = value; }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<KeyValuePair<float, string>> invokes = new List<KeyValuePair<float, string>>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            coroutine.Step(this);
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopAllCoroutines() { coroutines.Clear(); }

        public void Invoke(string method, float time) { invokes.Add(new KeyValuePair<float, string>(Time.time + time, method)); }

        public void CancelInvoke() { invokes.Clear(); }

        public bool IsInvoking(string method) { return invokes.Any(i => i.Value == method); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        /// <summary>
        /// position and localPosition, like rotation and localRotation, are separate stored values
        /// here, never derived from each other or from the parent as in Unity.
        /// </summary>
        public Vector3 position { get; set; }

        public Quaternion localRotation { get; set; }

        public Quaternion rotation { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public int childCount { get { return children.Count; } }

        internal IEnumerable<Transform> Children { get { return children; } }

        public Transform root { get { return parent == null ? this : parent.root; } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        /// <summary>
        /// worldPositionStays is ignored, since no position is recomputed on reparenting.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parent != null)
                parent.children.Remove(this);
            parent = newParent;
            if (parent != null)
                parent.children.Add(this);
        }

        public Transform GetChild(int index) { return children[index]; }

        public void SetAsLastSibling()
        {
            if (parent != null)
            {
                parent.children.Remove(this);
                parent.children.Add(this);
            }
        }

        public int GetSiblingIndex() { return parent == null ? 0 : parent.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parent == null)
                return;
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }

        public Transform Find(string path)
        {
            var here = this;
            foreach (var part in path.Split('/'))
            {
                here = here.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (here == null)
                    return null;
            }
            return here;
        }

        public Transform FindChild(string path) { return Find(path); }

        public void Rotate(Vector3 eulerAngles) { localRotation = Quaternion.Euler(localRotation.eulerAngles + eulerAngles); }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector3 anchoredPosition3D { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; }
        /// <summary>
        /// Unity offsets the rect by the pivot (x = -pivot.x * width) and sizes it from the anchors
        /// too; here it always sits at the origin with sizeDelta as its size.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so AddComponent here does not add the required components, as Unity
        /// does.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}

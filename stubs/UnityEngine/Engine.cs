/*
 * Stand-in for the Unity engine: the frame loop that Unity runs and the hooks that a host program
 * (here the example player) uses in place of Unity's own start. Each frame runs posted callbacks,
 * Start, Update, coroutines and Invoke, LateUpdate, then OnGUI once for each input event and for
 * Layout and Repaint. There is no renderer: the Repaint pass records the labels and buttons drawn,
 * so that a host can print what the screen would show. Scene loads go to the host's builder.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Engine keeps the scene's objects and drives their scripts. Add and Added wake a script once
    /// its object is in the scene and active, but while Load builds a scene they hold scripts back
    /// until the builder returns. ActiveChanged pairs OnEnable with OnDisable through
    /// enabledCalled. Call finds each message by reflection and caches the lookup per type, and
    /// every hook that Frame and Gui run goes through it. Click and Key queue events that OnGUI
    /// receives in the next Frame, and Input's per-frame state is cleared at the end of that Frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        private static readonly FrameContext context = new FrameContext();
        private static readonly Queue<Event> events = new Queue<Event>();
        private static List<MonoBehaviour> loading;
        private static string sceneToLoad;

        /// <summary>
        /// Builds the named scene: the host creates its objects, which Awake and OnEnable once it returns.
        /// </summary>
        public static Action<string> SceneBuilder;

        /// <summary>
        /// What the last Repaint pass drew: each label or button with its rect.
        /// </summary>
        public static readonly List<KeyValuePair<Rect, string>> Drawn = new List<KeyValuePair<Rect, string>>();

        public static bool QuitRequested { get; set; }

        public static string SceneName { get; private set; }

        public static IEnumerable<GameObject> GameObjects { get { return Objects.ToList(); } }

        private static bool buildingAsset;

        /// <summary>
        /// While an asset is built, its scripts get blanks only for the engine's types: an asset
        /// holds no references to the scripts of a scene.
        /// </summary>
        internal static bool BuildingAsset { get { return buildingAsset; } }

        /// <summary>
        /// Builds an asset, such as a prefab: its objects stay out of the scene and none of its
        /// scripts run until Instantiate copies it into the scene.
        /// </summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            buildingAsset = true;
            try
            {
                return build();
            }
            finally
            {
                buildingAsset = false;
            }
        }

        internal static void Add(GameObject go)
        {
            if (buildingAsset)
                return;
            if (!Objects.Contains(go))
                Objects.Add(go);
            foreach (var mono in go.components.OfType<MonoBehaviour>())
                Added(mono);
        }

        internal static void Remove(GameObject go)
        {
            Objects.Remove(go);
        }

        internal static void Added(Component component)
        {
            var mono = component as MonoBehaviour;
            if (mono == null || mono.awoken || !mono.gameObject.activeInHierarchy || !Objects.Contains(mono.gameObject))
                return;
            if (loading != null)
                loading.Add(mono);
            else
                Wake(mono);
        }

        private static void Wake(MonoBehaviour mono)
        {
            if (mono.awoken || mono.destroyed || !mono.gameObject.activeInHierarchy)
                return;
            mono.awoken = true;
            Call(mono, "Awake");
            if (mono.enabled && !mono.enabledCalled)
            {
                mono.enabledCalled = true;
                Call(mono, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go)
        {
            foreach (var mono in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mono.gameObject.activeInHierarchy)
                    Added(mono);
                if (!mono.gameObject.activeInHierarchy && mono.enabledCalled)
                {
                    mono.enabledCalled = false;
                    mono.coroutines.Clear();
                    Call(mono, "OnDisable");
                }
                else if (mono.gameObject.activeInHierarchy && mono.awoken && !mono.enabledCalled && mono.enabled)
                {
                    mono.enabledCalled = true;
                    Call(mono, "OnEnable");
                }
            }
        }

        /// <summary>
        /// Calls a message such as "Update" on the script, the way Unity does: the most derived
        /// method of that name with no parameters, public or not. An exception is logged, not thrown.
        /// </summary>
        public static void Call(MonoBehaviour mono, string message)
        {
            var key = new KeyValuePair<Type, string>(mono.GetType(), message);
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (var type = mono.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null)
                return;
            try
            {
                var result = method.Invoke(mono, null);
                if (result is IEnumerator)
                    mono.StartCoroutine((IEnumerator)result);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
        }

        public static void LoadScene(string name)
        {
            sceneToLoad = name;
        }

        private static readonly List<(Object owner, FieldInfo field, Object blank)> blanks = new List<(Object owner, FieldInfo field, Object blank)>();

        internal static void NoteBlank(Object owner, FieldInfo field, Object blank)
        {
            if (loading == null)
                return;
            blanks.Add((owner, field, blank));
        }

        /// <summary>
        /// Drops the blank objects of a new scene that its builder replaced by wired ones.
        /// </summary>
        private static void DropReplacedBlanks()
        {
            foreach (var (owner, field, blank) in blanks)
                if (!ReferenceEquals(field.GetValue(owner), blank))
                    Object.Destroy(blank is Component ? ((Component)blank).gameObject : blank);
            blanks.Clear();
        }

        private static void Load(string name)
        {
            foreach (var go in Objects.Where(g => g.transform.parent == null && !g.keep).ToList())
                Object.Destroy(go);
            SceneName = name;
            loading = new List<MonoBehaviour>();
            try
            {
                if (SceneBuilder != null)
                    SceneBuilder(name);
            }
            finally
            {
                DropReplacedBlanks();
                var woken = loading;
                loading = null;
                foreach (var mono in woken)
                    Wake(mono);
            }
        }

        public static void Click(Vector2 position)
        {
            Input.mousePosition = new Vector3(position.x, Screen.height - position.y, 0);
            Input.Click(0);
            events.Enqueue(new Event { type = EventType.MouseDown, mousePosition = position, button = 0 });
            events.Enqueue(new Event { type = EventType.MouseUp, mousePosition = position, button = 0 });
        }

        public static void Key(KeyCode key)
        {
            Input.Press(key);
            events.Enqueue(new Event { type = EventType.KeyDown, keyCode = key });
        }

        /// <summary>
        /// Types text into the IMGUI text control that has the keyboard focus.
        /// </summary>
        public static void Type(string text)
        {
            GUI.typed = text;
        }

        /// <summary>
        /// Runs one frame of deltaTime seconds.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            if (SynchronizationContext.Current != context)
                SynchronizationContext.SetSynchronizationContext(context);
            if (sceneToLoad != null)
            {
                var name = sceneToLoad;
                sceneToLoad = null;
                Load(name);
            }
            Time.Advance(deltaTime);
            context.Run();
            var scripts = Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mono in scripts.Where(m => !m.started && m.awoken && m.isActiveAndEnabled))
            {
                mono.started = true;
                Call(mono, "Start");
            }
            foreach (var mono in Live(scripts))
                Call(mono, "Update");
            foreach (var mono in Live(scripts))
            {
                foreach (var coroutine in mono.coroutines.ToList())
                    if (coroutine.Due())
                        coroutine.Step(mono);
                foreach (var invoke in mono.invokes.Where(i => i.Key <= Time.time).ToList())
                {
                    mono.invokes.Remove(invoke);
                    Call(mono, invoke.Value);
                }
            }
            foreach (var mono in Live(scripts))
                Call(mono, "LateUpdate");
            Gui(scripts);
            Input.EndFrame();
            GUI.typed = null;
        }

        private static IEnumerable<MonoBehaviour> Live(List<MonoBehaviour> scripts)
        {
            return scripts.Where(m => !m.destroyed && m.started && m.isActiveAndEnabled);
        }

        private static void Gui(List<MonoBehaviour> scripts)
        {
            var passes = events.ToList();
            events.Clear();
            // Unity also sends a Layout event before each input event. Here Layout comes once per
            // frame, after all the queued input events.
            passes.Add(new Event { type = EventType.Layout });
            passes.Add(new Event { type = EventType.Repaint });
            foreach (var pass in passes)
            {
                if (pass.type == EventType.Repaint)
                    Drawn.Clear();
                var order = Live(scripts).Where(m => m.GetType().GetMethod("OnGUI", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null).ToList();
                // Input goes to the topmost (lowest depth) first; painting runs from the back.
                order = pass.type == EventType.Repaint
                    ? order.OrderByDescending(m => GUI.DepthOf(m)).ToList()
                    : order.OrderBy(m => GUI.DepthOf(m)).ToList();
                foreach (var mono in order)
                {
                    if (mono.destroyed || !mono.isActiveAndEnabled)
                        continue;
                    GUI.Begin(mono, pass);
                    Call(mono, "OnGUI");
                    GUI.End();
                }
            }
        }

        private class FrameContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> posted = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public void Run()
            {
                KeyValuePair<SendOrPostCallback, object> item;
                while (posted.TryDequeue(out item))
                {
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        private object waiting;
        internal bool done;

        internal Coroutine(IEnumerator routine)
        {
            routines.Push(routine);
        }

        internal bool Due()
        {
            var seconds = waiting as WaitForSeconds;
            if (seconds != null)
                return Time.time >= seconds.until;
            var nested = waiting as Coroutine;
            if (nested != null)
                return nested.done;
            var www = waiting as WWW;
            if (www != null)
                return www.isDone;
            return true;
        }

        internal void Step(MonoBehaviour owner)
        {
            waiting = null;
            while (routines.Count > 0)
            {
                var routine = routines.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    more = false;
                }
                if (!more)
                {
                    routines.Pop();
                    continue;
                }
                var current = routine.Current;
                if (current is IEnumerator)
                {
                    routines.Push((IEnumerator)current);
                    continue;
                }
                var seconds = current as WaitForSeconds;
                if (seconds != null)
                    seconds.until = Time.time + seconds.seconds;
                waiting = current;
                if (waiting is Coroutine && ((Coroutine)waiting).done)
                    continue;
                return;
            }
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Due treats this as always ready, so a routine that yields it resumes in the next frame's
    /// coroutine pass, after Update. Unity instead resumes it at the end of the same frame, after
    /// rendering.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}

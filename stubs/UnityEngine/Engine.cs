// Stand-in for the Unity engine's player loop: scene objects, the script lifecycle, frames,
// coroutines, Invoke, SendMessage and object cloning. The start drives it through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame in this stub advances game time by exactly 1/60 s regardless of real time,
        /// while Unity's deltaTime follows the real frame duration.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int suspended;

        /// <summary>True while the start builds a scene: nothing wakes until EndLoad.</summary>
        public static bool Loading { get; private set; }

        /// <summary>Called at the start of every frame, before the scripts run.</summary>
        public static event Action BeforeFrame;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float repeat;
        }

        public static void Reset()
        {
            all.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            nextFrame.Clear();
            BeforeFrame = null;
            Loading = false;
            QuitRequested = false;
            suspended = 0;
            Time.Reset();
            Input.mousePosition = Vector3.zero;
            Event.current = new Event();
            Resources.Clear();
            PlayerPrefs.Reset();
            UnityEngine.EventSystems.EventSystem.current = null;
        }

        public static void BeginLoad() { Loading = true; }

        /// <summary>Ends a scene load: Awake and OnEnable of the active objects, in creation order.</summary>
        public static void EndLoad()
        {
            Loading = false;
            foreach (GameObject go in new List<GameObject>(all))
            {
                if (go.activeInHierarchy) WakeOne(go);
            }
        }

        /// <summary>Runs an action at the start of the next frame.</summary>
        public static void NextFrame(Action action) { nextFrame.Add(action); }

        public static IEnumerable<GameObject> SceneObjects { get { return all; } }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            List<Action> actions = new List<Action>(nextFrame);
            nextFrame.Clear();
            foreach (Action a in actions) Guard(a);
            if (BeforeFrame != null) BeforeFrame();

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.started && mb.awoken && mb.enableCalled && Object.Alive(mb) && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    object result = Call(mb, "Start", null);
                    if (result is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }
            // Physics steps once a frame by that frame's deltaTime; Unity steps it at the fixed
            // timestep, 0.02 s by default, zero or more times per frame.
            if (Time.deltaTime > 0) Physics.Step(Time.deltaTime);
            foreach (MonoBehaviour mb in Behaviours())
            {
                // This loop calls only Start and Update by name and never LateUpdate, which Unity
                // calls after every Update.
                if (mb.started && Object.Alive(mb) && mb.isActiveAndEnabled) Call(mb, "Update", null);
            }
            RunInvokes();
            RunCoroutines();
            RunDestroys();
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
            }
            return list;
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- objects ----

        internal static void Register(GameObject go) { all.Add(go); }

        internal static Component Attach(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            c.Attached();
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c = Attach(go, type);
            if (c is MonoBehaviour mb && CanWake(go)) WakeBehaviour(mb);
            return c;
        }

        static bool CanWake(GameObject go) { return !Loading && suspended == 0 && !go.isPrefab && go.activeInHierarchy; }

        /// <summary>Takes an object and its children out of the scene: a prefab for Resources.</summary>
        internal static void MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            all.Remove(go);
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
        }

        static void WakeOne(GameObject go)
        {
            foreach (Component c in new List<Component>(go.components))
            {
                if (c is MonoBehaviour mb && go.activeInHierarchy) WakeBehaviour(mb);
            }
        }

        static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            WakeOne(go);
            foreach (Transform child in new List<Transform>(go.transform.children)) Wake(child.gameObject);
        }

        static void WakeBehaviour(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable", null);
            }
        }

        static void Sleep(GameObject go)
        {
            foreach (Component c in new List<Component>(go.components))
            {
                if (c is MonoBehaviour mb && mb.enableCalled)
                {
                    mb.enableCalled = false;
                    Call(mb, "OnDisable", null);
                }
            }
            foreach (Transform child in new List<Transform>(go.transform.children))
            {
                if (child.gameObject.activeSelf) Sleep(child.gameObject);
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            bool was = go.activeInHierarchy;
            go.activeSelfFlag = value;
            ActivationChanged(go, was);
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive) { ActivationChanged(go, wasActive); }

        static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now && CanWake(go)) Wake(go);
            else if (was && !now) Sleep(go);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled && CanWake(mb.gameObject)) WakeBehaviour(mb);
            else if (!mb.enabled && mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable", null);
            }
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            suspended++;
            GameObject clone;
            try
            {
                clone = CloneTree(original, map, pairs);
                clone.name = original.name + "(Clone)";
                Func<object, object> remap = null;
                remap = v => Remap(v, map, remap);
                foreach (KeyValuePair<Component, Component> p in pairs)
                {
                    p.Key.CopyTo(p.Value, remap);
                    if (p.Key is Behaviour b) ((Behaviour)p.Value).enabled = b.enabled;
                }
                if (parent != null) clone.transform.SetParent(parent, false);
            }
            finally
            {
                suspended--;
            }
            if (CanWake(clone)) Wake(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject original, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = original.transform is RectTransform ? new GameObject(original.name, typeof(RectTransform)) : new GameObject(original.name);
            clone.tag = original.tag;
            clone.activeSelfFlag = original.activeSelfFlag;
            map[original] = clone;
            map[original.transform] = clone.transform;
            pairs.Add(new KeyValuePair<Component, Component>(original.transform, clone.transform));
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = Attach(clone, c.GetType());
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        static object Remap(object value, Dictionary<object, object> map, Func<object, object> remap)
        {
            if (value is Object o) return map.TryGetValue(o, out object m) ? m : value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(remap(array.GetValue(i)), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(remap(item));
                return copy;
            }
            return value;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!Object.Alive(obj)) return;
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeExact + delay));
        }

        /// <summary>True when the object is due to be destroyed at the end of this frame.</summary>
        internal static bool Doomed(Object obj) { return pendingDestroy.Exists(p => ReferenceEquals(p.Key, obj) && p.Value <= Time.timeExact + 1e-6); }

        static void RunDestroys()
        {
            List<KeyValuePair<Object, double>> due = pendingDestroy.FindAll(p => p.Value <= Time.timeExact + 1e-6);
            pendingDestroy.RemoveAll(p => p.Value <= Time.timeExact + 1e-6);
            foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Sleep(go);
                DestroyTree(go);
                Transform parent = go.transform.parent;
                if (parent != null) parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour mb)
                {
                    if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable", null); }
                    if (mb.awoken) Call(mb, "OnDestroy", null);
                }
                c.destroyed = true;
                c.owner.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in new List<Transform>(go.transform.children)) DestroyTree(child.gameObject);
            foreach (Component c in new List<Component>(go.components))
            {
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
                c.destroyed = true;
            }
            go.destroyed = true;
            all.Remove(go);
        }

        // ---- finding ----

        /// <summary>By name, or by path: "/A/B" from a root, "A/B" from any object named A.</summary>
        internal static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string path = name.TrimStart('/');
            int cut = path.IndexOf('/');
            string first = cut < 0 ? path : path.Substring(0, cut);
            foreach (GameObject go in all)
            {
                if (go.name != first || !go.activeInHierarchy || fromRoot && go.transform.parent != null) continue;
                if (cut < 0) return go;
                Transform t = go.transform.Find(path.Substring(cut + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        internal static List<GameObject> FindWithTag(string tag)
        {
            return all.FindAll(go => go.tag == tag && go.activeInHierarchy);
        }

        // ---- script methods ----

        public static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            if (methods.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
                }
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a script method by name, as Unity does; exceptions are logged.</summary>
        internal static object Call(MonoBehaviour mb, string name, object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args ?? new object[] { null });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Messages are not sent to inactive objects, as in Unity.</summary>
        internal static void SendMessage(GameObject go, string methodName, object value, bool requireReceiver)
        {
            if (!go.activeInHierarchy) return;
            bool received = false;
            foreach (Component c in new List<Component>(go.components))
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), methodName);
                if (m == null) continue;
                received = true;
                Call(mb, methodName, new object[] { value });
            }
            if (!received && requireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Calls OnGUI of every active script that has one (the start's input).</summary>
        public static void SendGUI()
        {
            // OnGUI runs here only when the start injects a pointer event; Unity calls it every
            // frame for layout and repaint events as well as for input.
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (Object.Alive(mb) && mb.isActiveAndEnabled && mb.awoken && FindMethod(mb.GetType(), "OnGUI") != null) Call(mb, "OnGUI", null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.gameObject.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object y = top.Current;
                co.waitFrame = Time.frameCount + 1;
                co.waitTime = 0;
                co.waitFor = null;
                if (y is WaitForSeconds w) co.waitTime = Time.timeExact + w.seconds;
                else if (y is Coroutine other) co.waitFor = other;
                else if (y is CustomYieldInstruction custom) co.waitFor = custom;
                else if (y is AsyncOperation op) co.waitFor = op;
                else if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.waitFrame) return false;
            if (co.waitTime > 0 && Time.timeExact + 1e-6 < co.waitTime) return false;
            if (co.waitFor is Coroutine other) return other.done;
            if (co.waitFor is CustomYieldInstruction custom) return !custom.keepWaiting;
            if (co.waitFor is AsyncOperation op) return op.isDone;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in new List<Coroutine>(coroutines))
            {
                if (co.done) continue;
                if (!Object.Alive(co.owner) || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Invoke ----

        internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, due = Time.timeExact + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target)
        {
            invokes.RemoveAll(e => e.target == (object)target);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in new List<InvokeEntry>(invokes))
            {
                if (!invokes.Contains(e)) continue;
                if (!Object.Alive(e.target)) { invokes.Remove(e); continue; }
                if (e.due > Time.timeExact + 1e-6) continue;
                if (e.repeat > 0) e.due += e.repeat; else invokes.Remove(e);
                Call(e.target, e.method, null);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitFrame;
        internal double waitTime;
        internal object waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only isDone is given; Unity's AsyncOperation also has progress, priority,
        /// allowSceneActivation and a completed event.
        /// </summary>
        public bool isDone { get; internal set; }
    }
}

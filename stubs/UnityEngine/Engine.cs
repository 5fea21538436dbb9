// Stand-in for the Unity engine (not Unity's code): the frame loop and its host controls (Engine),
// with Time, Input, Cursor, Application and Debug, as ../shared/STANDIN.md describes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal class InvokeCall
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public int frame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        internal static bool quitRequested;

        // Runs one frame in the order of ../shared/STANDIN.md.
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.unscaledDeltaTime = deltaTime;
            // Any step the host passes is used in full, while Unity caps deltaTime at
            // Time.maximumDeltaTime, a third of a second by default.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.NextFrame();

            foreach (Behaviour b in behaviours.ToArray())
            {
                if (Live(b) && b.enabled && !b.started)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
            }

            Physics.Step();
            SendAll("Update");
            RunInvokes();
            RunCoroutines();
            SendAll("LateUpdate");

            foreach (Object obj in destroyQueue.ToArray()) DestroyNow(obj);
            destroyQueue.Clear();
            SceneManager.LoadPending();
        }

        // Frames until that much unscaled time has passed, or Application.Quit was called.
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-3);
            for (int i = 0; i < frames && !quitRequested; i++) Frame(deltaTime);
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parentT == null) DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            quitRequested = false;
            Time.time = 0f;
            Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Input.Release();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            SceneManager.Reset();
            PlayerPrefs.Forget();
            AudioSource.playLog.Clear();
            Physics.Reset();
            Application.ResetQuitting();
        }

        // Takes go and its children out of the scene as an asset: no messages, not found, not unloaded.
        public static GameObject Prefab(GameObject go)
        {
            foreach (GameObject g in Subtree(go))
            {
                g.isAsset = true;
                objects.Remove(g);
            }
            return go;
        }

        internal static bool Live(Behaviour b) => !b.destroyed && b.awoken && !b.go.isAsset && b.go.activeInHierarchy;

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
            {
                foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
            }
            return list;
        }

        private static void SendAll(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (Live(b) && b.enabled && b.started) Send(b, message);
            }
        }

        // Calls a message by name, private ones too; an exception is logged, as Unity does.
        internal static object Send(Component target, string message, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), message, args.Length);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            }
            messageCache[(type, name)] = found;
            return found;
        }

        // Awake on first activation, then OnEnable.
        internal static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.go.activeInHierarchy) Send(b, "OnEnable");
        }

        // Applies a change to go's hierarchy and raises OnEnable/OnDisable where activeInHierarchy changed.
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            List<GameObject> tree = Subtree(go);
            bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject g = tree[i];
                bool now = g.activeInHierarchy;
                if (now == before[i] || g.isAsset || g.destroyed) continue;
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                {
                    if (now) Wake(b);
                    else if (b.awoken && b.enabled) Send(b, "OnDisable");
                }
                if (!now) StopCoroutines(g);
            }
        }

        private static void StopCoroutines(GameObject go)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner.go == go) c.stopped = true;
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!(obj is null) && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.awoken && b.enabled && Live(b)) Send(b, "OnDisable");
                if (c is Behaviour d && d.awoken) Send(d, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
                behaviours.Remove(c as Behaviour);
                return;
            }
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            List<GameObject> tree = Subtree(go);
            foreach (GameObject g in tree)
            {
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                {
                    if (!b.destroyed && b.awoken && b.enabled && Live(b)) Send(b, "OnDisable");
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                {
                    if (!b.destroyed && b.awoken && !g.isAsset) Send(b, "OnDestroy");
                }
            }
            foreach (GameObject g in tree)
            {
                StopCoroutines(g);
                foreach (Component comp in g.components) comp.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
                behaviours.RemoveAll(b => b.go == g);
            }
            if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
        }

        // ---- Coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                // A coroutine that waited on this one resumes in the same frame, as in Unity.
                foreach (Coroutine w in coroutines.ToArray())
                {
                    if (w.waitFor == c && !w.stopped && !w.done) Step(w);
                }
                return;
            }
            object current = c.routine.Current;
            if (current is IEnumerator nested) current = StartCoroutine(c.owner, nested);
            c.waitFor = current;
            c.yieldFrame = Time.frameCount;
            if (current is WaitForSeconds wait) c.resumeTime = Time.time + wait.seconds;
        }

        private static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.yieldFrame) return false;
            switch (c.waitFor)
            {
                case WaitForSeconds _: return Time.time >= c.resumeTime - 1e-5f;
                case WaitUntil until: return until.predicate();
                case Coroutine inner: return inner.done;
                default: return true;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.stopped || c.owner.destroyed) coroutines.Remove(c);
                else if (!c.done && coroutines.Contains(c) && Ready(c)) Step(c);
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (call.frame >= Time.frameCount || Time.time < call.time - 1e-5f) continue;
                invokes.Remove(call);
                if (!call.target.destroyed) Send(call.target, call.method);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool placeInWorld, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyStructure(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            if (placeInWorld)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            foreach (GameObject g in Subtree(root))
            {
                g.isAsset = false;
                objects.Add(g);
            }
            foreach (GameObject g in Subtree(root))
            {
                if (!g.activeInHierarchy) continue;
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray()) Wake(b);
            }
            return map[original];
        }

        // Builds the copy's objects and components without messages (as an asset until done).
        private static GameObject CopyStructure(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag };
            objects.Remove(copy);
            copy.isAsset = true;
            copy.activeSelfFlag = source.activeSelfFlag;
            if (source.transform is RectTransform) copy.MakeRect();
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                if (cc is Behaviour b) behaviours.Add(b);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyStructure(child.gameObject, map);
                childCopy.transform.parentT = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        // Copies the fields Unity would serialize: the stand-in's own, and the scripts' public ones.
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // Script fields are copied only when public; Unity's Instantiate also copies
                    // private fields marked SerializeField, which here keep the new component's
                    // initial values.
                    if (!engineType && !f.IsPublic) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        // What Unity's loading gives a script's public fields: no null strings, arrays, lists, events
        // or serializable objects.
        internal static void Deserialize(object target, int depth = 0)
        {
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Engine).Assembly && t != typeof(object); t = t.BaseType)
            {
                // Only public fields get loading defaults here; in Unity private fields marked
                // SerializeField also come back as empty strings, arrays and lists rather than
                // null.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    object value = Serialized(f.GetValue(target), f.FieldType, depth);
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        private static object Serialized(object value, Type type, int depth)
        {
            if (depth > 7 || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)) return value;
            if (type == typeof(string)) return value ?? "";
            if (type.IsArray)
            {
                Array array = (Array)value ?? Array.CreateInstance(type.GetElementType(), 0);
                for (int i = 0; i < array.Length; i++) array.SetValue(Serialized(array.GetValue(i), type.GetElementType(), depth + 1), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return value ?? Activator.CreateInstance(type);
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type)) return value ?? Activator.CreateInstance(type);
            if (type.IsPrimitive || type.IsEnum || type.Assembly == typeof(object).Assembly || type.Assembly == typeof(Engine).Assembly) return value;
            if (!type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            value ??= Activator.CreateInstance(type, true);
            Deserialize(value, depth + 1);
            return value;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Events.UnityEventBase e) return e.Clone();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            // Other library types, such as a Dictionary, are returned as they are, so the clone's
            // field points at the original's object; Unity does not serialize such fields, and its
            // clone keeps the value its own field initializer gave.
            if (t.Assembly == typeof(object).Assembly) return value;
            if (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>
    /// Holds only these keys, numbered from zero in this order, while Unity's KeyCode has many more
    /// with fixed values, such as Tab at 9 and A at 97, so casts from numbers give other keys here.
    /// </summary>
    public enum KeyCode
    {
        Tab, Escape, Space, LeftShift, LeftControl,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> downKeys = new HashSet<KeyCode>();
        private static readonly HashSet<int> heldButtons = new HashSet<int>();
        private static HashSet<int> pressedButtons = new HashSet<int>();
        private static HashSet<int> downButtons = new HashSet<int>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // Host controls: what the player presses.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && heldKeys.Add(key)) pressedKeys.Add(key);
            if (!down) heldKeys.Remove(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (down && heldButtons.Add(button)) pressedButtons.Add(button);
            if (!down) heldButtons.Remove(button);
        }

        public static void SetAxis(string axis, float value) => axes[axis] = value;

        internal static void NextFrame()
        {
            downKeys = pressedKeys;
            pressedKeys = new HashSet<KeyCode>();
            downButtons = pressedButtons;
            pressedButtons = new HashSet<int>();
        }

        internal static void Release()
        {
            heldKeys.Clear();
            pressedKeys.Clear();
            downKeys.Clear();
            heldButtons.Clear();
            pressedButtons.Clear();
            downButtons.Clear();
            axes.Clear();
        }

        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downKeys.Contains(key);
        public static bool GetMouseButton(int button) => heldButtons.Contains(button);
        public static bool GetMouseButtonDown(int button) => downButtons.Contains(button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        /// <summary>
        /// Both return the host's value exactly as set; in Unity GetAxis eases toward key input
        /// over several frames, and only GetAxisRaw gives it directly.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Nothing shuts down here: Quit only sets the flag that stops Engine.Run and raises
        /// quitting, while a Unity player closes.
        /// </summary>
        public static void Quit()
        {
            Engine.quitRequested = true;
            quitting?.Invoke();
        }

        internal static void ResetQuitting() => quitting = null;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
}

// Stand-in for the Unity engine's object model (UnityEngine): objects, components, the message
// lifecycle, coroutines, finding, Instantiate and Destroy. Not the engine: it holds only the members
// the game's scripts and the host call. StandIn.Engine is the host's side (scenes and frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        [NonSerialized] internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Active(Engine.objects).OfType<T>().ToArray();

        public static void DontDestroyOnLoad(Object o) => (o as GameObject ?? (o as Component)?.gameObject).kept = true;

        public static void Destroy(Object o)
        {
            if (IsNull(o)) return;
            if (o is GameObject g)
            {
                if (g.inScene && g.activeInHierarchy) Engine.Sleep(g.ActiveTree());
                g.transform.parent = null;
                // The object is gone at once: it leaves Engine.objects and compares equal to null
                // immediately. Unity's Destroy waits until after the current Update loop.
                foreach (var d in g.Tree()) { d.destroyed = true; d.components.ForEach(c => c.destroyed = true); Engine.objects.Remove(d); }
            }
            else if (o is Component c)
            {
                if (c.gameObject.inScene && c.gameObject.activeInHierarchy) Engine.Sleep(new List<Component> { c });
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        /// <summary>
        /// Copies the whole hierarchy with every component's serialized fields; references into the
        /// copied hierarchy (also inside arrays and lists) point at the copies.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var root = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var gos = root.Tree();
            foreach (var g in gos)
            {
                map[g] = RuntimeHelpers.GetUninitializedObject(g.GetType());
                foreach (var c in g.components) map[c] = RuntimeHelpers.GetUninitializedObject(c.GetType());
            }
            foreach (var (from, to) in map)
                for (var t = from.GetType(); t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Engine.Members))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(to, Remap(f.GetValue(from), map));
            var copy = (GameObject)map[root];
            copy.transform._parent = null;
            copy.name = root.name + "(Clone)";
            foreach (GameObject g in gos.Select(g => map[g])) { g.inScene = true; Engine.objects.Add(g); }
            if (!Engine.loading) Engine.Wake(copy.ActiveTree());
            return (T)map[original];
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
            if (v is Array a && !a.GetType().GetElementType().IsValueType)
            {
                var b = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
                return b;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) n.Add(Remap(e, map));
                return n;
            }
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        public Transform transform;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool inScene, kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            inScene = true;
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (inScene && !Engine.loading && activeInHierarchy) Engine.Wake(new List<Component> { c });
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            (includeInactive ? Tree().SelectMany(g => g.components) : ActiveTree()).OfType<T>().ToArray();
        public bool CompareTag(string t) => tag == t;

        /// <summary>Activating gives Awake (once) and OnEnable; deactivating gives OnDisable and stops coroutines.</summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var was = activeInHierarchy ? ActiveTree() : null;
            activeSelf = value;
            if (!inScene || Engine.loading) return;
            if (value && activeInHierarchy) Engine.Wake(ActiveTree());
            if (!value && was != null) Engine.Sleep(was);
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool found = false;
            foreach (var c in components.ToList())
                found |= Engine.Call(c, methodName, value);
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        /// <summary>
        /// Matches the whole name only, with no '/' path, which Unity's GameObject.Find also
        /// accepts.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        internal List<GameObject> Tree() =>
            new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree())).ToList();
        internal List<Component> ActiveTree() => Engine.Active(Tree());
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        [NonSerialized] internal bool awoken, started;

        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; refused on an inactive object, as in Unity.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            Engine.Step(co);
            return co;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float until;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Vector3 _euler;
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 eulerAngles { get => _euler; set => _euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        public Quaternion rotation => Quaternion.Euler(_euler);

        // Positions are world positions: children do not follow their parent.
        public Transform parent
        {
            get => _parent;
            set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
        }

        /// <summary>
        /// Looks only at direct children and takes no '/' path, unlike Unity's Transform.Find.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        /// <summary>
        /// Adds the angles to the stored euler angles. Unity's Rotate composes a rotation in local
        /// space, which matches this only for turns about a single axis.
        /// </summary>
        public void Rotate(float x, float y, float z) => eulerAngles = _euler + new Vector3(x, y, z);
        public void Rotate(Vector3 e) => Rotate(e.x, e.y, e.z);

        /// <summary>Turns so that +z faces the target: yaw from x and z, pitch from y.</summary>
        public void LookAt(Transform target)
        {
            var d = target.position - position;
            double yaw = Math.Atan2(d.x, d.z), pitch = -Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z));
            eulerAngles = new Vector3((float)(pitch * 180 / Math.PI), (float)(yaw * 180 / Math.PI), 0);
        }

        static float Wrap(float a) => ((a % 360) + 360) % 360;
    }
}

namespace StandIn
{
    using UnityEngine;

    /// <summary>The host's side of the engine stand-in: scenes, the frame loop and the project's settings.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loading;
        internal static int frameCount, pendingScene = -1;
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysPressed = new HashSet<KeyCode>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static Dictionary<(Type, string), MethodInfo> methods = new();

        /// <summary>Builds scene i (SceneManager's build index i).</summary>
        public static Action<int> BuildScene;
        /// <summary>The project's layers by name (its settings); "Default" is 0.</summary>
        public static Dictionary<string, int> Layers = new Dictionary<string, int> { ["Default"] = 0 };
        public static bool QuitRequested;
        public static int Scene { get; private set; } = -1;

        /// <summary>A new run: every object, coroutine, preference and setting of the last run is gone.</summary>
        public static void Reset()
        {
            objects.ToList().ForEach(Object.Destroy);
            coroutines.Clear(); prefabs.Clear(); keysDown.Clear(); keysPressed.Clear();
            PlayerPrefs.values.Clear();
            Time.time = 0; Time.timeScale = 1;
            frameCount = 0; pendingScene = -1; Scene = -1; QuitRequested = false;
        }

        /// <summary>Registers a built object as a Resources prefab: it leaves the scene and never runs.</summary>
        public static void AddPrefab(GameObject prefab)
        {
            foreach (var g in prefab.Tree()) { g.inScene = false; objects.Remove(g); }
            prefabs[prefab.name] = prefab;
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, builds scene i and wakes it.</summary>
        public static void LoadScene(int i)
        {
            objects.Where(g => !g.kept && g.transform.parent == null).ToList().ForEach(Object.Destroy);
            var before = objects.ToList();
            loading = true;
            BuildScene(i);
            loading = false;
            Scene = i;
            Wake(Active(objects.Except(before)));
        }

        public static void Press(KeyCode k) => keysPressed.Add(k);

        /// <summary>One frame: Start where due, Update, then waiting coroutines, then a requested scene load.</summary>
        public static void Frame()
        {
            frameCount++;
            // Every frame lasts exactly FrameTime of game time times timeScale, unlike Unity,
            // where deltaTime is the measured frame time.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            keysDown = keysPressed; keysPressed = new HashSet<KeyCode>();
            var comps = Active(objects);
            foreach (var c in comps)
                if (!c.started && Live(c)) { c.started = true; Call(c, "Start"); }
            foreach (var c in comps)
                if (c.started && Live(c)) Call(c, "Update");
            foreach (var co in coroutines.ToList())
                if (coroutines.Contains(co) && Ready(co)) { coroutines.Remove(co); Step(co); }
            keysDown.Clear();
            if (pendingScene >= 0) { var i = pendingScene; pendingScene = -1; LoadScene(i); }
        }

        /// <summary>The components of those objects that are active in the hierarchy.</summary>
        internal static List<Component> Active(IEnumerable<GameObject> gos) => gos.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();

        static bool Enabled(Component c) => (c as Behaviour)?.enabled != false;
        static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy && Enabled(c);

        static bool Ready(Coroutine co) => co.routine.Current switch
        {
            null => frameCount > co.frame,
            WaitForSeconds _ => Time.time >= co.until - 1e-4f,
            WWW w => w.isDone,
            _ => true
        };

        internal static void Step(Coroutine co)
        {
            if (!co.routine.MoveNext() || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) return;
            co.frame = frameCount;
            if (co.routine.Current is WaitForSeconds w) co.until = Time.time + w.seconds;
            coroutines.Add(co);
        }

        internal static void Wake(List<Component> comps)
        {
            foreach (var c in comps)
                if (!c.awoken && !c.destroyed) { c.awoken = true; Call(c, "Awake"); }
            foreach (var c in comps)
                if (!c.destroyed && Enabled(c)) Call(c, "OnEnable");
        }

        internal static void Sleep(List<Component> comps)
        {
            foreach (var c in comps)
            {
                if (c.awoken && Enabled(c)) Call(c, "OnDisable");
                coroutines.RemoveAll(co => co.owner == (object)c);
            }
        }

        /// <summary>Calls a message found by name, at any access level, as Unity does.</summary>
        internal static bool Call(Component c, string name, object arg = null)
        {
            var key = (c.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(name, Members);
                methods[key] = m;
            }
            if (m == null || c.destroyed) return false;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
            return true;
        }
    }
}

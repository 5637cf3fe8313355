// Stand-in for the Unity engine (UnityEngine, Unity 5 era API): objects, components, scenes and the
// frame loop. Unity is not served by any registry and is not rebuilt here; this plain replacement
// holds only what the game's scripts and the console host in example/ call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Alive(Object o) => !(o is null) && !o.destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => Alive(a) && Alive(b) ? ReferenceEquals(a, b) : !Alive(a) && !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => name;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj)) Engine.destroys.Add((obj, Engine.time + t));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (Alive(target)) Engine.kept.Add(target is Component c ? c.gameObject : target);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = ((GameObject)original).Copy(map);
            // References between the copied parts point at the copies, as in Unity.
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object to)) f.SetValue(c, to);
            copy.name += "(Clone)";
            copy.transform.position = position;
            Engine.roots.Add(copy);
            foreach (Component c in map.Values.OfType<Component>().ToList()) Engine.Send(c, "Awake");
            return copy;
        }

        public static Object FindObjectOfType(Type type) => Engine.Components().FirstOrDefault(type.IsInstanceOfType);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        // An inactive object and its children are neither found nor sent messages, as in Unity.
        internal bool activeSelf = true;
        internal List<Component> components = new List<Component>();

        public GameObject gameObject => this;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.roots.Add(this);
            foreach (Type t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type));
            if (Engine.InScene(this)) Engine.Send(c, "Awake");
            return c;
        }

        // Public strings start empty and public arrays start with no elements, as Unity's serialiser leaves them.
        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(c) == null && f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.GetValue(c) == null && f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            return c;
        }

        // As in Unity, a destroyed object can't be asked for its components.
        public T GetComponent<T>() => destroyed ? throw new MissingReferenceException("The object of type 'GameObject' has been destroyed") : components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var go = (GameObject)MemberwiseClone();
            go.components = new List<Component>();
            map[this] = go;
            foreach (Component c in components) map[c] = c.CopyTo(go);
            go.transform = (Transform)map[transform];
            foreach (Transform child in transform.children)
            {
                Transform t = child.gameObject.Copy(map).transform;
                t.parent = go.transform;
                t.localPosition = child.localPosition;
            }
            return go;
        }

        public static GameObject Find(string name) => Engine.Objects().FirstOrDefault(g => g.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects().FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects().Where(g => g.tag == tag).ToArray();
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;

        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component CopyTo(GameObject go)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = go;
            c.started = false;
            go.components.Add(c);
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>Position only: the stand-in has no rotation or scale, so forward is always +z.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform is null ? value : value - parentTransform.position;
        }

        public Vector3 forward => Vector3.forward;

        // Setting the parent keeps the world position, as in Unity.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                if (parentTransform is null) Engine.roots.Remove(gameObject); else parentTransform.children.Remove(this);
                parentTransform = value;
                if (value is null) Engine.roots.Add(gameObject); else value.children.Add(this);
                position = p;
            }
        }

        internal override Component CopyTo(GameObject go)
        {
            var t = (Transform)base.CopyTo(go);
            t.parentTransform = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    /// <summary>
    /// The engine's frame loop. The host calls Frame once a frame: Start for new components,
    /// FixedUpdate and a physics step for each 0.02 s that is due, Update, then the due Destroys and a
    /// pending LoadLevel.
    /// </summary>
    public static class Engine
    {
        public const float step = 0.02f;
        public static float time, fixedTime;
        // A frame lasts one physics step unless set otherwise; as in Unity, a frame may then run none
        // or several.
        public static float frameTime = step;
        // Builds the named scene; set by the host.
        public static Action<string> sceneBuilder;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        internal static readonly HashSet<Object> kept = new HashSet<Object>();
        internal static string pendingLevel;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static IEnumerable<GameObject> Objects() => roots.ToList().SelectMany(Tree).Where(g => !g.destroyed && Active(g));
        static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        static bool Active(GameObject g) => g.activeSelf && (g.transform.parent is null || Active(g.transform.parent.gameObject));
        public static List<Component> Components() => Objects().SelectMany(g => g.components).ToList();

        internal static bool InScene(GameObject g)
        {
            while (!(g.transform.parent is null)) g = g.transform.parent.gameObject;
            return roots.Contains(g);
        }

        /// <summary>A method found as Unity finds messages: by name, on the most derived class first, at any access level.</summary>
        public static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            return methods[(type, name, argc)] = m;
        }

        /// <summary>Calls the message if the component has it. An exception is logged and the loop goes on, as in Unity.</summary>
        public static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message, args.Length);
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e)
            {
                Exception inner = e;
                while (inner is TargetInvocationException) inner = inner.InnerException;
                Debug.Log(inner.GetType().Name + " in " + c.GetType().Name + "." + message + ": " + inner.Message);
            }
        }

        internal static void SendAll(GameObject g, string message, object arg)
        {
            foreach (Component c in g.components.ToList()) Send(c, message, arg);
        }

        public static void Frame()
        {
            // What the host's input asked for between frames is carried out first, as at the end of
            // the frame before.
            EndOfFrame();
            List<Component> fresh;
            while ((fresh = Components().Where(c => !c.started).ToList()).Count > 0)
                foreach (Component c in fresh) { c.started = true; Send(c, "Start"); }
            for (; fixedTime <= time + 0.001f; fixedTime += step)
            {
                foreach (Component c in Components()) Send(c, "FixedUpdate");
                Physics.Step();
            }
            foreach (Component c in Components()) Send(c, "Update");
            time += frameTime;
            Input.EndFrame();
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            foreach (var d in destroys.Where(d => d.due <= time + 0.001f).ToList())
            {
                destroys.Remove(d);
                Remove(d.obj);
            }
            if (pendingLevel != null) LoadScene(pendingLevel);
        }

        /// <summary>Every object not kept by DontDestroyOnLoad goes, then the host builds the named scene.</summary>
        public static void LoadScene(string name)
        {
            pendingLevel = null;
            foreach (GameObject g in roots.Where(g => !kept.Contains(g)).ToList()) Remove(g);
            Application.loadedLevelName = name;
            sceneBuilder(name);
        }

        public static void Reset()
        {
            roots.Clear();
            destroys.Clear();
            kept.Clear();
            pendingLevel = null;
            time = fixedTime = 0;
            frameTime = step;
            Application.isQuitting = false;
            Physics.Reset();
            Input.Reset();
        }

        static void Remove(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var g = (GameObject)obj;
            foreach (GameObject x in Tree(g).ToList())
            {
                x.destroyed = true;
                x.components.ForEach(k => k.destroyed = true);
            }
            if (g.transform.parent is null) roots.Remove(g); else g.transform.parent.children.Remove(g.transform);
        }
    }

    public static class Application
    {
        public static string loadedLevelName = "";
        public static bool isQuitting;

        // Carried out at the end of the frame, as in Unity.
        public static void LoadLevel(string name) => Engine.pendingLevel = name;
        public static void Quit() => isQuitting = true;
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static Object Load(string path, Type systemTypeInstance) => prefabs.TryGetValue(path, out GameObject p) ? p : null;

        /// <summary>The host's side: a new, empty prefab under that path, kept outside the scene.</summary>
        public static GameObject Add(string path)
        {
            var prefab = new GameObject(path);
            Engine.roots.Remove(prefab);
            return prefabs[path] = prefab;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>The player's input for the current frame, set by the host.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly bool[] held = new bool[3], released = new bool[3];
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonUp(int button) => released[button];
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static void SetMouseButton(int button, bool down)
        {
            released[button] |= held[button] && !down;
            held[button] = down;
        }

        public static void PressKey(KeyCode key) => pressed.Add(key);

        internal static void EndFrame()
        {
            Array.Clear(released);
            pressed.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(held);
            mousePosition = Vector3.zero;
        }
    }
}

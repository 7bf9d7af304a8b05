// Stand-in for the Unity engine (UnityEngine core), not Unity itself: objects and components, the
// frame loop and coroutines, PlayerPrefs, Resources, textures and WWW do their work here so that the
// game's scripts run outside Unity. The renderer is not rebuilt: a Camera draws nothing. `Host` holds
// the few calls that Unity's player makes and the example host needs (scenes, frames, reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        // A component is named after its object, as in Unity.
        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Equals here is plain reference equality. Unity's Equals compares the way == does, so
        /// there a destroyed object also equals null.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        // Nothing unloads a scene here, so every object already outlives a load.
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, false); }

        /// <summary>
        /// Clones the whole hierarchy with its components. References that pointed inside the
        /// original point at the clones; runtime listeners of events are not copied.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(root, map);
            foreach (Object clone in map.Values.ToList())
                if (clone is Component c) Relink(c, map);
            // worldPositionStays is ignored. Positions here are plain fields and are not relative
            // to the parent, unlike Unity's hierarchical transforms.
            copy.transform.parentT = null;
            copy.transform.parent = parent;
            copy.name = root.name + "(Clone)";
            // Awake runs on every cloned behaviour, including those on inactive objects, and no
            // OnEnable follows. Unity calls Awake only once the object is active in the hierarchy.
            foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>().ToList()) Host.Call(b, "Awake");
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.activeSelf = original.activeSelf;
            copy.components.Clear();
            map[original] = copy;
            foreach (Component c in original.components)
            {
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // and Relink then remaps them all. Unity's Instantiate copies only serialized
                // fields.
                Component k = (Component)c.MemberwiseClone();
                if (k is MonoBehaviour b) b.started = false;
                map[c] = k;
                copy.components.Add(k);
            }
            copy.transform.children = new List<Transform>();
            foreach (Transform child in original.transform.children)
                copy.transform.children.Add(CloneTree(child.gameObject, map).transform);
            return copy;
        }

        static void Relink(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object clone)) f.SetValue(c, clone);
                    else if (v is Object[] array && f.FieldType.GetElementType() is Type element)
                    {
                        Array copy = Array.CreateInstance(element, array.Length);
                        for (int i = 0; i < array.Length; i++)
                            copy.SetValue(array[i] != null && map.TryGetValue(array[i], out Object e) ? e : array[i], i);
                        f.SetValue(c, copy);
                    }
                    else if (v is Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(v.GetType()));
                }
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool asset;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<RectTransform>();
            Host.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes. No OnEnable or OnDisable is called here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        /// <summary>
        /// Creates the component and calls its Awake.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            // Awake is called even when this object is inactive, where Unity waits until the
            // object becomes active.
            T c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            components.Add(c);
            Host.Call(c, "Awake");
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        /// <summary>
        /// Depth first, this object first, skipping objects that are not active themselves.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeSelf) return default;
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield now; the frames step it on from there.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.Run(routine); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform parent
        {
            get { return parentT; }
            set
            {
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
            }
        }
    }

    // Every object here carries a RectTransform, so UI objects answer GetComponent<RectTransform>().
    public class RectTransform : Transform { }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        public static Camera main
        {
            // The camera's enabled flag is not checked here, while Unity's Camera.main returns
            // only an enabled camera tagged MainCamera.
            get { return Host.Live.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        // The renderer is not rebuilt: the target texture stays blank.
        public void Render() { }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat { ARGB32 }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    /// <summary>
    /// Keeps real RGBA pixels: LoadImage decodes PNG/JPG, EncodeToPNG encodes.
    /// </summary>
    public class Texture2D : Texture
    {
        byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                pixels = image.Data;
                return true;
            }
            catch (Exception) { return false; }
        }

        public byte[] EncodeToPNG()
        {
            var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal Func<bool> ready;
        internal bool done;
    }

    /// <summary>
    /// The scene is built when the load is asked for, so it is done at once.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone = true;
    }

    /// <summary>
    /// Fetches an http(s) or file URL when created; the host waits for the answer.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string error;
        public byte[] bytes = new byte[0];

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("file:")) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                else
                {
                    HttpResponseMessage response = http.GetAsync(url).Result;
                    bytes = response.Content.ReadAsByteArrayAsync().Result;
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { error = (e.InnerException ?? e).Message; }
        }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }
        public void Dispose() { }
    }

    public static class Application
    {
        /// <summary>
        /// Assignable here, while Unity's persistentDataPath is read-only. GameTest sets it to a
        /// new folder for each test.
        /// </summary>
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static AsyncOperation LoadLevelAsync(string name)
        {
            scenes[name]();
            return new AsyncOperation();
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            // Nothing exits here: the flag only reports the request to the host, where Unity's
            // player would close.
            Host.QuitRequested = true;
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.json under persistentDataPath, read again when that path changes.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                // A change of persistentDataPath drops any unsaved values and reads that folder's
                // file instead. Unity's PlayerPrefs do not depend on persistentDataPath.
                if (loadedFrom != Application.persistentDataPath)
                {
                    loadedFrom = Application.persistentDataPath;
                    prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        public static string GetString(string key) { return Prefs.TryGetValue(key, out string v) ? v : ""; }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/NAME.json or .txt beside the program into a TextAsset; null when missing.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            // The requested type is ignored, and only a TextAsset from a .json or .txt file can
            // come back. Unity loads any asset kind and filters by the type.
            foreach (string extension in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file)) return new TextAsset { name = path, text = File.ReadAllText(file) };
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Mathf
    {
        public static float Min(float a, float b) { return a < b ? a : b; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>Host side: the key is down in the next frame.</summary>
        public static void Press(KeyCode key) { down.Add(key); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public override string ToString() { return $"({x:0.0}, {y:0.0}, {z:0.0})"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }

        /// <summary>
        /// Turns about the vertical axis, then tilts, with world up kept up.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            float yaw = MathF.Atan2(forward.x, forward.z) / 2;
            float pitch = MathF.Atan2(-forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)) / 2;
            return new Quaternion { w = MathF.Cos(yaw) * MathF.Cos(pitch), x = MathF.Cos(yaw) * MathF.Sin(pitch), y = MathF.Sin(yaw) * MathF.Cos(pitch), z = -MathF.Sin(yaw) * MathF.Sin(pitch) };
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Cross(u, v) * 2;
            return v + t * q.w + Cross(u, t);
        }

        static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public override string ToString() { return $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})"; }
    }

    /// <summary>
    /// Host side: what Unity's player does around the scripts. Scenes, frames, and a fresh start.
    /// </summary>
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        static List<Coroutine> running = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;
        static double time;
        public static bool QuitRequested;

        /// <summary>The objects of the scenes, prefabs left out.</summary>
        public static IEnumerable<GameObject> Live { get { return objects.Where(o => !o.asset); } }

        public static void RegisterScene(string name, Action build) { Application.scenes[name] = build; }
        public static void LoadScene(string name) { Application.scenes[name](); }

        /// <summary>Marks an object and its children as a prefab asset: outside the scene, not run.</summary>
        public static void Prefab(GameObject go)
        {
            go.asset = true;
            foreach (Transform child in go.transform.children) Prefab(child.gameObject);
        }

        /// <summary>A fresh start: every object destroyed, time, input and the SDK stand-ins cleared.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            running.Clear();
            frame = 0;
            time = Time.time = 0;
            QuitRequested = false;
            Input.down.Clear();
            ControlFreak2.CF2Input.down.Clear();
            MoPub.readyAt.Clear();
            MoPubManager.Clear();
            Advertisements.Advertisement.initialized = false;
        }

        /// <summary>
        /// One frame: Start once then Update on every enabled behaviour of an active object, then
        /// the coroutines, then the keys and buttons pressed for this frame are released.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frame++;
            time += deltaTime;
            Time.time = (float)time;
            Time.deltaTime = deltaTime;
            foreach (GameObject go in Live.ToList())
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (go.destroyed || !go.activeInHierarchy || !b.enabled) continue;
                    // Start runs just before this behaviour's own first Update, in between the
                    // Updates of others. Unity runs a frame's pending Starts before any Update of
                    // that frame.
                    if (!b.started)
                    {
                        b.started = true;
                        if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                    }
                    Call(b, "Update");
                }
            // Coroutines here belong to no behaviour. They keep stepping after their object is
            // deactivated or destroyed, and only Host.Reset clears them, while Unity stops them in
            // both cases.
            foreach (Coroutine co in running.ToList())
                if (!co.done && co.ready()) Step(co);
            running.RemoveAll(co => co.done);
            Input.down.Clear();
            ControlFreak2.CF2Input.down.Clear();
        }

        internal static Coroutine Run(IEnumerator routine)
        {
            Coroutine co = new Coroutine { routine = routine };
            Step(co);
            if (!co.done) running.Add(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            if (!co.routine.MoveNext())
            {
                co.done = true;
                return;
            }
            int yieldFrame = frame;
            double until = time + (co.routine.Current is WaitForSeconds w ? w.seconds - 1e-4 : 0);
            object current = co.routine.Current;
            if (current is Coroutine nested) co.ready = () => nested.done;
            else if (current is AsyncOperation op) co.ready = () => op.isDone;
            else if (current is WaitForSeconds) co.ready = () => time >= until;
            else if (current is WaitForEndOfFrame) co.ready = () => true;
            else co.ready = () => frame > yieldFrame;
        }

        internal static object Call(object target, string name)
        {
            if (!methods.TryGetValue((target.GetType(), name), out MethodInfo m))
            {
                for (Type t = target.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(target.GetType(), name)] = m;
            }
            return m?.Invoke(target, null);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToList()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
}

namespace UnityEngine.SceneManagement
{
    // Only named by `using` in the scripts; scenes load through Application.LoadLevelAsync.
    public static class SceneManager { }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled;
    }
}

// Stand-in for the Unity engine's core: objects, components, transforms, the frame loop, input, cameras and physics.
// Headless: nothing renders; Host runs the frames that Unity's player loop would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public enum Space { World, Self }
    public enum PrimitiveType { Cube, Plane }

    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objName = "";
        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name;
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => id;

        public static void Destroy(Object obj) { if (obj) Host.destroyQueue.Add(obj); }
        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            // The copy keeps the source's name, where Unity adds " (Clone)" to the name of the
            // instantiated root.
            GameObject clone = CloneObjects(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            clone.transform.SetParent(parent, false);
            return (T)map[original];
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            go.active = source.active;
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)go.transform;
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta; to.pivot = from.pivot;
            map[source] = go; map[from] = to;
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType(), false);
            foreach (var child in from.children.ToList())
                CloneObjects(child.gameObject, map).transform.SetParent(to, false);
            return go;
        }

        // Unity copies serialized fields (public or [SerializeField]); the engine's own types keep all their state.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engine = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        f.SetValue(to, Remap(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return !ReferenceEquals(o, null) && map.TryGetValue(o, out var m) ? m : value;
            if (value is UnityEventBase e) return e.Clone(d => d.Target is Object t && map.TryGetValue(t, out var mt) ? Delegate.CreateDelegate(d.GetType(), mt, d.Method) : d);
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Host.Scene().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset;
        /// <summary>
        /// Any string is accepted as a tag, while Unity throws for a tag that is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { go = this };
            components.Add(transform);
            Host.objects.Add(this);
        }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes here; Unity also sends OnDisable or OnEnable to the object's
        /// enabled behaviours.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);
        internal Component AddComponent(Type type, bool awake)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            // Awake runs at once even on an inactive object, where Unity defers it until the
            // object is first activated.
            if (awake) Host.Call(c, "Awake");
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.components.OfType<T>());
            foreach (var child in t.children) Collect(child, includeInactive, found);
        }

        /// <summary>
        /// Only an object whose whole name equals the argument is found, unlike Unity, which also
        /// reads a name with slashes as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.Scene().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Scene().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.material = new Material(Shader.Find("Standard"));
            if (type == PrimitiveType.Cube)
            {
                renderer.localBounds = new Bounds(Vector3.zero, Vector3.one);
                go.AddComponent<BoxCollider>();
            }
            else
            {
                renderer.localBounds = new Bounds(Vector3.zero, new Vector3(10, 0, 10));
                go.AddComponent<MeshCollider>();
            }
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        /// <summary>
        /// The routine runs even on an inactive object, where Unity refuses to start a coroutine
        /// and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this };
            if (c.Step()) Host.coroutines.Add(c);
            return c;
        }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float resumeAt;
        internal int stepFrame;
        internal bool Step()
        {
            stepFrame = Time.frameCount;
            if (!routine.MoveNext()) return false;
            // Only WaitForSeconds delays; any other yielded value, a Coroutine included, resumes
            // the routine on the next frame, where Unity waits for a yielded coroutine to finish.
            resumeAt = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get => parentTransform; set => SetParent(value); }
        /// <summary>
        /// Direct children only, matched on the exact name; Unity's Transform.Find also follows a
        /// slash-separated path.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentTransform != null) point = parentTransform.InverseTransformPoint(point);
            Vector3 p = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.World ? translation : rotation * translation;
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
    }

    // Every transform is a RectTransform: its anchoredPosition is the local x and y, its rect the sizeDelta round the pivot.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored: the screen point is read as a world point in the rectangle's
            // plane, as Unity does only for an overlay canvas, and true always comes back.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }

    public class Renderer : Component
    {
        Material mat;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => mat; set => mat = value; }
        // As in Unity, reading material gives this renderer its own copy while another renderer shares it.
        public Material material
        {
            get
            {
                if (mat != null && Object.FindObjectsOfType<Renderer>().Any(r => r != this && r.mat == mat)) mat = new Material(mat);
                return mat;
            }
            set => mat = value;
        }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer
    {
        public Bounds localBounds;
        public override Bounds bounds => Collider.WorldBox(transform, localBounds);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// A MeshCollider is tested as the box of its renderer's local bounds, not against the
        /// mesh's triangles as in Unity; without a MeshRenderer the box has no size and sits at the
        /// local origin.
        /// </summary>
        internal virtual Bounds LocalBox => GetComponent<MeshRenderer>()?.localBounds ?? default;
        internal static Bounds WorldBox(Transform t, Bounds local)
        {
            Bounds b = new Bounds(t.TransformPoint(local.min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z)));
            return b;
        }

        // Slab test in the collider's local space; the distance is measured in world space.
        internal bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default;
            Vector3 s = transform.lossyScale;
            if (s.x == 0 || s.y == 0 || s.z == 0) return false; // a collider scaled to nothing is not hit
            Bounds box = LocalBox;
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], min = box.min[i], max = box.max[i];
                if (Mathf.Abs(di) < 1e-9f)
                {
                    if (oi < min - 1e-5f || oi > max + 1e-5f) return false;
                    continue;
                }
                float t1 = (min - oi) / di, t2 = (max - oi) / di;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            // A ray that starts inside the box hits it at its own origin, with distance 0; Unity's
            // raycasts ignore a collider that contains the ray's origin.
            if (tMax < Mathf.Max(tMin, 0)) return false;
            Vector3 point = transform.TransformPoint(o + d * Mathf.Max(tMin, 0));
            hit = new RaycastHit { point = point, distance = (point - ray.origin).magnitude, collider = this };
            return true;
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        // As in Unity, a box added beside a mesh fits the mesh's bounds.
        void Awake() { if (GetComponent<MeshRenderer>() is MeshRenderer r) { center = r.localBounds.center; size = r.localBounds.size; } }
        internal override Bounds LocalBox => new Bounds(center, size);
    }
    public class MeshCollider : Collider { }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool any = false;
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.Intersect(ray, out var hit) && (!any || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    any = true;
                }
            return any;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Cameras start orthographic here, while a new Unity camera is perspective; aspect also
        /// always follows the screen, even with a targetTexture, whose size Unity would use.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f;
        public int targetDisplay;
        public RenderTexture targetTexture;
        public float aspect => (float)Screen.width / Screen.height;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        Vector2 HalfView(float depth)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
            return new Vector2(h * aspect, h);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 half = HalfView(p.z);
            var local = new Vector3((p.x / Screen.width * 2 - 1) * half.x, (p.y / Screen.height * 2 - 1) * half.y, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 half = HalfView(local.z);
            return new Vector3((local.x / half.x + 1) * 0.5f * Screen.width, (local.y / half.y + 1) * 0.5f * Screen.height, local.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
            return new Ray(transform.position, (ScreenToWorldPoint(new Vector3(p.x, p.y, 1)) - transform.position).normalized);
        }
    }

    public class Canvas : Behaviour { public int targetDisplay; }
    public class CanvasGroup : Behaviour { public float alpha = 1; }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Each frame advances time by a fixed sixtieth of a second, not by the measured time Unity
        /// reports.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None, Return, Escape, Space, UpArrow, DownArrow, LeftArrow, RightArrow, KeypadPlus, KeypadMinus, LeftShift, RightShift }

    // Input is state that the host and tests set; the edges (down, up) last one frame, an axis until it is set again.
    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// An axis that was never set reads 0, where Unity throws for an axis name not set up in
        /// its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static void SetMouseButton(int button, bool isHeld)
        {
            if (isHeld && !held[button]) down[button] = true;
            if (!isHeld && held[button]) up[button] = true;
            held[button] = isHeld;
        }
        public static void SetKey(KeyCode key, bool isHeld) { if (isHeld) keys.Add(key); else keys.Remove(key); }
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        internal static void EndFrame(bool all)
        {
            Array.Clear(down, 0, 3);
            Array.Clear(up, 0, 3);
            if (!all) return;
            Array.Clear(held, 0, 3);
            keys.Clear();
            axes.Clear();
        }
    }

    public static class Application
    {
        public static string dataPath => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath => Dir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zalmelia"));
        public static string temporaryCachePath => Dir(Path.Combine(Path.GetTempPath(), "Zalmelia"));
        public static string version => "1.0";
        public static bool isEditor => false;
        static string Dir(string path) { Directory.CreateDirectory(path); return path; }
        public static void Quit()
        {
            foreach (var c in Object.FindObjectsOfType<MonoBehaviour>()) Host.Call(c, "OnApplicationQuit");
            Host.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// The fullscreen flag is ignored.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public class Display
    {
        /// <summary>
        /// There are always eight displays, whatever is attached, whereas Unity lists only the
        /// connected ones.
        /// </summary>
        public static Display[] displays = Enumerable.Range(0, 8).Select(i => new Display()).ToArray();
        public bool active;
        public void Activate() => active = true;
    }

    // The frame loop of Unity's player, run one frame a call by the host and the tests.
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static List<Action> nextFrame = new List<Action>();
        static string sceneToLoad;
        public static Action<string> SceneBuilder;
        public static bool QuitRequested;
        public static Exception LastException;

        internal static IEnumerable<GameObject> Scene() => objects.Where(g => !g.asset).ToList();
        public static void MakePrefab(GameObject go)
        {
            go.asset = true;
            foreach (Transform child in go.transform) MakePrefab(child.gameObject);
        }
        public static void NextFrame(Action action) => nextFrame.Add(action);
        internal static void LoadScene(string name) => sceneToLoad = name;

        internal static void Call(Component c, string method)
        {
            var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }
        public static void Report(Exception e)
        {
            LastException = e;
            Console.Error.WriteLine(e);
        }
        static IEnumerable<MonoBehaviour> Live() =>
            Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled && b.gameObject.activeInHierarchy && !b.destroyed);

        // Objects made during a Start get theirs in the same pass, before any Update.
        static void StartNew()
        {
            for (List<MonoBehaviour> pending; (pending = Live().Where(b => !b.started).ToList()).Count > 0;)
                foreach (var b in pending)
                {
                    b.started = true;
                    Call(b, "Start");
                }
        }

        public static void RunFrame()
        {
            var actions = nextFrame;
            nextFrame = new List<Action>();
            foreach (var a in actions) a();
            StartNew();
            if (Input.GetMouseButtonDown(0) && Camera.main is Camera cam && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit))
                foreach (var b in hit.collider.gameObject.GetComponents<MonoBehaviour>().Where(b => b.enabled && b.started).ToList()) Call(b, "OnMouseDown");
            // This loop sends no FixedUpdate, LateUpdate, OnEnable or OnDisable, which Unity's
            // player loop calls.
            foreach (var b in Live().Where(b => b.started).ToList()) Call(b, "Update");
            foreach (var c in coroutines.ToList())
            {
                if (!c.owner) coroutines.Remove(c);
                else if (c.stepFrame < Time.frameCount && Time.time >= c.resumeAt && c.owner.gameObject.activeInHierarchy)
                {
                    try { if (!c.Step()) coroutines.Remove(c); }
                    catch (Exception e) { coroutines.Remove(c); Report(e); }
                }
            }
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                foreach (var g in Scene().Where(g => g.transform.parent == null)) DestroyNow(g);
                SceneBuilder?.Invoke(name);
                StartNew();
            }
            Input.EndFrame(false);
            Time.frameCount++;
            Time.time += Time.deltaTime;
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c)
            {
                Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            if (!(o is GameObject go)) { o.destroyed = true; return; }
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            foreach (var comp in go.components.ToList()) { if (comp is MonoBehaviour) Call(comp, "OnDestroy"); comp.destroyed = true; }
            go.transform.parentTransform?.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        // Ends every object and all pending work, for a new start (tests call it between runs).
        public static void Reset()
        {
            foreach (var g in objects.ToList()) DestroyNow(g);
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            nextFrame.Clear();
            sceneToLoad = null;
            QuitRequested = false;
            LastException = null;
            Input.EndFrame(true);
            Input.mousePosition = Vector3.zero;
            Screen.SetResolution(1920, 1080, false);
            EventSystems.EventSystem.pointerOverUI = false;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();
        internal UnityEventBase Clone(Func<Delegate, Delegate> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.Select(remap).ToList();
            return copy;
        }
    }
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls.ToList()) call(); }
    }
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToList()) call(arg0); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
    }
}

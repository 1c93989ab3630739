// Stand-in for Unity's assets and services: textures (System.Drawing decoding), sprites, shaders, materials, fonts, JsonUtility, PlayerPrefs, SystemInfo, Debug, Random, ScreenCapture.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels; // bottom row first, as Unity stores them; null until filled
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            try
            {
                using (var bmp = new Bitmap(new MemoryStream(data)))
                {
                    int w = bmp.Width, h = bmp.Height;
                    var px = new Color32[w * h];
                    var bd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    var row = new byte[w * 4];
                    for (int j = 0; j < h; j++)
                    {
                        Marshal.Copy(bd.Scan0 + j * bd.Stride, row, 0, row.Length);
                        for (int i = 0, o = (h - 1 - j) * w; i < w; i++) px[o + i] = new Color32(row[i * 4 + 2], row[i * 4 + 1], row[i * 4], row[i * 4 + 3]);
                    }
                    bmp.UnlockBits(bd);
                    width = w; height = h; pixels = px;
                    return true;
                }
            }
            catch (Exception) { return false; }
        }

        public Color32[] GetPixels32() => pixels == null ? new Color32[width * height] : (Color32[])pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < width * height) throw new ArgumentException("Array size must be at least width*height");
            pixels = new Color32[width * height];
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>
        /// Apply does nothing, as the pixels are kept only in the array; Unity uploads them to the
        /// GPU at this point.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Font : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> props;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; props = new Dictionary<string, object> { ["_Color"] = Color.white, ["_MainTex"] = null }; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        /// <summary>
        /// Only _Color, _MainTex and names set since then count, whatever the shader; in Unity the
        /// shader decides which properties a material has.
        /// </summary>
        public bool HasProperty(string name) => props.ContainsKey(name);
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : default;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
    }

    public static class Resources
    {
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            // Each call makes a new object named by the path, while Unity returns its built-in
            // asset, or null for a path it does not know.
            var o = (T)Activator.CreateInstance(typeof(T), true);
            o.name = path;
            return o;
        }
    }

    public static class JsonUtility
    {
        // Unity's serializer: public or [SerializeField] instance fields (base class first), no properties; null strings as "".
        class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly));
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                if (p.PropertyType == typeof(string)) p.ValueProvider = new NullAsEmpty(p.ValueProvider);
                return p;
            }
        }
        class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider inner;
            public NullAsEmpty(IValueProvider inner) { this.inner = inner; }
            public object GetValue(object target) => inner.GetValue(target) ?? "";
            public void SetValue(object target, object value) => inner.SetValue(target, value);
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Resolver(), ObjectCreationHandling = ObjectCreationHandling.Replace };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return (T)(object)null;
            try { return JsonConvert.DeserializeObject<T>(json, settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }

    public static class PlayerPrefs
    {
        // Written through to the file on every change, so the values last from run to run.
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Load()
        {
            try { return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>(); }
            catch (Exception) { return new Dictionary<string, string>(); }
        }
        static void Store(Dictionary<string, string> d)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(d, Formatting.Indented));
        }
        public static void SetString(string key, string value) { var d = Load(); d[key] = value ?? ""; Store(d); }
        public static string GetString(string key, string defaultValue = "") => Load().TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Load().ContainsKey(key);
        public static void DeleteAll() => Store(new Dictionary<string, string>());
        public static void Save() { }
    }

    public static class SystemInfo
    {
        static string id;
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id != null) return id;
                string seed = Environment.MachineName;
                foreach (var f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                    if (File.Exists(f) && File.ReadAllText(f).Trim() is var s && s.Length > 0) { seed = s; break; }
                using (var sha = SHA1.Create())
                    return id = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(seed))).Replace("-", "").ToLowerInvariant();
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        /// <summary>
        /// Warnings print just like Log, with nothing that marks them as warnings the way Unity's
        /// console does.
        /// </summary>
        public static void LogWarning(object message) => Console.WriteLine(message ?? "Null");
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static Color ColorHSV() => Color.HSVToRGB((float)rng.NextDouble(), (float)rng.NextDouble(), (float)rng.NextDouble());
    }

    public static class ScreenCapture
    {
        // Nothing renders, so the "screenshot" is a blank PNG of the screen's size times superSize.
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int k = Math.Max(1, superSize);
            // The PNG is written during the call, whereas Unity writes the screenshot at the end
            // of the frame.
            try { using (var bmp = new Bitmap(Math.Max(1, Screen.width * k), Math.Max(1, Screen.height * k))) bmp.Save(filename, ImageFormat.Png); }
            catch (Exception e) { Debug.Log("Failed to store screenshot " + filename + ": " + e.Message); }
        }
    }
}

// Stand-in for UnityEngine's Resources, PlayerPrefs and assets (TextAsset; Material, Texture, AudioClip and animator
// controllers as blank placeholders), AudioSource, Renderer and Camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public class Texture : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Material() { }
        public Material(Material source) { name = source.name; foreach (var kv in source.textures) textures[kv.Key] = kv.Value; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound is produced: isPlaying turns true whenever a clip is set and never falls back
        /// to false, whereas Unity's turns false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
    }

    public class Renderer : Component
    {
        Material _material;
        // Its own instance, made on first use.
        public Material material
        {
            // The instance is a blank Material, not a copy of a shared material as Unity's getter
            // makes.
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;

        // The enabled camera of an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var g in EngineLoop.objects)
                    if (Alive(g) && g.CompareTag("MainCamera") && g.activeInHierarchy)
                        foreach (var c in g.components) if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }

        // Perspective projection to pixels (origin bottom-left), z = distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), z = Math.Abs(v.z) < 1e-5f ? 1e-5f : v.z;
            float aspect = Screen.width / (float)Screen.height;
            // Screen width and height stand for the viewport; there is no orthographic mode and no
            // camera pixel rect, which Unity's version takes into account.
            return new Vector3((v.x / (z * tan * aspect) + 1) / 2 * Screen.width, (v.y / (z * tan) + 1) / 2 * Screen.height, v.z);
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(GameObject));

        // TextAsset: <root>/<path>.json; GameObject: the plain prefab (a hidden template, cached); art: a blank
        // placeholder; null when a text or prefab file is missing.
        public static Object Load(string path, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type)) return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            if (type == typeof(Object)) type = typeof(GameObject);
            string key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out var hit)) return hit;
            Object result = null;
            string name = Path.GetFileName(path), file = Path.Combine(EngineLoop.ResourcesRoot, path + ".json");
            if (type == typeof(TextAsset))
            {
                if (File.Exists(file)) result = new TextAsset(File.ReadAllText(file));
            }
            else if (type == typeof(GameObject))
            {
                if (File.Exists(file)) result = Prefabs.Build(JObject.Parse(File.ReadAllText(file)), name);
            }
            else result = (Object)Activator.CreateInstance(type);
            if (result == null) return null;
            result.name = name;
            return cache[key] = result;
        }

        // One asset per file in <root>/<path>, named by file name without extension.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(EngineLoop.ResourcesRoot, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).Select(f => Path.GetFileNameWithoutExtension(f)).Distinct()
                .OrderBy(n => n, StringComparer.Ordinal).Select(n => Load<T>(path + "/" + n)).Where(a => a != null).ToArray();
        }

        /// <summary>
        /// Frees nothing and returns an operation already done, where Unity's runs asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };
    }

    // Kept in a JSON file (EngineLoop.PlayerPrefsPath), written on every Set and Delete.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != EngineLoop.PlayerPrefsPath) Load();
                return prefs;
            }
        }

        internal static void Load()
        {
            loadedFrom = EngineLoop.PlayerPrefsPath;
            prefs = new Dictionary<string, object>();
            if (!File.Exists(loadedFrom)) return;
            foreach (var p in JObject.Parse(File.ReadAllText(loadedFrom)).Properties())
                prefs[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value
                    : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
        }

        static void Save(string key, object value)
        {
            if (value == null) Prefs.Remove(key); else Prefs[key] = value;
            Save();
        }

        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(EngineLoop.PlayerPrefsPath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(EngineLoop.PlayerPrefsPath, JsonConvert.SerializeObject(Prefs));
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Save(key, null);
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        public static void SetInt(string key, int value) => Save(key, value);
        public static void SetFloat(string key, float value) => Save(key, value);
        public static void SetString(string key, string value) => Save(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }
}

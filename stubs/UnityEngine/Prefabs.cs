// Stand-in for Unity's prefab assets and Instantiate (no Unity counterpart by this name): builds the plain prefab form
// into a hidden template and clones object trees, remapping references inside the tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Prefabs
    {
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new VectorConverter() } });

        internal static Vector3 V3(JToken t, Vector3 fallback) =>
            t is JArray a ? new Vector3((float)a[0], (float)a[1], a.Count > 2 ? (float)a[2] : 0) : fallback;

        // ---- plain form -> template ----

        internal static GameObject Build(JObject j, string rootName)
        {
            var fields = new List<(Component, JObject)>();
            var root = Node(j, null, rootName, fields);
            foreach (var (c, f) in fields)
                foreach (var p in f.Properties()) SetField(c, p.Name, p.Value, root);
            return root;
        }

        static GameObject Node(JObject j, Transform parent, string name, List<(Component, JObject)> fields)
        {
            var go = new GameObject(name ?? (string)j["name"], true) { tag = (string)j["tag"] ?? "Untagged", activeField = (bool?)j["active"] ?? true };
            if (parent != null) { go.transform.parentField = parent; parent.children.Add(go.transform); }
            go.transform.localPosition = V3(j["position"], Vector3.zero);
            go.transform.localRotation = Quaternion.Euler(V3(j["rotation"], Vector3.zero));
            go.transform.localScale = V3(j["scale"], Vector3.one);
            foreach (JObject jc in j["components"] ?? new JArray())
            {
                var type = FindType((string)jc["type"]);
                if (type == null) { Debug.LogError("Prefab " + name + ": no component type " + jc["type"]); continue; }
                var c = go.AddRaw(type);
                c.ReadPlain(jc);
                if (jc["enabled"] != null && c is Behaviour b) b.enabled = (bool)jc["enabled"];
                if (jc["enabled"] != null && c is Collider col) col.enabled = (bool)jc["enabled"];
                if (jc["fields"] is JObject f) fields.Add((c, f));
            }
            foreach (JObject child in j["children"] ?? new JArray()) Node(child, go.transform, null, fields);
            return go;
        }

        // The game's classes first (any namespace), then the stand-ins (UnityEngine, FairyGUI).
        static Type FindType(string name)
        {
            if (name == null) return null;
            if (types.TryGetValue(name, out var t)) return t;
            Assembly game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game");
            if (game == null) try { game = Assembly.Load("Game"); } catch (Exception) { }
            foreach (var asm in new[] { game, typeof(Object).Assembly })
            {
                if (asm == null) continue;
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                t = all.Where(x => x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract)
                    .OrderBy(x => x.Namespace == "UnityEngine" ? 0 : 1).FirstOrDefault();
                if (t != null) break;
            }
            return types[name] = t;
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var f = t.GetField(name, Fields);
                if (f != null) return f;
            }
            return null;
        }

        static void SetField(Component c, string name, JToken value, GameObject root)
        {
            var f = FindField(c.GetType(), name);
            if (f == null) { Debug.LogError("Prefab " + root.name + ": no field " + c.GetType().Name + "." + name); return; }
            try { f.SetValue(c, Convert(value, f.FieldType, root)); }
            catch (Exception e) { Debug.LogError("Prefab " + root.name + ": field " + c.GetType().Name + "." + name + ": " + e.Message); }
        }

        static object Convert(JToken v, Type t, GameObject root)
        {
            if (v.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(t)) return Ref((string)v, t, root);
            var et = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (et != null && typeof(Object).IsAssignableFrom(et))
            {
                var items = v.Select(x => Convert(x, et, root)).ToArray();
                var arr = Array.CreateInstance(et, items.Length);
                Array.Copy(items, arr, items.Length);
                return t.IsArray ? arr : Activator.CreateInstance(t, arr);
            }
            return v.ToObject(t, json);
        }

        // "" = the root, "a/b" = a path below it, "res:Path" = a Resources asset; a component field takes that object's component.
        static object Ref(string path, Type t, GameObject root)
        {
            Object found;
            if (path.StartsWith("res:")) found = Resources.Load(path.Substring(4), typeof(GameObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) ? typeof(GameObject) : t);
            else found = path == "" ? root : root.transform.Find(path)?.gameObject;
            if (found is GameObject g && t != typeof(GameObject) && typeof(Component).IsAssignableFrom(t)) found = g.GetComponent(t);
            if (found == null) Debug.LogError("Prefab " + root.name + ": nothing of type " + t.Name + " at '" + path + "'");
            return found;
        }

        class VectorConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => t == typeof(Vector3) || t == typeof(Vector2);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => throw new NotSupportedException();
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                var tok = JToken.Load(r);
                var v = tok is JArray ? V3(tok, Vector3.zero) : new Vector3((float?)tok["x"] ?? 0, (float?)tok["y"] ?? 0, (float?)tok["z"] ?? 0);
                return t == typeof(Vector2) ? (object)new Vector2(v.x, v.y) : v;
            }
        }

        // ---- Instantiate ----

        // Clones the tree (root named "<name>(Clone)"), copies the behaviours' serialized fields with references inside
        // the tree remapped, then runs Awake on the active part.
        internal static Object Clone(Object original)
        {
            if (!Object.Alive(original)) throw new ArgumentException("Instantiate was given no object to copy.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                if (original is Material m) return new Material(m) { name = m.name + "(Clone)" };
                // Unity also instantiates other assets such as ScriptableObjects; here only a
                // Material is copied, and anything else without a GameObject throws.
                throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneNode(src, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is MonoBehaviour from) CopyFields(from, (MonoBehaviour)kv.Value, map);
            if (root.activeSelf) EngineLoop.Activate(root);
            return original is Component ? map[original] : root;
        }

        static GameObject CloneNode(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, activeField = src.activeField };
            go.transform.CopyLocal(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = c is MonoBehaviour mb ? (Component)Activator.CreateInstance(c.GetType(), true) : c.CloneFor(go);
                if (copy is MonoBehaviour cm) cm.enabled = ((MonoBehaviour)c).enabled;
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var t in src.transform.children)
            {
                var child = CloneNode(t.gameObject, map);
                child.transform.parentField = go.transform;
                go.transform.children.Add(child.transform);
            }
            return go;
        }

        // Unity's serialized fields: public, not [NonSerialized]; dictionaries and delegates stay as
        // the constructor left them.
        static void CopyFields(MonoBehaviour from, MonoBehaviour to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    // Only public fields are copied here; Unity also copies private fields marked
                    // [SerializeField], which keep their constructor values in this clone.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !f.IsPublic) continue;
                    if (typeof(IDictionary).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object e) copy.SetValue(Remap(e, map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) copy.Add(Remap(e, map));
                return copy;
            }
            // A plain [Serializable] class instance, whether held in a field or as a list element,
            // is shared between original and clone here, where Unity gives the clone its own copy.
            return v;
        }
    }
}

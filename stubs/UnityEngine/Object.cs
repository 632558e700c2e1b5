// Stand-in for UnityEngine's Object and GameObject: fake null after Destroy, Instantiate, components looked up by type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal bool destroyed;
        string _name;

        public Object() { }

        /// <summary>
        /// Reading or writing the name of a destroyed object simply uses the stored string here;
        /// Unity throws a MissingReferenceException.
        /// </summary>
        public virtual string name { get { return _name; } set { _name = value; } }

        internal static bool Alive(Object o) => !(o is null) && !o.destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o == null ? destroyed : ReferenceEquals(this, o);
        public override int GetHashCode() => id;
        public override string ToString() => (destroyed ? "null" : name) + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => EngineLoop.ScheduleDestroy(obj, 0);
        public static void Destroy(Object obj, float t) => EngineLoop.ScheduleDestroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => (T)Prefabs.Clone(original);
        public static Object Instantiate(Object original) => Prefabs.Clone(original);

        // First component of that type on an active scene object, or null.
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in EngineLoop.objects.ToArray())
                if (Alive(go) && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (type.IsInstanceOfType(c) && Alive(c)) return c;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isTemplate;
        internal bool activeField = true;
        /// <summary>
        /// A plain field: any string can be stored and compared here, while Unity throws when a tag
        /// is set that the project has not defined.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            isTemplate = template;
            transform = new Transform { go = this };
            components.Add(transform);
            if (!template) EngineLoop.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeField;
        public bool activeInHierarchy => activeField && !destroyed && (transform.parentField is null || transform.parentField.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeField == value) return;
            bool was = activeInHierarchy;
            activeField = value;
            EngineLoop.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Awake runs inside the call when the object is active.
        public Component AddComponent(Type type)
        {
            var c = AddRaw(type);
            if (!isTemplate && activeInHierarchy) EngineLoop.Activated(c);
            return c;
        }

        internal Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (!isTemplate && c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public Component GetComponent(string type) => components.FirstOrDefault(c =>
        {
            for (var t = c.GetType(); t != null; t = t.BaseType) if (t.Name == type) return true;
            return false;
        });
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        // Self first, then descendants depth-first; inactive objects skipped unless asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            list.AddRange(g.components.OfType<T>());
            foreach (var child in g.transform.children) Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        // Self first, then ancestors; active objects only.
        public T GetComponentInParent<T>()
        {
            for (var t = transform; !(t is null); t = t.parentField)
                if (t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (c is T r) return r;
            return default(T);
        }
    }
}

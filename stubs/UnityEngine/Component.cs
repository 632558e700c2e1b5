// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (coroutines, Invoke) and the HideInInspector attribute.
using System;
using System.Collections;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get { return go?.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) => go.CompareTag(t);

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        // Engine components: read from the plain prefab form, copied by Instantiate, told when their object turns on/off.
        internal virtual void ReadPlain(JObject j) { }
        internal virtual Component CloneFor(GameObject g)
        {
            var c = (Component)MemberwiseClone();
            c.go = null;
            c.destroyed = false;
            return c;
        }
        internal virtual void OnActivated() { }
        internal virtual void OnDeactivated() { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && go != null && go.activeInHierarchy)
                    EngineLoop.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => _enabled && Alive(this) && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// The routine runs to its first yield even on an inactive object; Unity refuses to start a
        /// coroutine there and logs an error, while here it is only ended on the next frame's
        /// coroutine pass.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => EngineLoop.invokes.Add(new EngineLoop.Invocation { target = this, method = methodName, due = Time.time + time });
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int lastFrame;
        internal bool done;
    }

    // No AttributeUsage: the game puts it on a method too.
    public sealed class HideInInspector : System.Attribute { }
}

// Stand-in for Unity's player loop (no Unity counterpart by this name): messages by name, Awake/Start/Update, coroutines,
// Invoke, deferred Destroy, animation clocks, triggers and Rigidbody moves, one frame per Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

        static string _prefsPath;
        public static string PlayerPrefsPath
        {
            get
            {
                return _prefsPath ?? (_prefsPath = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string p && p != ""
                    ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game_playerprefs.json"));
            }
            set { _prefsPath = value; }
        }

        // Called by SceneManager with the scene name when an async load activates.
        public static Action<string> onLoadScene;
        public static int FrameRate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }
        // Behaviours of these classes start before the others of the same frame (Unity's Script Execution Order).
        public static readonly List<string> StartFirst = new List<string> { "mainController" };

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static double clock;
        static string guiPressed;
        static bool inGui;

        internal class Invocation { public MonoBehaviour target; public string method; public float due; }

        public static IEnumerable<GameObject> Roots => objects.Where(g => Object.Alive(g) && g.transform.parentField is null).ToArray();

        // One frame.
        public static void Step(float dt)
        {
            // Destroys asked for between frames (a host click, as in Unity's UI update) land before this frame's physics.
            RunDestroys();
            Time.deltaTime = dt;
            clock += dt;
            Time.time = (float)clock;
            Time.frameCount++;
            behaviours.RemoveAll(b => b.destroyed);
            foreach (var op in loads.ToArray()) op.Advance();
            RunStarts();
            // Update is the only per-frame message; FixedUpdate and LateUpdate are never sent,
            // unlike Unity.
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            RunCoroutines();
            RunInvokes();
            Timer.UpdateAllTimers();
            iTween.UpdateAll(dt);
            foreach (var c in LiveComponents().ToArray())
            {
                if (c is Animator a && a.isActiveAndEnabled) a.clock.Advance(dt * a.EffectiveSpeed, a.go);
                else if (c is Animation an && an.isActiveAndEnabled && an.playing != null) an.clock.Advance(dt * an.playing.speed, an.go);
                else if (c is ParticleSystem ps && ps.playing) ps.elapsed += dt * ps.simSpeed;
            }
            CheckContacts();
            // Bodies move once per frame by this frame's dt, after Update and after the contact
            // check, rather than on Unity's fixed timestep before Update.
            foreach (var rb in LiveComponents().OfType<Rigidbody>().ToArray()) rb.Integrate(dt);
            inGui = true;
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Send(b, "OnGUI");
            inGui = false;
            guiPressed = null;
            Guard(() => FairyGUI.StageRuntime.Tick(dt));
            RunDestroys();
        }

        // Back to an empty world: no objects, timers, coroutines or time; PlayerPrefs reloaded; FairyGUI emptied.
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) MarkDestroyed(g);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            loads.Clear();
            touching.Clear();
            guiPressed = null;
            Timer.CancelAllRegisteredTimers();
            iTween.tweens.Clear();
            Resources.cache.Clear();
            Time.time = Time.deltaTime = 0;
            clock = 0;
            Time.frameCount = 0;
            Application.targetFrameRate = -1;
            Screen.ResetDefaults();
            QuitRequested = false;
            PlayerPrefs.Load();
            FairyGUI.StageRuntime.Reset();
        }

        // Destroys every scene object now (OnDestroy runs) and the timers with them, as a scene change does.
        public static void UnloadScene()
        {
            foreach (var g in Roots) DestroyNow(g);
            objects.RemoveAll(g => g.destroyed);
            Timer.CancelAllRegisteredTimers();
        }

        // Sends a message to every behaviour of every active object (e.g. OnApplicationPause).
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
                if (Object.Alive(b) && b.awoken && b.go.activeInHierarchy) Send(b, message, args);
        }

        // OnMouseDown on the enabled behaviours of the first active object of that name; false when there is none.
        public static bool Tap(string name)
        {
            var go = objects.FirstOrDefault(g => Object.Alive(g) && g.name == name && g.activeInHierarchy);
            if (go == null) return false;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                if (b.isActiveAndEnabled) Send(b, "OnMouseDown");
            return true;
        }

        // GUILayout.Button(label) returns true during the next OnGUI pass.
        public static void PressGuiButton(string label) { guiPressed = label; }
        internal static bool GuiButton(string label) => inGui && guiPressed == label;

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The most derived declaration of that name, public or private, walking base classes.
        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).LastOrDefault();
            return methods[(type, name)] = m;
        }

        internal static bool Has(MonoBehaviour b, string name) => FindMethod(b.GetType(), name) != null;

        // Calls the message if the behaviour declares it; exceptions are logged and the frame goes on.
        public static bool Send(MonoBehaviour b, string name, params object[] args)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] a = ps.Length == 0 ? null : new object[] { args.Length > 0 ? args[0] : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                if (m.Invoke(b, a) is IEnumerator e) StartCoroutine(b, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        internal static void SendAll(GameObject go, string name, params object[] args)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                if (Object.Alive(b)) Send(b, name, args);
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- activation, Awake and Start ----

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.isTemplate || go.destroyed || go.activeInHierarchy == was) return;
            if (was) Deactivate(go); else Activate(go);
        }

        // Awake (first time) and OnEnable on the behaviours of an object that just became active, then its active children.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (go.activeInHierarchy && Object.Alive(c)) Activated(c);
            foreach (var t in go.transform.children.ToArray())
                if (t.go.activeSelf && t.go.activeInHierarchy) Activate(t.go);
        }

        internal static void Activated(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                if (mb.enabled && mb.go.activeInHierarchy) Send(mb, "OnEnable");
            }
            else c.OnActivated();
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) { if (mb.awoken && mb.enabled) Send(mb, "OnDisable"); }
                else c.OnDeactivated();
            }
            foreach (var t in go.transform.children.ToArray())
                if (t.go.activeSelf) Deactivate(t.go);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                // Only Start follows StartFirst; Awake, OnEnable and Update keep list order,
                // whereas Unity's Script Execution Order also orders those.
                var pending = behaviours.Where(b => !b.started && b.awoken && b.isActiveAndEnabled)
                    .OrderBy(b => StartFirst.Contains(b.GetType().Name) ? 0 : 1).ToArray();
                if (pending.Length == 0) return;
                foreach (var b in pending)
                    if (!b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine, lastFrame = Time.frameCount };
            if (Resume(c)) coroutines.Add(c);
            return c;
        }

        static bool Resume(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return false; }
                return true;
            }
            catch (Exception e) { Debug.LogException(e); c.done = true; return false; }
        }

        // `yield return null` resumes once per frame after Update; a deactivated or destroyed owner ends it.
        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (c.lastFrame == Time.frameCount) continue;
                c.lastFrame = Time.frameCount;
                // The value the routine yielded is never read: WaitForSeconds, a nested coroutine
                // or any other yield instruction waits exactly one frame, like null, where Unity
                // would wait for it.
                Resume(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => Time.time >= i.due - 1e-5f).OrderBy(i => i.due).ToArray())
            {
                invokes.Remove(i);
                if (Object.Alive(i.target)) Send(i.target, i.method);
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!Object.Alive(obj)) return;
            destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroys()
        {
            var due = destroys.Where(d => d.Value <= Time.time + 1e-5f).ToArray();
            destroys.RemoveAll(d => d.Value <= Time.time + 1e-5f);
            foreach (var d in due) DestroyNow(d.Key);
            objects.RemoveAll(g => g.destroyed);
        }

        // OnDisable and OnDestroy on the behaviours of the whole tree, then everything reads as null.
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.go).ToArray();
                bool active = go.activeInHierarchy;
                foreach (var g in tree)
                    foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                        if (b.awoken && !b.destroyed)
                        {
                            if (active && g.activeInHierarchy && b.enabled) Send(b, "OnDisable");
                            Send(b, "OnDestroy");
                        }
                go.transform.parentField?.children.Remove(go.transform);
                foreach (var g in tree) MarkDestroyed(g);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b && b.awoken)
                {
                    if (b.enabled && b.go.activeInHierarchy) Send(b, "OnDisable");
                    Send(b, "OnDestroy");
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
        }

        // ---- animation and physics ----

        static IEnumerable<Component> LiveComponents()
        {
            foreach (var g in objects)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.components) yield return c;
        }

        // Colliders whose world boxes start to overlap: OnTriggerEnter when one is a trigger, else OnCollisionEnter if
        // one has a Rigidbody; Exit messages when they part.
        static void CheckContacts()
        {
            var cols = LiveComponents().OfType<Collider>().Where(c => c.enabled && c.HasVolume).ToArray();
            var boxes = cols.Select(c => c.WorldBounds()).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Vector3 amin = boxes[i].Item1, amax = boxes[i].Item2, bmin = boxes[j].Item1, bmax = boxes[j].Item2;
                    // Contact is the overlap of the boxes WorldBounds returns, with touching faces
                    // counting, rather than Unity's test of the actual collider shapes.
                    if (amin.x > bmax.x || bmin.x > amax.x || amin.y > bmax.y || bmin.y > amax.y || amin.z > bmax.z || bmin.z > amax.z) continue;
                    Collider a = cols[i], b = cols[j];
                    if (a.go == b.go || IsAncestor(a.transform, b.transform) || IsAncestor(b.transform, a.transform)) continue;
                    var key = a.id < b.id ? (a, b) : (b, a);
                    now.Add(key);
                    if (!touching.Contains(key)) Contact(key.Item1, key.Item2, "Enter");
                }
            foreach (var key in touching)
                if (!now.Contains(key) && Object.Alive(key.Item1) && Object.Alive(key.Item2)
                    && key.Item1.go.activeInHierarchy && key.Item2.go.activeInHierarchy) Contact(key.Item1, key.Item2, "Exit");
            touching = now;
        }

        static bool IsAncestor(Transform a, Transform b)
        {
            for (var t = b.parentField; !(t is null); t = t.parentField) if (t == a) return true;
            return false;
        }

        static void Contact(Collider a, Collider b, string phase)
        {
            // Trigger messages are sent even when neither collider has a Rigidbody, which Unity
            // needs on at least one side; no Stay message is ever sent, only Enter and Exit.
            if (a.isTrigger || b.isTrigger)
            {
                SendAll(a.go, "OnTrigger" + phase, b);
                SendAll(b.go, "OnTrigger" + phase, a);
            }
            else if (a.attachedRigidbody != null || b.attachedRigidbody != null)
            {
                // Both sides see the velocities from before either handler runs.
                Collision seenByA = new Collision(a, b), seenByB = new Collision(b, a);
                SendAll(a.go, "OnCollision" + phase, seenByA);
                SendAll(b.go, "OnCollision" + phase, seenByB);
            }
        }
    }
}

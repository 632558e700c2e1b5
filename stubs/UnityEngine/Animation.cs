// Stand-in for UnityEngine's Animator, Animation, AnimationState, RuntimeAnimatorController and ParticleSystem: clips with
// length, loop and events from the plain prefab form, played on the frame clock; events call methods by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    // One clip of the plain form: {"name","length","loop","events":[{"time","function"}]}; "speedParameter" names an
    // Animator float that multiplies its speed (e.g. SingSpeed -1 plays it backwards).
    internal class AnimClip
    {
        public string name;
        public float length = 1;
        public bool loop;
        public string speedParameter;
        public List<AnimEvent> events = new List<AnimEvent>();

        internal static List<AnimClip> Read(JToken clips) =>
            clips == null ? new List<AnimClip>() : clips.Select(c => c.ToObject<AnimClip>()).ToList();
    }

    internal class AnimEvent
    {
        public float time;
        public string function;
    }

    // Playback position of one clip; passing an event's time calls it on the behaviours of the object.
    internal class ClipClock
    {
        public AnimClip clip;
        public float time;
        bool fresh, finished;
        int version;

        public void Play(AnimClip c)
        {
            clip = c;
            time = 0;
            fresh = true;
            finished = false;
            version++;
        }

        public void Stop() { clip = null; version++; }

        public void Advance(float delta, GameObject go)
        {
            // Only time moves and events fire; no clip changes any property of the object, where
            // Unity's clips animate transforms and fields.
            if (clip == null || finished || delta == 0) return;
            float len = Math.Max(clip.length, 1e-4f);
            int v = version;
            if (delta < 0 && fresh && time == 0) time = len;
            float to = time + delta;
            while (true)
            {
                float end = delta > 0 ? Math.Min(to, len) : Math.Max(to, 0);
                bool low = fresh;
                float from = time;
                fresh = false;
                foreach (var e in clip.events.OrderBy(e => delta > 0 ? e.time : -e.time).ToArray())
                {
                    bool hit = delta > 0 ? (e.time > from || low && e.time == from) && e.time <= end
                                         : (e.time < from || low && e.time == from) && e.time >= end;
                    if (!hit) continue;
                    Fire(go, e.function);
                    if (v != version || !Object.Alive(go) || !go.activeInHierarchy) return;
                }
                if (delta > 0 ? to < len : to > 0) { time = to; return; }
                if (!clip.loop) { time = end; finished = true; return; }
                to += delta > 0 ? -len : len;
                time = delta > 0 ? 0 : len;
                fresh = true;
            }
        }

        static void Fire(GameObject go, string function)
        {
            bool any = false;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                if (Object.Alive(b)) any |= EngineLoop.Send(b, function);
            if (!any) Debug.LogError("AnimationEvent '" + function + "' on '" + go.name + "' has no receiver");
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal List<AnimClip> clips = new List<AnimClip>();
    }

    public class Animator : Behaviour
    {
        internal List<AnimClip> clips = new List<AnimClip>();
        internal ClipClock clock = new ClipClock();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        RuntimeAnimatorController controller;

        public float speed { get; set; } = 1;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                clips = value == null ? new List<AnimClip>() : value.clips;
                if (isActiveAndEnabled) OnActivated();
            }
        }

        internal float EffectiveSpeed
        {
            get
            {
                float s = speed;
                if (clock.clip?.speedParameter != null) s *= floats.TryGetValue(clock.clip.speedParameter, out var f) ? f : 1;
                return s;
            }
        }

        // The first clip is the default state, played whenever the object becomes active.
        internal override void OnActivated() { if (clips.Count > 0) clock.Play(clips[0]); else clock.Stop(); }
        internal override void ReadPlain(JObject j) { clips = AnimClip.Read(j["clips"]); }
        internal override Component CloneFor(GameObject g)
        {
            var a = (Animator)base.CloneFor(g);
            a.clock = new ClipClock();
            a.floats = new Dictionary<string, float>(floats);
            return a;
        }

        // States are the clips, by name.
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Switch(stateName);
        public void SetFloat(string name, float value) { floats[name] = value; }

        /// <summary>
        /// CrossFade lands here: the transition duration is ignored and the new state starts at
        /// time zero at once, whereas Unity blends from the old state over that duration.
        /// </summary>
        void Switch(string stateName)
        {
            var c = clips.FirstOrDefault(x => x.name == stateName);
            if (c == null) Debug.LogWarning(name + " has no animation state " + stateName);
            else clock.Play(c);
        }
    }

    public class AnimationState
    {
        internal AnimClip clip;
        public float speed = 1;
        public string name => clip.name;
    }

    // Legacy Animation: Play(name); with playAutomatically the first clip plays when the object becomes active.
    public class Animation : Behaviour, IEnumerable
    {
        internal List<AnimationState> states = new List<AnimationState>();
        internal ClipClock clock = new ClipClock();
        internal AnimationState playing;
        public bool playAutomatically;

        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();

        /// <summary>
        /// Starts the first state listed, while Unity's parameterless Play starts the component's
        /// default clip, which need not be the first one.
        /// </summary>
        public bool Play() => states.Count > 0 && Play(states[0].name);
        public bool Play(string name)
        {
            var s = this[name];
            if (s == null) return false;
            playing = s;
            clock.Play(s.clip);
            return true;
        }

        public void Stop() { playing = null; clock.Stop(); }

        internal override void OnActivated() { if (playAutomatically) Play(); else Stop(); }
        internal override void ReadPlain(JObject j)
        {
            states = AnimClip.Read(j["clips"]).Select(c => new AnimationState { clip = c }).ToList();
            playAutomatically = (bool?)j["playAutomatically"] ?? false;
        }
        internal override Component CloneFor(GameObject g)
        {
            var a = (Animation)base.CloneFor(g);
            a.states = states.Select(s => new AnimationState { clip = s.clip, speed = s.speed }).ToList();
            a.clock = new ClipClock();
            a.playing = null;
            return a;
        }
    }

    // isStopped turns true once its duration has passed after Play (or after activation when playOnAwake).
    public class ParticleSystem : Component
    {
        internal float duration = 1, simSpeed = 1, elapsed;
        internal bool playing, loop, playOnAwake = true;

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float simulationSpeed { get { return ps.simSpeed; } set { ps.simSpeed = value; } }
        }

        public MainModule main => new MainModule(this);
        /// <summary>
        /// No particles are simulated, so a non-looping system reads as stopped as soon as its
        /// elapsed time reaches its duration, with no particle lifetimes to outlast it.
        /// </summary>
        public bool isStopped => !playing || !loop && elapsed >= duration - 1e-5f;

        public void Play(bool withChildren = true)
        {
            foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) { ps.playing = true; ps.elapsed = 0; }
        }

        internal override void OnActivated() { if (playOnAwake) { playing = true; elapsed = 0; } }
        internal override void OnDeactivated() { playing = false; }
        internal override void ReadPlain(JObject j)
        {
            duration = (float?)j["duration"] ?? 1;
            loop = (bool?)j["loop"] ?? false;
            playOnAwake = (bool?)j["playOnAwake"] ?? true;
        }
    }
}

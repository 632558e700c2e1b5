// Stand-in for FairyGUI's GComponent, Controller and Transition: a container with named children,
// controllers (page indices, display gears) and transitions (a duration, then a callback).
using System;
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
    public delegate void PlayCompleteCallback();

    public class GComponent : GObject
    {
        internal readonly List<GObject> children = new List<GObject>();
        internal readonly List<Controller> controllers = new List<Controller>();
        internal readonly List<Transition> transitions = new List<Transition>();

        public int numChildren { get { return children.Count; } }

        public GObject AddChild(GObject child)
        {
            return AddChildAt(child, children.Count);
        }

        // An existing child only moves (index clamped); a new one leaves its old parent first.
        public GObject AddChildAt(GObject child, int index)
        {
            if (child.parent == this)
            {
                children.Remove(child);
                // In both branches an index past either end is clamped here, whereas FairyGUI's
                // AddChildAt throws on an index outside 0 to numChildren.
                children.Insert(Math.Clamp(index, 0, children.Count), child);
                return child;
            }
            child.parent?.RemoveChild(child);
            children.Insert(Math.Clamp(index, 0, children.Count), child);
            child.parent = this;
            if (onStage) StageRuntime.SetOnStage(child, true);
            return child;
        }

        // The removed-from-stage listeners run while the child still has its parent.
        public GObject RemoveChild(GObject child)
        {
            if (child.parent != this) return child;
            if (child.onStage) StageRuntime.SetOnStage(child, false);
            children.Remove(child);
            child.parent = null;
            return child;
        }

        public GObject GetChild(string name)
        {
            return children.Find(c => c.name == name);
        }

        public GObject GetChildAt(int index)
        {
            if (index < 0 || index >= children.Count) throw new ArgumentOutOfRangeException(nameof(index), name + " has no child at " + index);
            return children[index];
        }

        public GObject[] GetChildren()
        {
            return children.ToArray();
        }

        public Controller GetController(string name)
        {
            return controllers.Find(c => c.name == name);
        }

        public Controller GetControllerAt(int index)
        {
            return controllers[index];
        }

        public Transition GetTransitionAt(int index)
        {
            return transitions[index];
        }

        // Called once the children exist (with null: there is no XML in the plain packages).
        public virtual void ConstructFromXML(XML xml)
        {
        }

        public override void Dispose()
        {
            if (isDisposed) return;
            base.Dispose();
            foreach (var t in transitions) t.Stop();
            foreach (var child in children.ToArray()) child.Dispose();
        }
    }

    public class Controller
    {
        private int _selectedIndex;

        public string name { get; }
        public int pageCount { get; }

        internal Controller(string name, int pageCount)
        {
            this.name = name;
            this.pageCount = pageCount;
        }

        public int selectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value < -1 || value >= pageCount) throw new IndexOutOfRangeException("" + value);
                _selectedIndex = value;
                foreach (var g in _gears) g.Key.visible = Array.IndexOf(g.Value, value) >= 0;
            }
        }

        // Display gears: children shown only on some pages.
        private readonly List<KeyValuePair<GObject, int[]>> _gears = new List<KeyValuePair<GObject, int[]>>();

        internal void AddGear(GObject obj, int[] pages)
        {
            _gears.Add(new KeyValuePair<GObject, int[]>(obj, pages));
            obj.visible = Array.IndexOf(pages, _selectedIndex) >= 0;
        }
    }

    public class Transition
    {
        private readonly GComponent _owner;
        private readonly float _duration;
        private PlayCompleteCallback _onComplete;
        private float _left;

        public string name { get; }
        public bool playing { get; private set; }

        internal Transition(GComponent owner, string name, float duration)
        {
            _owner = owner;
            this.name = name;
            _duration = duration;
        }

        public void Play() { Start(null); }
        public void Play(PlayCompleteCallback onComplete) { Start(onComplete); }
        /// <summary>
        /// Both PlayReverse overloads run the same countdown as Play in this stub, while FairyGUI
        /// plays the transition's keyframes backwards.
        /// </summary>
        public void PlayReverse() { Start(null); }
        public void PlayReverse(PlayCompleteCallback onComplete) { Start(onComplete); }

        // Stops without calling back.
        public void Stop()
        {
            playing = false;
            _onComplete = null;
            StageRuntime.transitions.Remove(this);
        }

        // The callback comes from a later Tick, never from inside Play; a play cut short by a new
        // one completes on the next Tick.
        private void Start(PlayCompleteCallback onComplete)
        {
            if (playing && _onComplete != null) StageRuntime.later.Add(new Action(_onComplete));
            _onComplete = onComplete;
            _left = _duration;
            playing = true;
            if (!StageRuntime.transitions.Contains(this)) StageRuntime.transitions.Add(this);
        }

        internal void Advance(float dt)
        {
            if (!playing) return;
            _left -= dt;
            if (_left > StageRuntime.Epsilon && !_owner.isDisposed) return;
            var callback = _owner.isDisposed ? null : _onComplete;
            Stop();
            if (callback != null) StageRuntime.Guard(() => callback());
        }
    }
}

// Stand-in for FairyGUI's GTween and GTweener: tweens of one or two floats advanced by
// StageRuntime.Tick, optionally writing a GObject property each step.
using System;
using UnityEngine;

namespace FairyGUI
{
    public delegate void GTweenCallback();
    public delegate void GTweenCallback1(GTweener tweener);

    /// <summary>
    /// TweenPropType and EaseType hold only some of FairyGUI's members. There are, for example, no
    /// Width, Height or Size tweens and no Sine or Elastic eases here.
    /// </summary>
    public enum TweenPropType { None, X, Y, XY, Scale, Rotation, Alpha, Progress }
    public enum EaseType { Linear, QuadOut, BounceIn, ExpoOut }

    public class TweenValue
    {
        public float x, y;
        public Vector2 vec2 { get { return new Vector2(x, y); } }
    }

    public static class GTween
    {
        public static GTweener To(float startValue, float endValue, float duration)
        {
            return new GTweener(new Vector2(startValue, 0), new Vector2(endValue, 0), duration);
        }

        public static GTweener To(Vector2 startValue, Vector2 endValue, float duration)
        {
            return new GTweener(startValue, endValue, duration);
        }

        // Drops the target's tweens without their callbacks.
        public static void Kill(object target)
        {
            foreach (var t in StageRuntime.tweeners.ToArray())
                if (t.target != null && t.target == target) t.Kill();
        }

        // Whether one of the target's running tweens writes that property.
        public static bool IsTweening(object target, TweenPropType propType)
        {
            return StageRuntime.tweeners.Exists(t => t.target == target && t._propType == propType);
        }
    }

    public class GTweener
    {
        private readonly Vector2 _start, _end;
        private readonly float _duration;
        private float _delay, _elapsed;
        private EaseType _ease = EaseType.QuadOut;
        internal TweenPropType _propType;
        private GTweenCallback _onComplete;
        private GTweenCallback1 _onComplete1, _onUpdate;

        public object target { get; private set; }
        public object userData { get; private set; }
        public TweenValue value { get; } = new TweenValue();

        internal GTweener(Vector2 start, Vector2 end, float duration)
        {
            _start = start;
            _end = end;
            _duration = duration;
            value.x = start.x;
            value.y = start.y;
            StageRuntime.tweeners.Add(this);
        }

        public GTweener SetDelay(float delay) { _delay = delay; return this; }
        public GTweener SetEase(EaseType ease) { _ease = ease; return this; }
        public GTweener SetUserData(object data) { userData = data; return this; }
        public GTweener SetTarget(object target) { return SetTarget(target, TweenPropType.None); }
        public GTweener SetTarget(object target, TweenPropType propType) { this.target = target; _propType = propType; return this; }
        public GTweener OnComplete(GTweenCallback callback) { _onComplete = callback; return this; }
        public GTweener OnComplete(GTweenCallback1 callback) { _onComplete1 = callback; return this; }
        public GTweener OnUpdate(GTweenCallback1 callback) { _onUpdate = callback; return this; }

        /// <summary>
        /// FairyGUI's Kill takes a complete flag that can jump the tween to its end and fire
        /// OnComplete. This one only removes the tween, so none of its callbacks run.
        /// </summary>
        public void Kill()
        {
            StageRuntime.tweeners.Remove(this);
        }

        // One step: updates value, writes the target property, calls OnUpdate, and at the
        // duration leaves the tween list and calls OnComplete.
        internal void Advance(float dt)
        {
            var g = target as GObject;
            if (g != null && g.isDisposed) { Kill(); return; }
            _elapsed += dt;
            float t = _elapsed - _delay;
            if (t < 0) return;
            bool done = t >= _duration - StageRuntime.Epsilon;
            float r = done ? 1 : Ease(_ease, t / _duration);
            value.x = _start.x + (_end.x - _start.x) * r;
            value.y = _start.y + (_end.y - _start.y) * r;
            if (g != null) Apply(g);
            if (_onUpdate != null) StageRuntime.Guard(() => _onUpdate(this));
            if (!done || !StageRuntime.tweeners.Contains(this)) return;
            Kill();
            if (_onComplete != null) StageRuntime.Guard(() => _onComplete());
            if (_onComplete1 != null) StageRuntime.Guard(() => _onComplete1(this));
        }

        private void Apply(GObject g)
        {
            switch (_propType)
            {
                case TweenPropType.X: g.x = value.x; break;
                case TweenPropType.Y: g.y = value.x; break;
                case TweenPropType.XY: g.xy = value.vec2; break;
                case TweenPropType.Scale: g.scale = value.vec2; break;
                case TweenPropType.Rotation: g.rotation = value.x; break;
                case TweenPropType.Alpha: g.alpha = value.x; break;
                case TweenPropType.Progress: ((GProgressBar)g).value = value.x; break;
            }
        }

        private static float Ease(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.QuadOut: return 1 - (1 - t) * (1 - t);
                case EaseType.ExpoOut: return 1 - (float)Math.Pow(2, -10 * t);
                case EaseType.BounceIn: return 1 - BounceOut(1 - t);
                default: return t;
            }
        }

        private static float BounceOut(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}

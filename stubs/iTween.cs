// Stand-in for the iTween asset (global namespace): MoveTo, RotateTo, ScaleTo and RotateBy over time with iTween's
// default easeOutExpo, advanced once per frame by the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
    internal class Tween
    {
        public GameObject go;
        public string kind;
        public Vector3 to, from, done;
        public float time, elapsed;
        public bool begun;
    }

    internal static readonly List<Tween> tweens = new List<Tween>();

    public static void MoveTo(GameObject target, Vector3 position, float time) => Add(target, "move", position, time);
    public static void RotateTo(GameObject target, Vector3 rotation, float time) => Add(target, "rotate", rotation, time);
    public static void ScaleTo(GameObject target, Vector3 scale, float time) => Add(target, "scale", scale, time);
    // amount is in turns (1 = 360 degrees), in the object's own space.
    public static void RotateBy(GameObject target, Vector3 amount, float time) => Add(target, "rotateBy", amount * 360, time);

    // A new tween of the same kind on the same object replaces the old one.
    static void Add(GameObject go, string kind, Vector3 to, float time)
    {
        tweens.RemoveAll(t => t.go == (object)go && t.kind == kind);
        tweens.Add(new Tween { go = go, kind = kind, to = to, time = time });
    }

    static float Ease(float t) => t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);

    internal static void UpdateAll(float dt)
    {
        tweens.RemoveAll(t => t.go == null);
        foreach (var t in tweens.ToArray())
        {
            if (!t.go.activeInHierarchy) continue;
            var tr = t.go.transform;
            if (!t.begun)
            {
                t.begun = true;
                t.from = t.kind == "move" ? tr.position : t.kind == "rotate" ? tr.eulerAngles : t.kind == "scale" ? tr.localScale : Vector3.zero;
            }
            t.elapsed += dt;
            float e = Ease(t.time > 0 ? t.elapsed / t.time : 1);
            switch (t.kind)
            {
                case "move": tr.position = t.from + (t.to - t.from) * e; break;
                case "scale": tr.localScale = t.from + (t.to - t.from) * e; break;
                case "rotate":
                    tr.eulerAngles = new Vector3(Angle(t.from.x, t.to.x, e), Angle(t.from.y, t.to.y, e), Angle(t.from.z, t.to.z, e));
                    break;
                default:
                    var total = t.to * e;
                    tr.Rotate(total - t.done, Space.Self);
                    t.done = total;
                    break;
            }
            if (t.elapsed >= t.time) tweens.Remove(t);
        }
    }

    // Along the shorter way round.
    static float Angle(float from, float to, float e)
    {
        float diff = ((to - from) % 360 + 540) % 360 - 180;
        return from + diff * e;
    }
}

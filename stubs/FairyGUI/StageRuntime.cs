// Stand-in for FairyGUI's stage update loop and input (no FairyGUI counterpart by this name): the
// per-frame clock, the reset, a text dump of the visible UI and clicks by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FairyGUI
{
    public static class StageRuntime
    {
        internal const float Epsilon = 1e-4f;
        internal static float deltaTime;
        internal static readonly List<Transition> transitions = new List<Transition>();
        internal static readonly List<GTweener> tweeners = new List<GTweener>();
        internal static readonly List<Action> later = new List<Action>();

        // One frame: deferred callbacks, Timers (and their coroutines), tweens, transitions.
        public static void Tick(float dt)
        {
            deltaTime = dt;
            var due = later.ToArray();
            later.Clear();
            foreach (var action in due) Guard(action);
            Timers.inst.Tick(dt);
            foreach (var t in tweeners.ToArray()) if (tweeners.Contains(t)) t.Advance(dt);
            foreach (var t in transitions.ToArray()) t.Advance(dt);
        }

        public static void Reset()
        {
            GRoot.Reset();
            Stage.Reset();
            Timers.Reset();
            UIPackage.Reset();
            UIObjectFactory.extensions.Clear();
            transitions.Clear();
            tweeners.Clear();
            later.Clear();
        }

        // One line per visible object under GRoot, indented by depth: name, type and the state set.
        public static string Dump()
        {
            var sb = new StringBuilder();
            foreach (var child in GRoot.inst.GetChildren()) Dump(child, 0, sb);
            return sb.ToString();
        }

        private static void Dump(GObject obj, int depth, StringBuilder sb)
        {
            if (!obj.visible) return;
            sb.Append(' ', depth * 2).Append(obj.name).Append(" (").Append(obj.GetType().Name).Append(')');
            var text = obj is GTextField tf ? tf.shownText : obj.text;
            if (!string.IsNullOrEmpty(text)) sb.Append(" text=\"").Append(text.Replace("\n", "\\n")).Append('"');
            if (!string.IsNullOrEmpty(obj.icon)) sb.Append(" icon=").Append(obj.icon);
            if (obj is GProgressBar pb) sb.Append(" value=").Append(Num(pb.value)).Append('/').Append(Num(pb.max));
            if (obj is GImage im && im.fillAmount != 1) sb.Append(" fill=").Append(Num(im.fillAmount));
            if (obj is GButton b && b.checkMode) sb.Append(b.selected ? " selected" : " unselected");
            var com = obj as GComponent;
            if (com != null) foreach (var c in com.controllers) sb.Append(' ').Append(c.name).Append('=').Append(c.selectedIndex);
            if (!obj.enabled) sb.Append(obj.touchable ? " grayed" : obj.grayed ? " disabled" : " untouchable");
            sb.Append('\n');
            if (com != null) foreach (var child in com.GetChildren()) Dump(child, depth + 1, sb);
        }

        private static string Num(double v)
        {
            return v.ToString("0.##", CultureInfo.InvariantCulture);
        }

        // Clicks the topmost visible, touchable, enabled object named path ("a/b": b inside a);
        // a shown modal window hides what lies under it. The click bubbles up to GRoot.
        public static bool Click(string path)
        {
            var names = path.Split('/');
            var root = GRoot.inst;
            GObject target = null;
            for (int i = root.numChildren - 1; i >= 0 && target == null; i--)
            {
                var top = root.GetChildAt(i);
                target = Find(top, names);
                if (top is Window w && w.coversStage) break;
            }
            if (target == null) return false;
            var chain = new List<GObject>();
            for (var o = target; o != null; o = o.parent) chain.Add(o);
            foreach (var o in chain)
            {
                if (o is GButton b && b.checkMode) b.selected = !b.selected;
                o.CallClick();
            }
            return true;
        }

        // The last match in drawing order, skipping hidden, untouchable and grayed subtrees.
        private static GObject Find(GObject obj, string[] names)
        {
            if (!obj.visible || !obj.touchable || obj.grayed) return null;
            if (obj is GComponent com)
                for (int i = com.numChildren - 1; i >= 0; i--)
                {
                    var found = Find(com.GetChildAt(i), names);
                    if (found != null) return found;
                }
            var o = obj;
            for (int i = names.Length - 1; i >= 0; i--, o = o.parent)
                if (o == null || o.name != names[i]) return null;
            return obj;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        // Marks the subtree on or off the stage, then runs each object's hook and listeners,
        // parents first.
        internal static void SetOnStage(GObject root, bool added)
        {
            var nodes = new List<GObject>();
            Collect(root, added, nodes);
            foreach (var n in nodes) n.onStage = added;
            foreach (var n in nodes)
            {
                if (n.onStage != added) continue;
                n.StageHook(added);
                n.CallStage(added);
            }
        }

        private static void Collect(GObject obj, bool added, List<GObject> nodes)
        {
            if (obj.onStage != added) nodes.Add(obj);
            if (obj is GComponent com) foreach (var child in com.children) Collect(child, added, nodes);
        }
    }
}

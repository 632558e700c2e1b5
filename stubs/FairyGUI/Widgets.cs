// Stand-in for FairyGUI's GButton, GTextField, GLoader, GProgressBar, GImage, GGraph, GGroup, TextFormat, ColorFilter and GoWrapper.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace FairyGUI
{
    public enum AlignType { Left, Center, Right }

    public class GButton : GComponent
    {
        // A check button flips selected on each click, before the click listeners run.
        internal bool checkMode;

        public bool selected { get; set; }

        // Title and icon also go to the children named "title" and "icon" when there are such.
        public override string text
        {
            get { return base.text; }
            set { base.text = value; var t = GetChild("title"); if (t != null) t.text = value; }
        }

        public override string icon
        {
            get { return base.icon; }
            set { base.icon = value; var i = GetChild("icon"); if (i != null) i.icon = value; }
        }
    }

    public class TextFormat
    {
        public int size;
        public Color color;
        public string font;
        public float outline;
        public Color outlineColor;
        public AlignType align;
    }

    public class GTextField : GObject
    {
        private Dictionary<string, string> _vars;

        public TextFormat textFormat { get; set; } = new TextFormat();

        // The text with its {name} or {name=default} template variables filled in.
        public string shownText
        {
            get
            {
                if (_vars == null || text == null) return text;
                return Regex.Replace(text, @"\{(\w+)(?:=([^}]*))?\}", m =>
                    _vars.TryGetValue(m.Groups[1].Value, out var v) ? v : m.Groups[2].Success ? m.Groups[2].Value : m.Value);
            }
        }

        public GTextField SetVar(string name, string value)
        {
            (_vars ?? (_vars = new Dictionary<string, string>()))[name] = value;
            return this;
        }

        // shownText always reflects the variables set so far.
        public void FlushVars()
        {
        }
    }

    public class GLoader : GObject
    {
    }

    public class GProgressBar : GComponent
    {
        public double value { get; set; }
        public double max { get; set; } = 100;

        public GTweener TweenValue(double value, float duration)
        {
            return GTween.To((float)this.value, (float)value, duration).SetTarget(this, TweenPropType.Progress);
        }
    }

    public class GImage : GObject
    {
        public float fillAmount { get; set; } = 1;
    }

    public class GGraph : GObject
    {
        public GoWrapper nativeObject { get; private set; }

        public void DrawRect(float aWidth, float aHeight, int lineSize, Color lineColor, Color fillColor)
        {
            SetSize(aWidth, aHeight);
        }

        public void SetNativeObject(GoWrapper obj)
        {
            nativeObject = obj;
            if (obj != null) obj.holder = this;
        }

        // The wrapped object goes with the graph.
        public override void Dispose()
        {
            if (isDisposed) return;
            base.Dispose();
            nativeObject?.Dispose();
        }
    }

    public class GGroup : GObject
    {
        public int lineGap { get; set; }
    }

    public class ColorFilter
    {
        public float brightness { get; private set; }

        public void Reset() { brightness = 0; }
        public void AdjustBrightness(float value) { brightness += value; }
    }

    // Holds a scene object shown inside a GGraph.
    public class GoWrapper
    {
        internal GGraph holder;

        public GameObject wrapTarget { get; private set; }

        public GoWrapper(GameObject go)
        {
            wrapTarget = go;
        }

        public void RemoveFromParent()
        {
            if (holder != null && holder.nativeObject == this) holder.SetNativeObject(null);
            holder = null;
        }

        // Destroys the wrapped object, as FairyGUI does.
        public void Dispose()
        {
            RemoveFromParent();
            if (wrapTarget != null) Object.Destroy(wrapTarget);
            wrapTarget = null;
        }

        // UI space has no depth here; the point comes back as it is.
        public Vector3 WorldToLocal(Vector3 worldPoint, Vector3 direction)
        {
            return worldPoint;
        }
    }
}

// Stand-in for FairyGUI's GObject: the base of every UI object (geometry, flags, events, tweens).
using UnityEngine;

namespace FairyGUI
{
    public enum RelationType { Size }

    public class GObject : EventDispatcher
    {
        private float _width, _height;
        private ColorFilter _filter;
        private EventListener _onClick, _onAddedToStage, _onRemovedFromStage, _onSizeChanged;

        // Set while the object is under GRoot; kept by StageRuntime.SetOnStage.
        internal bool onStage;
        // Set on the root of a UIPanel's view, which stays below GRoot's other children.
        internal bool fromPanel;

        public string name { get; set; } = "";
        public GComponent parent { get; internal set; }
        public bool visible { get; set; } = true;
        public bool touchable { get; set; } = true;
        public bool grayed { get; set; }
        public bool enabled
        {
            get { return !grayed && touchable; }
            set { grayed = !value; touchable = value; }
        }
        public bool isDisposed { get; private set; }
        public GGroup group { get; set; }
        /// <summary>
        /// In FairyGUI the base GObject's icon and text give null and ignore what is set. Here
        /// every object keeps the string it is given, whatever its type.
        /// </summary>
        public virtual string icon { get; set; }
        public virtual string text { get; set; }
        public ColorFilter filter { get { return _filter ?? (_filter = new ColorFilter()); } set { _filter = value; } }

        public float x { get; set; }
        public float y { get; set; }
        public Vector2 xy { get { return new Vector2(x, y); } set { x = value.x; y = value.y; } }
        public Vector3 position { get { return new Vector3(x, y, 0); } set { x = value.x; y = value.y; } }
        public void SetXY(float xv, float yv) { x = xv; y = yv; }

        public float width { get { return _width; } set { SetSize(value, _height); } }
        public float height { get { return _height; } set { SetSize(_width, value); } }
        public Vector2 size { get { return new Vector2(_width, _height); } set { SetSize(value.x, value.y); } }
        public void SetSize(float w, float h)
        {
            if (w == _width && h == _height) return;
            _width = w;
            _height = h;
            _onSizeChanged?.Call();
        }

        public float scaleX { get; set; } = 1;
        public float scaleY { get; set; } = 1;
        public Vector2 scale { get { return new Vector2(scaleX, scaleY); } set { scaleX = value.x; scaleY = value.y; } }
        public void SetScale(float sx, float sy) { scaleX = sx; scaleY = sy; }
        public float pivotX { get; set; }
        public float pivotY { get; set; }
        public bool pivotAsAnchor { get; set; }
        public void SetPivot(float px, float py, bool asAnchor = false) { pivotX = px; pivotY = py; pivotAsAnchor = asAnchor; }
        public float rotation { get; set; }
        public float alpha { get; set; } = 1;

        public EventListener onClick { get { return _onClick ?? (_onClick = new EventListener(this)); } }
        public EventListener onAddedToStage { get { return _onAddedToStage ?? (_onAddedToStage = new EventListener(this)); } }
        public EventListener onRemovedFromStage { get { return _onRemovedFromStage ?? (_onRemovedFromStage = new EventListener(this)); } }
        public EventListener onSizeChanged { get { return _onSizeChanged ?? (_onSizeChanged = new EventListener(this)); } }

        internal void CallClick() { _onClick?.Call(); }
        internal void CallStage(bool added)
        {
            if (added) _onAddedToStage?.Call();
            else _onRemovedFromStage?.Call();
        }

        // Runs before the object's own added/removed listeners (Window: OnInit and the show animation).
        internal virtual void StageHook(bool added) { }

        public GComponent asCom { get { return this as GComponent; } }
        public GButton asButton { get { return this as GButton; } }
        public GTextField asTextField { get { return this as GTextField; } }
        public GLoader asLoader { get { return this as GLoader; } }
        public GProgressBar asProgress { get { return this as GProgressBar; } }
        public GList asList { get { return this as GList; } }
        public GGroup asGroup { get { return this as GGroup; } }
        public GImage asImage { get { return this as GImage; } }
        public GGraph asGraph { get { return this as GGraph; } }

        public void RemoveFromParent()
        {
            parent?.RemoveChild(this);
        }

        // Leaves the parent (firing the removed-from-stage events) and drops every listener.
        public virtual void Dispose()
        {
            if (isDisposed) return;
            RemoveFromParent();
            isDisposed = true;
            _onClick = _onAddedToStage = _onRemovedFromStage = _onSizeChanged = null;
        }

        public void Center()
        {
            GObject p = parent ?? GRoot.inst;
            SetXY((int)((p.width - width) / 2), (int)((p.height - height) / 2));
        }

        public void MakeFullScreen()
        {
            SetSize(GRoot.inst.width, GRoot.inst.height);
        }

        // Relations only matter when GRoot is resized, which this stand-in never does.
        public void AddRelation(GObject target, RelationType relationType) { }

        // Global means screen pixels: GRoot space times GRoot's content scale.
        public Vector2 LocalToGlobal(Vector2 pt)
        {
            // Only each ancestor's x and y are added; scale, pivot and rotation are ignored.
            // FairyGUI maps the point through every display transform instead.
            for (GObject o = this; o != null; o = o.parent) pt = new Vector2(pt.x + o.x, pt.y + o.y);
            float f = GRoot.inst.contentScaleFactor;
            return new Vector2(pt.x * f, pt.y * f);
        }

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            Vector2 origin = LocalToGlobal(new Vector2(0, 0));
            float f = GRoot.inst.contentScaleFactor;
            return new Vector2((pt.x - origin.x) / f, (pt.y - origin.y) / f);
        }

        public Rect TransformRect(Rect rect, GObject targetSpace)
        {
            Vector2 pt = targetSpace.GlobalToLocal(LocalToGlobal(new Vector2(rect.x, rect.y)));
            // Width and height are copied unchanged. FairyGUI transforms the rectangle itself, so
            // scaling between the two spaces changes its size there.
            return new Rect(pt.x, pt.y, rect.width, rect.height);
        }

        public GTweener TweenMoveX(float endValue, float duration) { return GTween.To(x, endValue, duration).SetTarget(this, TweenPropType.X); }
        public GTweener TweenMoveY(float endValue, float duration) { return GTween.To(y, endValue, duration).SetTarget(this, TweenPropType.Y); }
        public GTweener TweenScale(Vector2 endValue, float duration) { return GTween.To(scale, endValue, duration).SetTarget(this, TweenPropType.Scale); }
        public GTweener TweenFade(float endValue, float duration) { return GTween.To(alpha, endValue, duration).SetTarget(this, TweenPropType.Alpha); }
        public GTweener TweenRotate(float endValue, float duration) { return GTween.To(rotation, endValue, duration).SetTarget(this, TweenPropType.Rotation); }
    }
}

// Stand-in for FairyGUI's Window: a GRoot child with a content pane, a close button and the
// OnInit / show animation / hide animation lifecycle.
namespace FairyGUI
{
    public class Window : GComponent
    {
        private GComponent _contentPane;
        private GObject _closeButton;
        private bool _inited;

        public bool modal { get; set; }
        public bool isShowing { get { return parent != null; } }
        // Shown modal, its modal layer covers the stage: what lies under it takes no touch.
        internal bool coversStage { get { return modal && visible; } }

        public Window()
        {
            name = GetType().Name;
        }

        // The window takes the pane's size.
        public GComponent contentPane
        {
            get { return _contentPane; }
            set
            {
                if (_contentPane == value) return;
                if (_contentPane != null) RemoveChild(_contentPane);
                _contentPane = value;
                if (value == null) return;
                AddChild(value);
                SetSize(value.width, value.height);
            }
        }

        public GObject closeButton
        {
            get { return _closeButton; }
            set
            {
                _closeButton?.onClick.Remove(closeEventHandler);
                _closeButton = value;
                _closeButton?.onClick.Add(closeEventHandler);
            }
        }

        public void Show() { GRoot.inst.ShowWindow(this); }
        public void Hide() { if (isShowing) DoHideAnimation(); }
        public void HideImmediately() { GRoot.inst.HideWindowImmediately(this); }

        protected virtual void OnInit() { }
        protected virtual void OnShown() { }
        protected virtual void DoShowAnimation() { OnShown(); }
        protected virtual void DoHideAnimation() { HideImmediately(); }
        protected virtual void closeEventHandler(EventContext context) { Hide(); }

        // On joining the stage: OnInit the first time, then the show animation; the window's own
        // onAddedToStage listeners run after this.
        internal override void StageHook(bool added)
        {
            if (!added) return;
            if (!_inited)
            {
                _inited = true;
                OnInit();
            }
            DoShowAnimation();
        }

        public override void Dispose()
        {
            if (isDisposed) return;
            if (parent != null) HideImmediately();
            base.Dispose();
        }
    }
}

// Stand-in for FairyGUI's GRoot, Stage, UIContentScaler and UIPanel: the 720x1280 root everything
// visible hangs under, and the scene component that shows a package component on it.
using System.Linq;
using UnityEngine;

namespace FairyGUI
{
    public class GRoot : GComponent
    {
        private static GRoot _inst;

        public static GRoot inst { get { return _inst ?? (_inst = new GRoot()); } }
        public bool soundEnabled { get; private set; } = true;

        private GRoot()
        {
            name = "GRoot";
            SetSize(720, 1280);
            onStage = true;
        }

        internal static void Reset() { _inst = null; }

        // Screen pixels per GRoot unit; GRoot keeps its logical 720x1280 size whatever the design size.
        public float contentScaleFactor { get { return Screen.width > 0 ? Screen.width / width : 1; } }

        public void SetContentScaleFactor(int designResolutionX, int designResolutionY, UIContentScaler.ScreenMatchMode screenMatchMode) { }

        public void ShowWindow(Window win) { AddChild(win); }
        public void HideWindowImmediately(Window win) { if (win.parent != null) win.parent.RemoveChild(win); }

        public void EnableSound() { soundEnabled = true; }
        public void DisableSound() { soundEnabled = false; }

        // There is no sound output; a null clip is fine.
        public void PlayOneShotSound(AudioClip clip) { }
    }

    public class Stage
    {
        private static Stage _inst;

        public static Stage inst { get { return _inst ?? (_inst = new Stage()); } }
        // A tap lands on the UI while a modal window covers the stage.
        public static bool isTouchOnUI { get { return GRoot.inst.GetChildren().OfType<Window>().Any(w => w.coversStage); } }
        public float z { get; set; }

        internal static void Reset() { _inst = null; }
    }

    public class UIContentScaler
    {
        public enum ScreenMatchMode { MatchWidthOrHeight, MatchWidth, MatchHeight }
    }

    public class UIPanel : MonoBehaviour
    {
        public string packageName;
        public string componentName;
        private GComponent _ui;

        // Built on first use (or at Start) and put on GRoot below the windows and popups.
        public GComponent ui
        {
            get
            {
                if (_ui == null && !string.IsNullOrEmpty(packageName))
                {
                    _ui = UIPackage.CreateObject(packageName, componentName)?.asCom;
                    if (_ui == null) return null;
                    _ui.fromPanel = true;
                    int index = 0;
                    while (index < GRoot.inst.numChildren && GRoot.inst.GetChildAt(index).fromPanel) index++;
                    GRoot.inst.AddChildAt(_ui, index);
                }
                return _ui;
            }
        }

        private void Start()
        {
            var _ = ui;
        }

        private void OnDestroy()
        {
            _ui?.Dispose();
            _ui = null;
        }
    }
}

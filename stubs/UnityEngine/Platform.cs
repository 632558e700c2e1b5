// Stand-in for UnityEngine's Time, Debug, Screen, Application, Input, Handheld, GUILayout, AndroidJavaClass/Object,
// AsyncOperation and SceneManager.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Follows the simulated clock here, unlike Unity, where this is real time since start and
        /// keeps running while timeScale slows or pauses the game.
        /// </summary>
        public static float realtimeSinceStartup => time;
    }

    // One line per message on standard output; errors prefixed "ERROR: ".
    public static class Debug
    {
        static void Write(string prefix, object message) => Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("", message);
        public static void LogError(object message) => Write("ERROR: ", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("", string.Format(format, args));
        // The exception with its stack, without the frames of the reflection call that delivered the message.
        public static void LogException(Exception exception) => Write("ERROR: ", string.Join("\n", exception.ToString().Split('\n')
            .Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" InvokeStub_") && !l.Contains(" System.RuntimeMethodHandle."))));
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static int sleepTimeout { get; set; }
        // The device: 1080x1920.
        public static Resolution currentResolution => new Resolution { width = 1080, height = 1920 };
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
        internal static void ResetDefaults() { width = 1080; height = 1920; sleepTimeout = -2; }
        static Screen() { ResetDefaults(); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        // Sends OnApplicationQuit and ends the host after the current frame.
        public static void Quit()
        {
            if (EngineLoop.QuitRequested) return;
            EngineLoop.QuitRequested = true;
            EngineLoop.Broadcast("OnApplicationQuit");
        }
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing here; on a Unity handheld it vibrates the device.
        /// </summary>
        public static void Vibrate() { }
    }

    public sealed class GUILayoutOption { }

    public static class GUILayout
    {
        // True in the OnGUI pass after the host pressed this label.
        public static bool Button(string text, params GUILayoutOption[] options) => EngineLoop.GuiButton(text);
    }

    // Java calls go to standard output: "JNI class.method(arg1, arg2)".
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        static string Args(object[] args) => string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString()));
        void Write(string method, object[] args) => Console.Out.WriteLine("JNI " + className + "." + method + "(" + Args(args) + ")");

        /// <summary>
        /// Prints the call instead of running the Java method, and the constructor ignores its
        /// arguments.
        /// </summary>
        public void CallStatic(string method, params object[] args) => Write(method, args);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // Scene loading: progress rises over frames to 0.9; with allowSceneActivation the scene then activates (isDone).
    public class AsyncOperation
    {
        internal string sceneName;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        internal void Advance()
        {
            if (isDone) return;
            if (progress < 0.9f) progress = progress + 0.3f >= 0.89f ? 0.9f : progress + 0.3f;
            else if (allowSceneActivation)
            {
                progress = 1;
                isDone = true;
                EngineLoop.loads.Remove(this);
                EngineLoop.Guard(() => EngineLoop.onLoadScene?.Invoke(sceneName));
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { sceneName = sceneName };
            EngineLoop.loads.Add(op);
            return op;
        }
    }
}

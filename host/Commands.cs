// The typed commands of the host, one a line: wait, ui, scene, click, tap, native, pause, resume, gui, quit.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using FairyGUI;
using UnityEngine;

namespace Host
{
    public static class Commands
    {
        // Runs one command; false once the game should end (quit or Application.Quit).
        public static bool Run(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line.Substring(0, space), arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (cmd)
                {
                    case "": break;
                    case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                    case "ui": Console.Out.Write(StageRuntime.Dump()); break;
                    case "scene": Console.Out.Write(Scene()); break;
                    case "click": if (!StageRuntime.Click(arg)) Console.Out.WriteLine("click: no visible object " + arg); break;
                    case "tap": if (!EngineLoop.Tap(arg)) Console.Out.WriteLine("tap: no active object " + arg); break;
                    case "native": Native(arg); break;
                    case "pause": EngineLoop.Broadcast("OnApplicationPause", true); break;
                    case "resume": EngineLoop.Broadcast("OnApplicationPause", false); break;
                    case "gui": EngineLoop.PressGuiButton(arg); break;
                    case "quit": EngineLoop.Broadcast("OnApplicationQuit"); return false;
                    default: Console.Out.WriteLine("unknown command: " + line); break;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            return !EngineLoop.QuitRequested;
        }

        // Frames of 1/FrameRate seconds, kept to real time, so the game's own clocks (DateTime.Now) move with them.
        public static void Wait(float seconds)
        {
            float start = Time.time, end = start + seconds;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (Time.time < end - 1e-4f && !EngineLoop.QuitRequested)
            {
                EngineLoop.Step(1f / EngineLoop.FrameRate);
                long ahead = (long)((Time.time - start) * 1000) - clock.ElapsedMilliseconds;
                if (ahead > 0) System.Threading.Thread.Sleep((int)ahead);
            }
        }

        // The Android side's message to SDKWrapper.MessageHandler.
        public static void Native(string json)
        {
            var go = EngineLoop.Roots.FirstOrDefault(g => g.name == "SDKWrapper" && g.activeInHierarchy && g.GetComponent<SDKWrapper>() != null);
            (go != null ? go.GetComponent<SDKWrapper>() : SDKWrapper.Instance).MessageHandler(json);
        }

        // Active objects, indented by depth, with tag, world position and components (a playing AudioSource with its clip, and muted when it is).
        public static string Scene()
        {
            var sb = new StringBuilder();
            foreach (var root in EngineLoop.Roots) if (root.activeSelf) Scene(root.transform, 0, sb);
            return sb.ToString();
        }

        static void Scene(Transform t, int depth, StringBuilder sb)
        {
            var p = t.position;
            sb.Append(' ', depth * 2).Append(t.name);
            if (t.tag != "Untagged") sb.Append(" #").Append(t.tag);
            sb.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z));
            var comps = t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c is AudioSource a && a.isPlaying ? "AudioSource(" + a.clip.name + (a.mute ? ", muted)" : ")") : c.GetType().Name).ToArray();
            if (comps.Length > 0) sb.Append(" [").Append(string.Join(", ", comps)).Append(']');
            sb.Append('\n');
            foreach (Transform child in t) if (child.gameObject.activeSelf) Scene(child, depth + 1, sb);
        }
    }
}

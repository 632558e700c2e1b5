// The start: builds the loading scene (or the collide scene) and runs the commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var output = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = false };
            Console.SetOut(output);
            if (args.Contains("--debug")) Scripts.Utils.Debug.IsDebugVersion = true;
            EngineLoop.Reset();
            if (args.Contains("collide")) Scenes.BuildCollide(); else Scenes.BuildLoading();
            output.Flush();

            // Typed at a terminal, frames run in real time while no line is pending; piped input only runs `wait`.
            bool live = !Console.IsInputRedirected;
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string l;
                while ((l = Console.In.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!EngineLoop.QuitRequested)
            {
                string line;
                if (!lines.TryTake(out line, live ? 1000 / EngineLoop.FrameRate : -1))
                {
                    if (lines.IsCompleted) break;
                    EngineLoop.Step(1f / EngineLoop.FrameRate);
                    output.Flush();
                    continue;
                }
                bool go = Commands.Run(line);
                output.Flush();
                if (!go) break;
            }
            output.Flush();
            return 0;
        }
    }
}

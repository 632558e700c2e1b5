using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Starts the game as the host does, with fresh static state and its own PlayerPrefs file, and
/// drives frames with a fixed step.
/// </summary>
public static class GameRun
{
    public const float Step = 1f / 40;

    public static void Fresh(bool keepSave = false)
    {
        if (!keepSave || EngineLoop.PlayerPrefsPath == null || !EngineLoop.PlayerPrefsPath.Contains("game-tests"))
        {
            EngineLoop.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
        }
        EngineLoop.Reset();
        if (statics == null)
        {
            statics = new Dictionary<FieldInfo, object>();
            foreach (Type type in typeof(Player).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition) continue;
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsLiteral && !field.IsInitOnly) statics[field] = field.GetValue(null);
                }
            }
        }
        foreach (var pair in statics) pair.Key.SetValue(null, pair.Value);
    }

    static Dictionary<FieldInfo, object> statics;

    public static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += Step) EngineLoop.Step(Step);
    }

    /// <summary>
    /// The loading screen, then MainScene, as `dotnet run --project host` starts them.
    /// </summary>
    public static void Start(bool keepSave = false)
    {
        Fresh(keepSave);
        Host.Scenes.BuildLoading();
        Frames(3);
    }

    public static GameObject Find(string name)
    {
        return EngineLoop.Roots.Select(g => Find(g.transform, name)).FirstOrDefault(g => g != null);
    }

    static GameObject Find(Transform t, string name)
    {
        if (!t.gameObject.activeInHierarchy) return null;
        if (t.name == name) return t.gameObject;
        foreach (Transform child in t)
        {
            var found = Find(child, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// The HUD view of MainUIView.
    /// </summary>
    public static FairyGUI.GComponent Hud => EngineLoop.Roots.First(g => g.name == "HUD").GetComponent<FairyGUI.UIPanel>().ui;

    /// <summary>
    /// Runs frames until the condition holds; false after the given seconds.
    /// </summary>
    public static bool Until(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds; t += Step)
        {
            if (done()) return true;
            EngineLoop.Step(Step);
        }
        return done();
    }

    /// <summary>
    /// A tap that counts: the game takes taps 200 ms of real time apart, from the Player's creation on.
    /// </summary>
    public static void Tap(string name)
    {
        System.Threading.Thread.Sleep(210);
        Run("tap " + name);
    }

    public static void Run(string command)
    {
        Host.Commands.Run(command);
    }
}

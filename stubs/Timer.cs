// Stand-in for the Timer that the game registers its countdowns with (global namespace), written from its callers.
// Each timer keeps the time left and counts it down once a frame by the time passed since its last tick (game time,
// or real time when asked); paused, it does not count. At zero it calls onComplete and ends, or starts again when
// looped; onUpdate gets the time elapsed each frame. Cancel, or a destroyed owner, ends it. Nothing fires inside Register.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Timer
{
    static readonly List<Timer> running = new List<Timer>();

    readonly float duration;
    readonly Action onComplete;
    readonly Action<float> onUpdate;
    readonly bool looped, realTime, owned;
    readonly MonoBehaviour owner;
    float timeLeft, lastTick;
    bool paused, cancelled, finished;

    Timer(float duration, Action onComplete, Action<float> onUpdate, bool looped, bool realTime, MonoBehaviour owner)
    {
        this.duration = timeLeft = duration;
        this.onComplete = onComplete;
        this.onUpdate = onUpdate;
        this.looped = looped;
        this.realTime = realTime;
        this.owner = owner;
        owned = owner != null;
        lastTick = Clock;
    }

    float Clock => realTime ? Time.realtimeSinceStartup : Time.time;

    public bool isCancelled => cancelled || (owned && owner == null);
    public bool isPaused => paused;

    public static Timer Register(float duration, Action onComplete, Action<float> onUpdate = null, bool isLooped = false,
        bool useRealTime = false, MonoBehaviour autoDestroyOwner = null)
    {
        var timer = new Timer(duration, onComplete, onUpdate, isLooped, useRealTime, autoDestroyOwner);
        running.Add(timer);
        return timer;
    }

    public static void CancelAllRegisteredTimers()
    {
        foreach (var timer in running) timer.cancelled = true;
        running.Clear();
    }

    public void Cancel() { cancelled = true; }
    public void Pause() { paused = true; }
    public void Resume() { paused = false; }

    // Called once per frame by the engine loop; timers registered during the ticks wait for the next frame.
    internal static void UpdateAllTimers()
    {
        foreach (var timer in running.ToArray()) timer.Tick();
        running.RemoveAll(t => t.finished || t.isCancelled);
    }

    void Tick()
    {
        float passed = Clock - lastTick;
        lastTick = Clock;
        if (paused || finished || isCancelled) return;
        timeLeft -= passed;
        if (onUpdate != null) EngineLoop.Guard(() => onUpdate(duration - Math.Max(timeLeft, 0)));
        if (timeLeft > 1e-5f || isCancelled) return;
        if (onComplete != null) EngineLoop.Guard(onComplete);
        if (looped) timeLeft = duration;
        else finished = true;
    }
}

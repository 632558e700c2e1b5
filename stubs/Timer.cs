// Stand-in for the UnityTimer asset's Timer (global namespace): Register, Cancel, Pause/Resume, ticked once per frame
// from Time.time by the engine loop; a timer never fires inside Register.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Timer
{
    static readonly List<Timer> timers = new List<Timer>();
    static readonly List<Timer> timersToAdd = new List<Timer>();

    readonly Action onComplete;
    readonly Action<float> onUpdate;
    readonly MonoBehaviour autoDestroyOwner;
    readonly bool hasAutoDestroyOwner;
    float startTime, lastUpdateTime;
    float? elapsedBeforePause, elapsedBeforeCancel;

    public float duration { get; private set; }
    public bool isLooped { get; set; }
    public bool usesRealTime { get; private set; }
    public bool isCompleted { get; private set; }
    public bool isPaused => elapsedBeforePause.HasValue;
    // Also true once the owner given to Register is destroyed.
    public bool isCancelled => elapsedBeforeCancel.HasValue || isOwnerDestroyed;
    public bool isDone => isCompleted || isCancelled;
    bool isOwnerDestroyed => hasAutoDestroyOwner && autoDestroyOwner == null;

    Timer(float duration, Action onComplete, Action<float> onUpdate, bool isLooped, bool usesRealTime, MonoBehaviour owner)
    {
        this.duration = duration;
        this.onComplete = onComplete;
        this.onUpdate = onUpdate;
        this.isLooped = isLooped;
        this.usesRealTime = usesRealTime;
        autoDestroyOwner = owner;
        hasAutoDestroyOwner = owner != null;
        startTime = lastUpdateTime = Now;
    }

    float Now => usesRealTime ? Time.realtimeSinceStartup : Time.time;
    float FireTime => startTime + duration;

    public static Timer Register(float duration, Action onComplete, Action<float> onUpdate = null, bool isLooped = false,
        bool useRealTime = false, MonoBehaviour autoDestroyOwner = null)
    {
        var timer = new Timer(duration, onComplete, onUpdate, isLooped, useRealTime, autoDestroyOwner);
        timersToAdd.Add(timer);
        return timer;
    }

    public static void Cancel(Timer timer) { timer?.Cancel(); }
    public static void Pause(Timer timer) { timer?.Pause(); }
    public static void Resume(Timer timer) { timer?.Resume(); }

    public static void CancelAllRegisteredTimers()
    {
        foreach (var t in timers) t.Cancel();
        foreach (var t in timersToAdd) t.Cancel();
        timers.Clear();
        timersToAdd.Clear();
    }

    public void Cancel()
    {
        if (isDone) return;
        elapsedBeforeCancel = GetTimeElapsed();
        elapsedBeforePause = null;
    }

    public void Pause()
    {
        if (isPaused || isDone) return;
        elapsedBeforePause = GetTimeElapsed();
    }

    public void Resume()
    {
        if (!isPaused || isDone) return;
        elapsedBeforePause = null;
    }

    public float GetTimeElapsed()
    {
        if (isCompleted) return duration;
        return elapsedBeforeCancel ?? elapsedBeforePause ?? Math.Min(Now - startTime, duration);
    }


    // Called once per frame by the engine loop.
    internal static void UpdateAllTimers()
    {
        timers.AddRange(timersToAdd);
        timersToAdd.Clear();
        foreach (var t in timers.ToArray()) t.Update();
        timers.RemoveAll(t => t.isDone);
    }

    void Update()
    {
        if (isDone) return;
        if (isPaused)
        {
            startTime += Now - lastUpdateTime;
            lastUpdateTime = Now;
            return;
        }
        lastUpdateTime = Now;
        if (onUpdate != null) Guard(() => onUpdate(GetTimeElapsed()));
        if (Now >= FireTime - 1e-5f && !isDone)
        {
            if (onComplete != null) Guard(onComplete);
            if (isLooped) startTime = Now;
            else isCompleted = true;
        }
    }

    static void Guard(Action a)
    {
        try { a(); }
        catch (Exception e) { UnityEngine.Debug.LogException(e); }
    }
}

/*
 * Shows a text countdown inside a container. StartCountdown makes the unit visible and registers
 * one timer that rewrites the text on each update. When time is up, the timer disables the unit
 * and runs the caller's callback.
 */
using FairyGUI;
using Scripts.Utils;

internal class CountdownUnitController
{
    protected GComponent container;
    protected GTextField countdownText;
    protected Timer timer;

    public CountdownUnitController(GComponent component)
    {
        container = component;
        countdownText = component.GetChild("text").asTextField;
        Enable(false);
    }

    public GComponent Container
    {
        get => container;
    }
    
    /// <summary>
    /// Disabling cancels any running timer. This method never hides the container itself and leaves
    /// that to overrides.
    /// </summary>
    public virtual void Enable(bool enable)
    {
        if (!enable && timer != null)
        {
            timer.Cancel();
        }

        if (!container.visible && !enable) return;

        container.visible = true;
    }

    public virtual void StartCountdown(int duration, System.Action onComplete = null)
    {
        Enable(true);
        updateCountdownText(duration);
        // Restarting cancels the previous timer first, so only the newest countdown drives the
        // text.
        if (timer != null)
        {
            timer.Cancel();
        }

        timer = Timer.Register(duration, () =>
        {
            Enable(false);
            onComplete?.Invoke();
        }, (s) =>
        {
            // The update value is truncated and subtracted: duration 60 with s of 12.7 shows 48.
            updateCountdownText(duration - (int) s);
        });
    }

    private void updateCountdownText(int duration)
    {
        countdownText.text = StringFormat.TransformCountdown(duration);
    }
}

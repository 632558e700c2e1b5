/*
 * Countdown that pairs a time text with an image whose fill shows the share of a longer total
 * period already elapsed.
 */
using FairyGUI;
using Scripts.Utils;

internal class ImageCountdownUnitController
{
    protected GImage countdownImage;
    protected GTextField countdownText;
    protected Timer timer;

    public ImageCountdownUnitController(GImage countdownImage, GTextField countdownText)
    {
        this.countdownImage = countdownImage;
        this.countdownText = countdownText;
    }

    public virtual void StartCountdown(int duration, int totalDuration, System.Action onComplete = null)
    {
        if (timer != null)
        {
            timer.Cancel();
        }

        // A zero duration shows a full image and 00:00 without starting a timer, so onComplete is
        // not invoked.
        if (duration == 0)
        {
            countdownImage.fillAmount = 1;
            countdownText.text = "00:00";
            return;
        }

        updateCountdownText(duration);
        timer = Timer.Register(duration, () =>
        {
            onComplete?.Invoke();
        }, (s) =>
        {
            // The fill counts time spent before this countdown: with total 100 and duration 40, s
            // of 10 gives (10 + 60) / 100 = 0.7.
            countdownImage.fillAmount = (s + (totalDuration - duration)) / totalDuration;
            updateCountdownText(duration - (int)s);
        });
    }

    private void updateCountdownText(int duration)
    {
        countdownText.text = StringFormat.TransformCountdown(duration);
    }
}

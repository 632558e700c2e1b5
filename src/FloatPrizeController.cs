/*
 * Shows a floating prize button on the root UI and keeps it moving with self-restarting tweens
 * until it is clicked or leaves the screen. StartPlay creates the button, picks its icon by prize
 * type, adds it to GRoot and starts three loops (position, vertical pivot, scale), each of which
 * starts its next tween from its own OnComplete. A 20-second timer then stops those loops,
 * restarts pivot and scale, and sends the button toward a random off-screen corner, disposing it
 * on arrival. A click disposes it early, cancels the timer and opens the prize alert box.
 */
using System;
using System.Threading;
using FairyGUI;
using UnityEngine;

internal class FloatPrizeController
{
    private GObject floatTarget;

    private bool switcherScale;

    private bool switcherPivotY;

    /// <summary>
    /// Scale alternates between START_SCALE and END_SCALE, one second per leg.
    /// </summary>
    private const float START_SCALE = 0.72f;

    private const float END_SCALE = 0.92f;

    private global::Timer _timer;

    public FloatPrizeController()
    {
        
    }

    public void StartPlay(PrizeType prizeType)
    {
        // No button is shown while the shop panel is open.
        if (ShopPanel.IsShowing)
        {
            return;
        }

        // A button that still has a parent is already floating, so a second one is not created;
        // removed buttons have no parent and let a new one start.
        if (floatTarget != null && floatTarget.parent != null)
        {
            return;
        }

        floatTarget = UIPackage.CreateObject("common", "button_float");
        floatTarget.scale = new Vector2(START_SCALE, START_SCALE);

        // Prize types other than these three keep the default icon of button_float.
        switch (prizeType)
        {
            case PrizeType.FloatGold:
                {
                    floatTarget.icon = UIPackage.GetItemURL("effect", "mianfeijinbi");
                }
                break;
            case PrizeType.FloatGold2:
                {
                    floatTarget.icon = UIPackage.GetItemURL("effect", "shipinjinbi");
                }
                break;
            case PrizeType.FloatDiamond:
                {
                    floatTarget.icon = UIPackage.GetItemURL("effect", "zuanshi");
                }
                break;
        }

        floatTarget.onClick.Add(() =>
        {
            // Tweens are killed before disposal so no loop callback starts another tween on the
            // disposed button.
            GTween.Kill(floatTarget);
            floatTarget.RemoveFromParent();
            floatTarget.Dispose();
            _timer.Cancel();

            PrizeManager.Instance.ShowPrizeAlertBox(prizeType, () =>
            {
                Player.GetInstance().Achievement.Validate(AchievementCondition.FloatGold);
            });

            VibrationManager.TriggerLightImpact();
        });

        GRoot.inst.AddChild(floatTarget);

        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.REFRESH_TOUCH_LAYER_Z_ORDER);

        loopTweenXY();
        loopTweenPivotY();
        loopTweenScale();

        _timer = Timer.Register(20f, () =>
        {
            GTween.Kill(floatTarget);
            // Kill also stopped the pivot and scale loops, so they are restarted here; the
            // position loop is not, because the exit tween below replaces it.
            loopTweenPivotY();
            loopTweenScale();

            // Each axis picks a point one full button size beyond either edge, giving four
            // corners; on a 1080-wide root with a 100-wide button x is -100 or 1180.
            float[] optionX = new float[] {0 - floatTarget.width, GRoot.inst.width + floatTarget.width};
            float[] optionY = new float[] {0 - floatTarget.height, GRoot.inst.height + floatTarget.height};
            GTween.To(floatTarget.xy, new Vector2(optionX[UnityEngine.Random.Range(0, optionX.Length)], optionY[UnityEngine.Random.Range(0, optionY.Length)]), UnityEngine.Random.Range(8f, 12f))
                .SetTarget(floatTarget, TweenPropType.XY)
                .SetEase(EaseType.QuadOut)
                .OnComplete(()=> 
            {
                GTween.Kill(floatTarget);
                floatTarget.RemoveFromParent();
                floatTarget.Dispose();
                _timer.Cancel();
            });
        });
    }

    private void loopTweenXY()
    {
        // Picks a random point at least 80 units from every edge, reached in 8 to 12 seconds, then
        // picks another.
        GTween.To(floatTarget.xy, new Vector2(UnityEngine.Random.Range(80, GRoot.inst.width - 80), UnityEngine.Random.Range(80, GRoot.inst.height - 80)), UnityEngine.Random.Range(8f, 12f))
            .SetTarget(floatTarget, TweenPropType.XY)
            .SetEase(EaseType.QuadOut)
            .OnComplete(() =>
            {
                loopTweenXY();
            });
    }

    private void loopTweenPivotY()
    {
        // The flag flips before tweening, so the first call moves pivotY to 0 and the next back to
        // 1, four seconds each.
        switcherPivotY = !switcherPivotY;
        GTween.To(floatTarget.pivotY, switcherPivotY ? 0 : 1, 4)
            .SetTarget(floatTarget)
            .OnUpdate((GTweener tweener) =>
            {
                // A single-float tween carries its value in x, so only that component is used.
                floatTarget.pivotY = tweener.value.x;
            })
            .OnComplete(() =>
            {
                loopTweenPivotY();
            });
    }

    private void loopTweenScale()
    {
        // The first call sets the flag true and tweens to 0.72, the scale already set in
        // StartPlay, so the first second holds still before growing to 0.92.
        switcherScale = !switcherScale;
        GTween.To(floatTarget.scale, new Vector2(switcherScale ? START_SCALE : END_SCALE, switcherScale ? START_SCALE : END_SCALE), 1)
            .SetTarget(floatTarget, TweenPropType.Scale)
            .OnComplete(() =>
            {
                loopTweenScale();
            });
    }
}

/*
 * Plays the flying-icon animation for one batch of gold or diamond winnings. The constructor does
 * all the work: it picks an icon count from the prize, posts the start notifications, spawns the
 * icons near screen centre, and tweens each one outward and then to the matching currency counter.
 * Each arriving icon is removed from floatTargetList and posts ON_DROP_PRIZE with the shared
 * batchDropPrize. The icon that empties the list also posts ON_DROP_PRIZE_END and turns the touch
 * layer back off. Callers keep no reference, but the tween callbacks capture this object's fields
 * and keep it reachable until the last icon lands.
 */
using System;
using System.Collections.Generic;
using Coffee.UIExtensions;
using FairyGUI;
using NotificationCenter;
using Scripts.Dafanpai;
using Scripts.Dafanpai.Config;
using UnityEngine;

internal class BatchDropController
{
    /// <summary>
    /// Icons still in flight; when this list becomes empty, the whole batch is finished.
    /// </summary>
    private List<GObject>       floatTargetList  = new List<GObject>();
    private BatchDropPrize batchDropPrize;

    public BatchDropController(DropPrizeType prizeType, double prize = 10)
    {
        int iconCount = 5;
        switch (prizeType)
        {
            case DropPrizeType.GOLD:
                // Gold starts at five icons and adds one per 200 above 1000, capped at 50. A prize
                // of 3000 gives 5 + 10 = 15 icons, and 20000 gives 100, which is capped to 50.
                if (prize <= 1000)
                {
                    iconCount = 5;
                }
                else if (prize > 1000)
                {
                    iconCount += (int) ((prize - 1000) / 200);
                    if (iconCount > 50)
                    {
                        iconCount = 50;
                    }
                }
                                
                // The sound plays once per batch, not once per icon.
                GRoot.inst.PlayOneShotSound((UIPackage.GetItemAsset("sound", "jinbi") as NAudioClip).nativeClip);
                break;
            case DropPrizeType.DIAMOND:
                // One icon per whole diamond, at least 1 and capped at 100.
                iconCount = (int) prize;
                    
                if (iconCount < 1)
                {
                    iconCount = 1;
                }
                if (iconCount > 100)
                {
                    iconCount = 100;
                }
                    
                GRoot.inst.PlayOneShotSound((UIPackage.GetItemAsset("sound", "zuanshi") as NAudioClip).nativeClip);
                break;
        }

        // The DropPrizeItem carries the prize and icon count to ON_DROP_PRIZE_START listeners. The
        // smaller BatchDropPrize keeps only type and batchId, for the per-icon and end
        // notifications.
        var dropPrizeItem = new DropPrizeItem(prizeType, prize, iconCount);
        batchDropPrize = new BatchDropPrize()
        {
            type = prizeType,
            batchId = dropPrizeItem.batchId
        };
        
        // The touch layer is enabled before any icon exists and disabled only when the last icon
        // lands.
        NotificationManager.Instance.PostNotification(Notification.ENABLE_TOUCH_LAYER, Notification.Create(true));
        NotificationManager.Instance.PostNotification(Notification.ON_DROP_PRIZE_START, Notification.Create(dropPrizeItem));

        
        float moveDuration = 0f;
        float scaleDuration = 0f;
        
        
        // Diamonds keep this y and change only x; gold changes both.
        var target = new Vector2(0, PrizeDropController.OffsetY);
        for (var i = 0; i < iconCount; i++)
        {
            GObject view = null;

            // Declared per icon. Gold raises it to 280 after placing its view, so only the outward
            // tween uses the wider spread.
            var radiusRange = 160;
            switch (prizeType)
            {
                case DropPrizeType.GOLD:
                    moveDuration = 0.4f;
                    scaleDuration = 0.4f;
                    
                    var disasterId = Player.GetInstance().GetCurrentDisasterId();
                    var coin = PoolManager.GetInstance().getPoolObject(loadConfig.GetInstance().GetDisasterCoinPrefab(disasterId));
                    coin.transform.localScale = new Vector3(100, 100, 100);
                    coin.transform.Rotate(new Vector3(90, 0, 0));
                    // Spins the coin about z by a random whole amount from 1 to 3 over eight
                    // seconds; the integer Range excludes 4.
                    iTween.RotateBy(coin, new Vector3(0, 0,  UnityEngine.Random.Range(1, 4)), 8);
                    
                    view = UIPackage.CreateObject("common", "float_holder");

                    // The 3D coin is hosted inside the first child graph of float_holder through a
                    // GoWrapper.
                    view.asCom.GetChildAt(0).asGraph.SetNativeObject(new GoWrapper(coin));
                    view.xy = new Vector2(GRoot.inst.width / 2f + UnityEngine.Random.Range(-radiusRange, radiusRange), GRoot.inst.height / 2f +  UnityEngine.Random.Range(-radiusRange, radiusRange));
                    target.x = PrizeDropController.GoldOffsetX + 24 + 12;
                    target.y = PrizeDropController.OffsetY - 24;
                    radiusRange = 280;
                    break;
                case DropPrizeType.DIAMOND:
                    moveDuration = 0.4f;
                    scaleDuration = 0.4f;

                    view = UIPackage.CreateObject("common", "button_float");
                    view.width = 120;
                    view.height = 120;
                    view.scale = new Vector2(0.6f, 0.6f);
                    view.icon = UIPackage.GetItemURL("dafanpai", "ico-zuanshi");

                    target.x = PrizeDropController.DiamondOffsetX + 24;
                    break;
            }

            if (view != null)
            {
                floatTargetList.Add(view);
                // Every icon, of either type, starts 200 units above screen centre; this replaces
                // the random gold position set above.
                view.xy = new Vector2(GRoot.inst.width / 2f, GRoot.inst.height / 2f - 200);

                // Vertical spread is 20 to 199 with a random sign. Results below -80 are pulled
                // back by 40 to 119 (for example -150 + 60 = -90), so fewer icons fly far upward.
                var offsetY = UnityEngine.Random.Range(20, 200) * (
                                  UnityEngine.Random.value < 0.5 ? 1 : -1);

                if (offsetY < -80)
                {
                    offsetY += UnityEngine.Random.Range(40, 120);
                }
                
                GTween.To(view.xy,
                        new Vector2(
                            view.x + UnityEngine.Random.Range(0, radiusRange) * (
                                UnityEngine.Random.value < 0.5 ? 1 : -1),
                            view.y + offsetY),
                        UnityEngine.Random.Range(0.2f, 0.4f))
                    .SetTarget(view, TweenPropType.XY)
                    .SetEase(EaseType.Linear)
                    .OnComplete(tc =>
                    {
                        // After a 0.1 s delay the icon grows to 0.68 while the homing move runs.
                        GTween.To((tc.target as GObject).scale, new Vector2(0.68f, 0.68f), scaleDuration).SetTarget(tc.target, TweenPropType.Scale)
                            .SetEase(EaseType.Linear).OnComplete(cb =>
                            {
                            }).SetDelay(0.1f);
                        
                        // Homing takes 0.2 to 0.8 s after a 0.1 to 0.2 s delay, so icons arrive
                        // staggered rather than together.
                        GTween.To((tc.target as GObject).xy, target,
                                moveDuration + UnityEngine.Random.Range(-0.2f, 0.4f))
                            .SetTarget(tc.target, TweenPropType.XY)
                            .SetEase(EaseType.Linear)
                            .OnComplete(cb =>
                            {
                                var t = cb.target as GObject;

                                floatTargetList.Remove(t);
                                // For the last icon, END is posted before that icon's own
                                // ON_DROP_PRIZE, so listeners see the end notification ahead of
                                // the final per-icon one.
                                if (floatTargetList.Count == 0)
                                {
                                    NotificationManager.Instance.PostNotification(Notification.ON_DROP_PRIZE_END, Notification.Create(batchDropPrize));
                                    NotificationManager.Instance.PostNotification(Notification.ENABLE_TOUCH_LAYER, Notification.Create(false));
                                }
                                
                                t.RemoveFromParent();
                                t.Dispose();
                                    
                                
                                NotificationManager.Instance.PostNotification(Notification.ON_DROP_PRIZE, Notification.Create(batchDropPrize));
                                
                            }).SetDelay(UnityEngine.Random.Range(0.1f, 0.2f));
                    });
                GRoot.inst.AddChild(view);
            }
        }
    }
}

/*
 * Holds the shared counter target offsets and two entry points for coin effects. DropPrize starts
 * a batch fly-to-counter animation for a prize. PopupCoin spawns a pooled coin effect that bursts
 * upward, drops back while fading, and then disposes itself.
 */
using FairyGUI;
using UnityEngine;

public class PrizeDropController
{
    public static int OffsetY = 56;
    public static int GoldOffsetX = 150;
    public static int DiamondOffsetX = 350;
    
    /// <summary>
    /// Copies of the starting offsets, 150 and 350, taken at static initialisation, so they keep
    /// those values if the public offsets are reassigned.
    /// </summary>
    public static int OriginGoldOffsetX = GoldOffsetX;
    public static int OriginDiamondOffsetX = DiamondOffsetX;

    public static void DropPrize(DropPrizeType prizeType, double prize = 10)
    {
        new BatchDropController(prizeType, prize);
    }

    public static void PopupCoin(Vector2 position, int count = 1, GComponent container = null)
    {
        // The argument is overwritten, so each call spawns exactly one coin.
        count = 1;
        var path =
            loadConfig.GetInstance().GetDisasterCoinEffectPrefab(Player.GetInstance().GetCurrentDisasterId());
        
        for (var i = 0; i < count; i++)
        {
            var view = UIPackage.CreateObject("common", "float_holder").asCom;

            var coin = PoolManager.GetInstance().getPoolObject(path);
            coin.transform.localScale = new Vector3(160, 160, 160);
            view.GetChildAt(0).asGraph.SetNativeObject(new GoWrapper(coin));
            view.xy = position;

            // Rises with ExpoOut, shifting up to 80 units sideways and about 120 to 160 units
            // upward. It then falls 60 to 119 units while fading over 0.4 to 0.8 s, and the end of
            // the fade removes and disposes it.
            GTween.To(view.xy,
                    new Vector2(view.x + Random.Range(-80, 80), view.y + Random.Range(-120, -160)), Random.Range(0.6f, 0.8f))
                .SetTarget(view, TweenPropType.XY)
                .SetEase(EaseType.ExpoOut)
                .OnComplete(tc =>
                {
                    var t = tc.target as GObject;
                    
                    t.TweenMoveY(t.y + Random.Range(60, 120), 0.32f + Random.Range(-0.1f, 0.2f))
                        .SetEase(EaseType.Linear);
                    t.TweenFade(0, 0.4f + Random.Range(0f, 0.4f)).OnComplete(() =>
                    {
                        t.RemoveFromParent();
                        t.Dispose();
                    });
                });
            if (container != null)
            {
                container.AddChild(view);
            }
            else
            {
                GRoot.inst.AddChild(view);
            }
        }
    }
    
}

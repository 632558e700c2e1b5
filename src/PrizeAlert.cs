/*
 * Prize popup for gold or diamonds that closes on any click. Its stage handlers announce through
 * the prize_alert_showed notification when it appears and disappears, and PrizeAlertBox hides
 * itself while it shows. Removing the popup from the stage starts the prize drop for its type.
 */
using FairyGUI;
using NotificationCenter;
using Scripts.Utils;
using UnityEngine;

public class PrizeAlert : BaseAnimationWindow
{
    /// <summary>
    /// The values double as page indexes of the content's c1 controller.
    /// </summary>
    public static class PrizeType
    {
        public const int GOLD = 0;
        public const int DIAMOND = 1;
    }

    private int _type;
    private double _prize;
    private Controller _controller;
    private System.Action _onClose;

    public PrizeAlert(int type, double prize, System.Action onClose = null) : base("common", "jianglitanchuang", true)
    {
        _type = type;
        _prize = prize;
        _onClose = onClose;
    }
    
    /// <summary>
    /// Leaves _prize at 0, so the amount text is hidden.
    /// </summary>
    public PrizeAlert(int type, System.Action onClose = null) : base("common", "jianglitanchuang", true)
    {
        _type = type;
        _onClose = onClose;
    }

    protected override void OnInit()
    {
        base.OnInit();

        contentPane.GetController("c1").selectedIndex = _type;
        
        PrizeManager.Instance.RegisterTransitionChapterCoinLoader(
            contentPane.GetChild("coin_big").asCom.GetChild("icon").asLoader);

        if (_type == PrizeType.GOLD || _type == PrizeType.DIAMOND)
        {
            var text = contentPane.GetChild("text").asTextField;
            if (_prize == 0)
            {
                text.visible = false;
            }
            else
            {
                text.text = StringFormat.FormatMoney(_prize);
            }
        }

        // The handler sits on the whole window, so a click anywhere closes it.
        onClick.Add(() =>
        {
            Hide();
            _onClose?.Invoke();
        });
    }

    protected override void AddedToStage(EventContext context)
    {
        base.AddedToStage(context);
        
        NotificationManager.Instance.PostNotification(
            "prize_alert_showed",
            Notification.Create(true));
        // Any type other than GOLD is reported as a diamond prize.
        NotificationManager.Instance.PostNotification(
            Notification.SHOW_PRIZE_ALERT, 
            Notification.Create(new BasePrizeItem(_type == PrizeType.GOLD ? DropPrizeType.GOLD : DropPrizeType.DIAMOND, _prize)));
    }

    protected override void RemovedFromStage(EventContext context)
    {
        base.RemovedFromStage(context);
        
        NotificationManager.Instance.PostNotification(
            "prize_alert_showed",
            Notification.Create(false));
        // The drop starts as the popup leaves the stage, after the closing notification has been
        // posted.
        if (_type == PrizeType.GOLD)
        {
            PrizeDropController.DropPrize(DropPrizeType.GOLD, _prize);
        }
        else if (_type == PrizeType.DIAMOND)
        {
            PrizeDropController.DropPrize(DropPrizeType.DIAMOND, _prize);
        }
    }
}

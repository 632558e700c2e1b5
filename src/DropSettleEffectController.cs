/*
 * Drives one header widget's currency counter and icon while drop animations land.
 * ON_DROP_PRIZE_START records a DropData per batchId: its start is the current balance minus the
 * prize, and its step is the prize divided by the icon count. Each ON_DROP_PRIZE pulses the icon
 * and tweens the text through the next step; when a batch's remaining count reaches zero, its
 * entries are removed. While _isDropping is set, UpdateView leaves the text alone so the count-up
 * is not overwritten, and once every batch is gone an UPDATE notification shows the real balance.
 * Observers are tied to the container being on stage.
 */
using System.Collections.Generic;
using FairyGUI;
using NotificationCenter;
using Scripts.Dafanpai;
using Scripts.Utils;
using UnityEngine;

/// <summary>
/// Per-batch count-up state. startValue is the value shown so far and advances by one singleCount
/// per landed icon, arriving at endValue after the batch's last icon.
/// </summary>
internal class DropData
{
    public long batchId;
    public double startValue;
    public double endValue;
    public double singleCount;
}

public class DropSettleEffectController
{
    /// <summary>
    /// Three maps keyed by batchId, filled together at start and removed together when a batch's
    /// last icon has counted up; the all-empty check below relies on that.
    /// </summary>
    private Dictionary<long, DropPrizeItem> batchDropData = new Dictionary<long, DropPrizeItem>();
    private Dictionary<long, DropData> dropData = new Dictionary<long, DropData>();
    private Dictionary<long, int> dropCount = new Dictionary<long, int>();
    
    private DropPrizeType _type;
    private GObject       _icon;
    private GTextField    _text;
    
    /// <summary>
    /// _isDropping stops UpdateView from writing the real balance over the count-up; _enable gates
    /// every handler.
    /// </summary>
    private bool          _isDropping;
    private bool          _enable;


    public DropSettleEffectController(GComponent container, DropPrizeType type)
    {
        this._type = type;
        this._icon = container.GetChild("icon");
        this._text = container.GetChild("text").asTextField;
        
        // Observers follow stage membership; construction also registers them once directly.
        container.onAddedToStage.Add(() =>
        {
            this.registerNotification();
        });
        container.onRemovedFromStage.Add(() =>
        {
            this.unregisterNotification();
            
            // A balance refresh is broadcast only when no drop is running. This controller has
            // just unregistered, so only other listeners receive it.
            if (!_isDropping)
            {
                if (this._type == DropPrizeType.GOLD)
                {
                    NotificationManager.Instance.PostNotification(Notification.UPDATE_GOLD);
                }
                else if (this._type == DropPrizeType.DIAMOND)
                {
                    NotificationManager.Instance.PostNotification(Notification.UPDATE_DIAMOND);
                }
            }
            
            // This kills the count-up tweens targeted at this controller, so their completion
            // callbacks never run for the remaining icons; their batches are dropped with them.
            GTween.Kill(this);
            this.batchDropData.Clear();
            this.dropData.Clear();
            dropCount.Clear();
            
            // Also clears _isDropping and stops the handlers until Enable(true) is called again.
            this.Enable(false);
        });
        
        this.Enable(true);
        
        
        this.registerNotification();
    }

    public void Enable(bool enable)
    {
        this._enable = enable;

        if (enable)
        {
            // Enabling shows the current balance at once, unless a drop is in progress.
            this.UpdateView();
        }
        else
        {
            this._isDropping = false;
        }
    }

    public bool IsDropping()
    {
        return this._isDropping;
    }

    /// <summary>
    /// Takes a Notification only so it can observe UPDATE_GOLD and UPDATE_DIAMOND; the argument is
    /// ignored.
    /// </summary>
    public void UpdateView(Notification p = null)
    {
        if (!this._isDropping)
        {
            if (this._type == DropPrizeType.GOLD)
            {
                this._text.text = StringFormat.FormatMoney(Player.GetInstance().getGold());
            }
            else if (this._type == DropPrizeType.DIAMOND)
            {
                this._text.text = StringFormat.FormatMoney(Player.GetInstance().getDiamond());
            }
        }
    }
    
    private void registerNotification()
    {
        NotificationManager.Instance.AddObserver(this.onSettlePrize, Notification.SHOW_PRIZE_ALERT);
        NotificationManager.Instance.AddObserver(this.onDropPrizeStart, Notification.ON_DROP_PRIZE_START);
        NotificationManager.Instance.AddObserver(this.onDropPrize, Notification.ON_DROP_PRIZE);
        NotificationManager.Instance.AddObserver(this.onDropPrizeEnd, Notification.ON_DROP_PRIZE_END);
        NotificationManager.Instance.AddObserver(this.UpdateView, Notification.UPDATE_GOLD);
        NotificationManager.Instance.AddObserver(this.UpdateView, Notification.UPDATE_DIAMOND);
        NotificationManager.Instance.AddObserver(this.onDelayUpdate, Notification.DELAY_UPDATE_GOLD);
        NotificationManager.Instance.AddObserver(this.onDelayUpdate, Notification.DELAY_UPDATE_DIAMOND);
    }

    private void unregisterNotification()
    {
        NotificationManager.Instance.RemoveObserver(this.onSettlePrize, Notification.SHOW_PRIZE_ALERT);
        NotificationManager.Instance.RemoveObserver(this.onDropPrizeStart, Notification.ON_DROP_PRIZE_START);
        NotificationManager.Instance.RemoveObserver(this.onDropPrize, Notification.ON_DROP_PRIZE);
        NotificationManager.Instance.RemoveObserver(this.onDropPrizeEnd, Notification.ON_DROP_PRIZE_END);
        NotificationManager.Instance.RemoveObserver(this.UpdateView, Notification.UPDATE_GOLD);
        NotificationManager.Instance.RemoveObserver(this.UpdateView, Notification.UPDATE_DIAMOND);
        NotificationManager.Instance.RemoveObserver(this.onDelayUpdate, Notification.DELAY_UPDATE_GOLD);
        NotificationManager.Instance.RemoveObserver(this.onDelayUpdate, Notification.DELAY_UPDATE_DIAMOND);
    }

    private void onSettlePrize(Notification notification)
    {
        if (!this._enable) return;
        
        UnityEngine.Debug.Log("SHOW_PRIZE_ALERT =>" + Scripts.Utils.Debug.ParseJson(notification.Body));

        // Set before the type check, so a prize of either type pauses balance refresh on every
        // enabled controller.
        this._isDropping = true;
        
        var item = (BasePrizeItem) notification.Body;
        if (item.type != this._type) return;
        
        if (this._type == DropPrizeType.GOLD)
        {
            Player.GetInstance().updateGold(item.count, false);
        }
        else if (this._type == DropPrizeType.DIAMOND)
        {
            // The diamond count is truncated to int.
            Player.GetInstance().updateDiamond((int) item.count, false);
        }
    }

    private void onDelayUpdate(Notification notification)
    {
        if (!this._enable) return;
        
        UnityEngine.Debug.LogFormat("ON_DELAY_UPDATE => {0}", Scripts.Utils.Debug.ParseJson(notification.Body));
    }

    private void onDropPrizeStart(Notification notification)
    {
        if (!this._enable) return;
        
        UnityEngine.Debug.Log("ON_DROP_PRIZE_START =>" + Scripts.Utils.Debug.ParseJson(notification.Body));
        
        // As in onSettlePrize, this is set before the type check.
        this._isDropping = true;

        var item = (DropPrizeItem) notification.Body;
        if (item.type != this._type) return;

        // The first item stored for a batchId is kept, while the DropData and count below are
        // overwritten if the same batch starts again.
        if (!this.batchDropData.ContainsKey(item.batchId))
        {
            this.batchDropData[item.batchId] = item;
        }

        var data = new DropData();
        data.batchId = item.batchId;

        if (this._type == DropPrizeType.GOLD)
        {
            data.endValue = Player.GetInstance().getGold();
        }
        else if (this._type == DropPrizeType.DIAMOND)
        {
            data.endValue = Player.GetInstance().getDiamond();
        }

        // Example: a balance of 5000 and a prize of 3000 in 15 icons give startValue 2000 and
        // singleCount 200, so after all 15 icons the text reads 5000.
        data.startValue = data.endValue - item.count;
        data.singleCount = item.count / item.iconCount;

        this.dropData[item.batchId] = data;

        dropCount[item.batchId] = item.iconCount;
    }

    private void onDropPrizeEnd(Notification notification)
    {
        if (!this._enable) return;
        
        UnityEngine.Debug.Log("ON_DROP_PRIZE_END =>" + (BatchDropPrize) notification.Body);

        var item        = (BatchDropPrize) notification.Body;
        if (this._type == item.type)
        {
            UnityEngine.Debug.LogFormat("ON_DROP_PRIZE_END => {0}", item.batchId);
        }
        // Cleared for any type; for a batch's last icon this runs before that icon's
        // ON_DROP_PRIZE.
        this._isDropping = false;
    }

    private void onDropPrize(Notification notification)
    {
        if (!this._enable) return;
        
        UnityEngine.Debug.Log("ON_DROP_PRIZE =>" + (BatchDropPrize) notification.Body);

        var item        = (BatchDropPrize) notification.Body;
        if (item.type != this._type) return;
        
        // Casts the icon's filter to ColorFilter. The icon brightens and bounces from 0.3 to 0.6
        // scale, then snaps back and its filter is reset.
        var colorFilter = (ColorFilter) this._icon.filter;
        colorFilter.Reset();
        colorFilter.AdjustBrightness(0.4f);
            
        this._icon.scale = new Vector2(0.3f, 0.3f);
        this._icon.TweenScale(new Vector2(0.6f, 0.6f), 0.2f).SetEase(EaseType.BounceIn).OnComplete(
            () =>
            {
                this._icon.scale = new Vector2(0.3f, 0.3f);
                colorFilter.Reset();
            });
                        
        
        
        
        // Batches with no DropData, such as those cleared on removal from stage or started while
        // disabled, still pulse the icon but do not count up.
        if (!this.dropData.ContainsKey(item.batchId)) return;
        // Counts from the current startValue through one step, taking 1.6 s for gold and 0.2 s for
        // diamonds. The tween targets this controller so GTween.Kill(this) can stop it.
        GTween.To((float) this.dropData[item.batchId].startValue,
                (float) (this.dropData[item.batchId].startValue + this.dropData[item.batchId].singleCount), this._type == DropPrizeType.GOLD ? 1.6f : 0.2f)
            .SetEase(EaseType.Linear).OnUpdate(tweener => { this._text.text = StringFormat.FormatMoney(tweener.value.x); }).SetTarget(this)
            .OnComplete(cb =>
            {
                // The batch comes from the userData set by SetUserData below.
                var prizeItem = (BatchDropPrize)cb.userData;
                dropCount[prizeItem.batchId]--;

                if (dropCount[prizeItem.batchId] == 0)
                {
                    this.batchDropData.Remove(prizeItem.batchId);
                    this.dropData.Remove(prizeItem.batchId);
                    dropCount.Remove(prizeItem.batchId);
                    
                    // The real balance is shown only when no batch is still counting, via
                    // UPDATE_GOLD or UPDATE_DIAMOND reaching UpdateView.
                    if (this.batchDropData.Count == 0 && this.dropData.Count == 0 && dropCount.Count == 0)
                    {
                        if (this._type == DropPrizeType.GOLD)
                        {
                            NotificationManager.Instance.PostNotification(Notification.UPDATE_GOLD);
                        }
                        else if (this._type == DropPrizeType.DIAMOND)
                        {
                            NotificationManager.Instance.PostNotification(Notification.UPDATE_DIAMOND);
                        }
                    }
                }
            }).SetUserData(item);
        // The step advances immediately rather than on completion, so icons landing close together
        // each tween a separate slice instead of repeating the same one.
        this.dropData[item.batchId].startValue += this.dropData[item.batchId].singleCount;
    }
}

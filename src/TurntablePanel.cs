/*
 * Runs a daily lucky wheel with six slots that alternate diamond counts and gold multipliers. Gold
 * for slots 1, 3 and 5 is the multiplier times the section output times 60, truncated, and is
 * recomputed whenever the panel reaches the stage. refresh reads today's remaining spins from the
 * player and adds one free spin when the last spin was not today; later spins need a rewarded
 * video. Each spin turns the wheel a random number of slots, saves the lowered count at once and
 * pays the landed slot when the tween completes.
 */
using UnityEngine;
using FairyGUI;
using Random = UnityEngine.Random;
using Newtonsoft.Json;
using System;
using Scripts.Utils;
using NotificationCenter;

public class TurntablePanel : BaseAnimationWindow
{
    public static int DAILY_MAX_TURN_COUNT = 5;

    private GComponent target;
    private int prizeIndex;

    /// <summary>
    /// Slot order follows the wheel: ints are diamonds, floats are gold multipliers, and rotate
    /// tells them apart by boxed type.
    /// </summary>
    private object[] prizeList = new object[] { 10, 1.5f, 15, 2.0f, 20, 3.0f };

    private int remainTimes;
    private bool _isTurning;
    private bool _isFirstFree;

    private GButton _buttonRotate;
    private GTextField _remainTimes;
	private double prizeGold1;
	private double prizeGold3;
	private double prizeGold5;

    public TurntablePanel() : base("xingyunzhuanpan", "main", false)
    {
    }

    protected override void AddedToStage(EventContext context)
    {
        base.AddedToStage(context);
        NotificationManager.Instance.AddObserver(refresh, Notification.DAILY_RESET);
        PrizeManager.Instance.RegisterChapterCoinLoader(target.GetChild("icon_30").asLoader);
        PrizeManager.Instance.RegisterChapterCoinLoader(target.GetChild("icon_120").asLoader);
        PrizeManager.Instance.RegisterChapterCoinLoader(target.GetChild("icon_270").asLoader);
        // Example: a section output of 10 gives 1.5 × 10 × 60 = 900 for slot 1, 1800 for slot 3
        // and 2700 for slot 5.
        prizeGold1 = (int)((float)prizeList[1] * Player.GetInstance().getSectionOutput() * 60.0f);
        prizeGold3 = (int)((float)prizeList[3] * Player.GetInstance().getSectionOutput() * 60.0f);
        prizeGold5 = (int)((float)prizeList[5] * Player.GetInstance().getSectionOutput() * 60.0f);
        target.GetChild("prize_270").asTextField.text = prizeGold1.FormatMoney();
        target.GetChild("prize_120").asTextField.text = prizeGold3.FormatMoney();
        target.GetChild("prize_30").asTextField.text = prizeGold5.FormatMoney();
    }

    protected override void RemovedFromStage(EventContext context)
    {
        base.RemovedFromStage(context);
        NotificationManager.Instance.RemoveObserver(refresh, Notification.DAILY_RESET);
    }

    private void refresh(Notification notification = null)
    {
        remainTimes = Player.GetInstance().getTodayRemainRotateTurntableTimes();
        // Redrawing is skipped while a spin is running.
        if (!_isTurning)
        {
            if (!Util.IsToday(Player.GetInstance().getLastRotateTurntableTime()))
            {
                switchButtonLabel(true);
                // The free spin is counted on top of the stored number; rotate later writes back
                // the decremented total.
                remainTimes++;
                _isFirstFree = true;
            }
            else 
            {
                sdkManager.Instance.reportCustomGameEvent(YYEventId.VideoAdShow);
            }
            // The label is capped at DAILY_MAX_TURN_COUNT, so 6 remaining with the free spin still
            // shows 5.
            _remainTimes.text = remainTimes > DAILY_MAX_TURN_COUNT ? DAILY_MAX_TURN_COUNT + "" : remainTimes + "";
            _buttonRotate.enabled = _buttonRotate.touchable = remainTimes > 0;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        target = contentPane.GetChild("turntable").asCom;
        // Starts at 30 degrees with prizeIndex 0; every spin adds whole 60-degree slots, so the
        // wheel and the index stay in step.
        target.rotation = 30;
        _remainTimes = contentPane.GetChild("remain").asTextField;
        _buttonRotate = contentPane.GetChild("button_xuanzhuan").asButton;
        refresh();
        _buttonRotate.onClick.Add(() => {
            // The free spin skips the ad once; later clicks go through the video.
            if (_isFirstFree) {
                _isFirstFree = false;
                onRoate(null);
                return;
            }
            sdkManager.Instance.showVideoAd("wheel_prize",()=> {
                onRoate(null);    
            });
        });
    }

    protected override void closeEventHandler(EventContext context)
    {
        if (_isTurning)
        {
            return;
        }
        base.closeEventHandler(context);
    }

    private void switchButtonLabel(bool isFree)
    {
        _buttonRotate.GetChild("label_free").visible = isFree;
        _buttonRotate.GetChild("label_ad").visible = !isFree;
        var bg = contentPane.GetChild("text_bg");
        contentPane.GetChild("text").visible = contentPane.GetChild("remain").visible = !isFree;
        bg.visible = !isFree;
    }
   
    private void onRoate(EventContext context = null)
    {
        switchButtonLabel(false);

        _buttonRotate.touchable = false;

        _isTurning = true;

        if (remainTimes > 0)
        {
            rotate();
            return;
        }
    }

    private void rotate()
    {
        // delta is 0 to 5 slots and prizeIndex wraps, so index 4 plus 3 gives 1. The tween adds
        // six full turns plus delta × 60 degrees over 2 to 5 seconds.
        int delta = Random.Range(0, 6);
        prizeIndex += delta;
        if (prizeIndex >= 6)
        {
            prizeIndex -= 6;
        }

        target.TweenRotate(target.rotation + 360 * 6 + delta * 60, 2 + Random.Range(0, 3f))
        .OnComplete(() => {
            object value = prizeList[prizeIndex];
            if (value is float) {
                double gold = 0;
                if (prizeIndex == 1) {
                    gold = prizeGold1;
                }
                else if (prizeIndex == 3) {
                    gold = prizeGold3;
                }
                else if (prizeIndex == 5) {
                    gold = prizeGold5;
                }
                // The reward calls get a callback that shows the window again, since it is hidden
                // right after the reward call below.
                Player.GetInstance().updateGold(gold, true, () => {
                    visible = true;    
                });
            }
            else if (value is int){
                
                Player.GetInstance().updateDiamond((int)value, true, () => {
                    visible = true;
                });
            }
            _buttonRotate.enabled = _buttonRotate.touchable = remainTimes > 0;
            _isTurning = false;
            // The panel closes once no spins remain.
            if (remainTimes == 0) {
               Hide();
            }
            visible = false;
        });


        // 更新记录
        remainTimes--;
        // These run right after the tween starts, so the count is lowered and saved before the
        // reward is paid.
        _remainTimes.text = remainTimes + "";
        Player.GetInstance().setTodayRemainRotateTurntableTimes(remainTimes);
        Player.GetInstance().setLastRotateTurntableTime();
        Player.GetInstance().Achievement.Validate(AchievementCondition.PlayTurntableOrTurnCard);
    }

}

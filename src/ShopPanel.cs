/*
 * Runs a shop window with three offer groups: two rewarded-video offers, three gold packs bought
 * with diamonds and three timed buffs bought with diamonds. Gold amounts scale with the section
 * output read once in OnInit, and the same multipliers feed both the labels filled when the window
 * reaches the stage and the gold granted on click. Buff purchase times are kept in a dictionary
 * saved as JSON in PlayerPrefs, reloaded in OnInit, and read by refreshBuffButton to show each
 * buff as active until its configured duration runs out. While on stage, the window sets
 * IsShowing, points the prize drop offsets at its own gold and diamond widgets and posts the
 * drop-settle notification with false; leaving the stage undoes all three.
 */
using UnityEngine;
using FairyGUI;
using Newtonsoft.Json;
using Scripts.Utils;
using NotificationCenter;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;

public class ShopPanel : BaseAnimationWindow
{

    public static bool IsShowing = false;
    private GTextField _title0;
    private GTextField _title1;
    private GTextField _title2;
    private GTextField _title3;
    private Controller _controller1;
    private Controller _controller2;
    private Controller _controller3;
    private Timer _timer1;
    private Timer _timer2;
    private Timer _timer3;
    /// <summary>
    /// Maps buff id to the local time it was bought here; buying an id again overwrites its entry,
    /// so only the latest purchase counts.
    /// </summary>
    private Dictionary<int, DateTime> buffActivateCountdown = new Dictionary<int, DateTime>();
    private float currentSectionOutput;
    private DropSettleEffectController goldController;
    private DropSettleEffectController diamondController;

    public ShopPanel() : base("shangcheng", "main", true)
    {
        // Relies on OnInit having assigned the _title fields before the window reaches the stage.
        // With a section output of 2 the labels read 180, 600, 1200 and 1800, the same amounts the
        // matching buttons grant.
        onAddedToStage.Add(() => {
            IsShowing = true;
            _title0.text = (currentSectionOutput * 90).FormatMoney();
            _title1.text = (currentSectionOutput * 60f * 5).FormatMoney();
            _title2.text = (currentSectionOutput * 60f * 10).FormatMoney();
            _title3.text = (currentSectionOutput * 60f * 15).FormatMoney();
            var gold = contentPane.GetChild("base").asCom.GetChild("gold");
            
            // The gold target x is the gold widget's x minus half its width plus its icon's x; for
            // example x 300, width 200 and icon at 20 give 220.
            PrizeDropController.GoldOffsetX = (int)(gold.x - gold.width / 2 + gold.asCom.GetChild("icon").position.x);
            PrizeDropController.DiamondOffsetX = (int)contentPane.GetChild("base").asCom.GetChild("diamond").x;
            
            NotificationManager.Instance.PostNotification(Notification.ENABLE_MAIN_UI_DROP_SETTLE, Notification.Create(false));
        });

        onRemovedFromStage.Add(() => {
            IsShowing = false;
            // Puts back the offsets held in the Origin fields so drops outside the shop land on
            // their usual targets again.
            PrizeDropController.GoldOffsetX = PrizeDropController.OriginGoldOffsetX;
            PrizeDropController.DiamondOffsetX = PrizeDropController.OriginDiamondOffsetX;
            // Stops any tweens that were started with this window as their target.
            GTween.Kill(this);
            NotificationManager.Instance.PostNotification(Notification.ENABLE_MAIN_UI_DROP_SETTLE, Notification.Create(true));
        });
    }

    private void onRefreshMoney(Notification notification = null)
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        MakeFullScreen();
        Center();

        // PlayerPrefs returns an empty string when the key was never written, so a first launch
        // keeps the empty dictionary.
        string json = PlayerPrefs.GetString("shop_activate_buff_time");
        if (!string.IsNullOrEmpty(json))
        {
            buffActivateCountdown = JsonConvert.DeserializeObject<Dictionary<int, DateTime>>(json);
        }
        if (!PlatformManager.Instance.IsCommonScreen()) 
        {
            contentPane.y += MainUIView.SCREEN_OFFSET_Y;
        }

        // Read only here, so labels and rewards keep this value for the life of the panel.
        currentSectionOutput = Player.GetInstance().getSectionOutput();
        PrizeManager.Instance.RegisterChapterCoinLoader(contentPane.GetChild("base").asCom.GetChild("gold").asCom.GetChild("icon").asLoader);
        goldController = new DropSettleEffectController(contentPane.GetChild("base").asCom.GetChild("gold").asCom, DropPrizeType.GOLD);
        diamondController = new DropSettleEffectController(contentPane.GetChild("base").asCom.GetChild("diamond").asCom, DropPrizeType.DIAMOND);

        GComponent content = contentPane.GetChild("content").asCom;
        GComponent adOffers = content.GetChild("n0").asCom;
        _title0 = adOffers.GetChild("base").asCom.GetChild("gold").asTextField;
        PrizeManager.Instance.RegisterChapterCoinLoader(adOffers.GetChild("base").asCom.GetChild("icon").asLoader);

        // Both video offers grant their reward only inside the ad callback; this one adds 90 times
        // the section output, matching _title0.
        adOffers.GetChild("base").asCom.GetChild("button_1").asButton.onClick.Add(()=>{
            sdkManager.Instance.showVideoAd("speed_double_shop",()=>{
                Player.GetInstance().updateGold(currentSectionOutput * 90);
                Player.GetInstance().Achievement.Validate(AchievementCondition.GainShopItemCount);
            });

        });
        adOffers.GetChild("base").asCom.GetChild("button_2").asButton.onClick.Add(()=>{
            sdkManager.Instance.showVideoAd("speed_double_shop",()=>{
                Player.GetInstance().updateDiamond(10);
                Player.GetInstance().Achievement.Validate(AchievementCondition.GainShopItemCount);
            });
        });

        GComponent goldOffers = content.GetChild("n1").asCom;
        _title1 = goldOffers.GetChild("t1").asTextField;
        PrizeManager.Instance.RegisterChapterCoinLoader(goldOffers.GetChild("icon_1").asLoader);
        PrizeManager.Instance.RegisterChapterCoinLoader(goldOffers.GetChild("icon_2").asLoader);
        PrizeManager.Instance.RegisterChapterCoinLoader(goldOffers.GetChild("icon_3").asLoader);

        // Each gold pack keeps the same order: spend diamonds first and return with nothing
        // granted if that fails, then add gold, count the achievement and vibrate. Prices 30, 50
        // and 65 buy 300, 600 and 900 times the section output.
        goldOffers.GetChild("button_1").asButton.onClick.Add(()=>{
            var diamond = 30;
            if (!consumeDiamond(diamond)) {
                return;
            }
            Player.GetInstance().updateGold(currentSectionOutput * 60f * 5);
            Player.GetInstance().Achievement.Validate(AchievementCondition.GainShopItemCount);
            VibrationManager.TriggerLightImpact();
        });
        _title2 = goldOffers.GetChild("t2").asTextField;
        goldOffers.GetChild("button_2").asButton.onClick.Add(()=>{
            int diamond = 50;
            if (!consumeDiamond(diamond)) {
                return;
            }
            Player.GetInstance().updateGold(currentSectionOutput * 60f * 10);
            Player.GetInstance().Achievement.Validate(AchievementCondition.GainShopItemCount);
            VibrationManager.TriggerLightImpact();
        });
        _title3 = goldOffers.GetChild("t3").asTextField;
        goldOffers.GetChild("button_3").asButton.onClick.Add(()=>{
            int diamond = 65;
            if (!consumeDiamond(diamond)) {
                return;
            }
            Player.GetInstance().updateGold(currentSectionOutput * 60f * 15);
            Player.GetInstance().Achievement.Validate(AchievementCondition.GainShopItemCount);
            VibrationManager.TriggerLightImpact();
        });

        GComponent buffOffers = content.GetChild("n2").asCom;
        _controller1 = buffOffers.GetController("zhuangtai1");
        _controller2 = buffOffers.GetController("zhuangtai2");
        _controller3 = buffOffers.GetController("zhuangtai3");

        // Buff purchases spend diamonds, activate the buff, show a PrizeAlert, then record the
        // time so refreshBuffButton switches this slot's controller to its active state.
        buffOffers.GetChild("button_1").asButton.onClick.Add(()=>{
            int diamond = 15;
            if (!consumeDiamond(diamond)) {
                return;
            }
            BuffManager.Instance.ActivateBuffById(14);
            new PrizeAlert(4).Show();
            recordActivateBuffTime(14);
            Player.GetInstance().Achievement.Validate(AchievementCondition.GainShopItemCount);
            VibrationManager.TriggerLightImpact();
        });
        buffOffers.GetChild("button_2").asButton.onClick.Add(()=>{
            int diamond = 25;
            if (!consumeDiamond(diamond)) {
                return;
            }
            BuffManager.Instance.ActivateBuffById(15);
            new PrizeAlert(4).Show();
            recordActivateBuffTime(15);
            Player.GetInstance().Achievement.Validate(AchievementCondition.GainShopItemCount);
            VibrationManager.TriggerLightImpact();
        });
        buffOffers.GetChild("button_3").asButton.onClick.Add(()=>{
            int diamond = 40;
            if (!consumeDiamond(diamond)) {
                return;
            }
            BuffManager.Instance.ActivateBuffById(16);
            new PrizeAlert(5).Show();
            recordActivateBuffTime(16);
            Player.GetInstance().Achievement.Validate(AchievementCondition.GainShopItemCount);
            VibrationManager.TriggerLightImpact();
        });

        // Views and buff states are drawn once after all handlers are wired, so a buff still
        // within its duration from an earlier session shows as active from the start.
        goldController.UpdateView();
        diamondController.UpdateView();
        refreshBuffButton();
    }

    /// <summary>
    /// Returns the player's result; the purchase handlers treat false as no purchase and stop
    /// there.
    /// </summary>
    public bool consumeDiamond(int need) {
        return Player.GetInstance().consumeDiamond(need);
    }

    /// <summary>
    /// For each stored buff, elapsed is whole seconds since purchase and duration comes from the
    /// buff config. If time remains, the slot's controller goes to index 1 and a timer for the
    /// remainder sets it back to 0; expired entries are skipped and stay in the dictionary.
    /// Example: duration 600 and bought 100 s ago gives a 500 s timer. Ids other than 14, 15 and 16
    /// are ignored.
    /// </summary>
    private void refreshBuffButton()
    {
        foreach (KeyValuePair<int, DateTime> kvp in buffActivateCountdown)
        {
            int elapsed = (int)(DateTime.Now - kvp.Value).TotalSeconds;
            int duration = loadConfig.GetInstance().GetBuffConfigItem(kvp.Key).Duration;

            switch (kvp.Key)
            {
                case 14:
                    if (elapsed < duration)
                    {
                        _controller1.selectedIndex = 1;
                        // Cancelling the previous timer keeps only one pending reset per slot,
                        // since recordActivateBuffTime calls this method again after every
                        // purchase.
                        if (_timer1 != null)
                        {
                            _timer1.Cancel();
                        }
                        _timer1 = Timer.Register(duration - elapsed, () =>
                        {
                            _controller1.selectedIndex = 0;
                        }, null, false, true);
                    }
                    break;
                case 15:
                    if (elapsed < duration)
                    {
                        _controller2.selectedIndex = 1;
                        if (_timer2 != null)
                        {
                            _timer2.Cancel();
                        }
                        _timer2 = Timer.Register(duration - elapsed, () =>
                        {
                            _controller2.selectedIndex = 0;
                        }, null, false, true);
                    }
                    break;
                case 16:
                    if (elapsed < duration)
                    {
                        _controller3.selectedIndex = 1;
                        if (_timer3 != null)
                        {
                            _timer3.Cancel();
                        }
                        _timer3 = Timer.Register(duration - elapsed, () =>
                        {
                            _controller3.selectedIndex = 0;
                        }, null, false, true);
                    }
                    break;
            }
        }

    }

    private void recordActivateBuffTime(int buff)
    {
        // The whole dictionary is saved after each change, then the buttons are redrawn so the
        // bought slot shows as active at once.
        buffActivateCountdown[buff] = DateTime.Now;
        PlayerPrefs.SetString("shop_activate_buff_time", JsonConvert.SerializeObject(buffActivateCountdown));

        refreshBuffButton();
    }

    private void checkButtonState(GObject button, int buffId)
    {
        button.enabled = BuffManager.Instance.CanActivateBuff(buffId);
    }

    protected override void closeEventHandler(EventContext context)
    {
        base.closeEventHandler(context);
    }

}

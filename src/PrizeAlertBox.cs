/*
 * Config-driven reward alert: prizeId selects a PrizeConfigItem that supplies the title, icon,
 * content component, button labels, video ad and the reward itself. OnInit swaps the placeholder
 * content for the configured component, computes the amount shown and stores the inputs for
 * payout. A button click may charge diamonds and pick a multiplier from the left or right button
 * parameter, then pays out either at once or after a video ad. The optional close-with-prize path
 * pays the base amounts without a multiplier. While a PrizeAlert is on screen this box hides
 * itself through the prize_alert_showed notification.
 */
using System;
using FairyGUI;
using Newtonsoft.Json;
using NotificationCenter;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.Playables;
using Debug = UnityEngine.Debug;

public class PrizeAlertBox : BaseAlertBox
{
    /// <summary>
    /// Placeholder child replaced in OnInit. It is detached from the tree there, so Dispose
    /// releases it explicitly.
    /// </summary>
    private FairyGUI.GObject origin;
    private PrizeConfigItem _prizeConfig;
    private double offlinePrize;
    private double floatGoldPrize;
    /// <summary>
    /// Payout multiplier, 1 unless a left or right button parameter replaces it; the
    /// close-with-prize path ignores it.
    /// </summary>
    private float _modulus = 1f;
    /// <summary>
    /// currentSectionOutput and goldModulus are read once in OnInit, so the displayed amount and
    /// the later payout use the same values.
    /// </summary>
    private float currentSectionOutput;
    private float goldModulus;

    public PrizeAlertBox(string buttonCenter = "", string buttonLeft = "", string buttonRight = "",
        Action center = null, Action left = null, Action right = null, Action close = null, int prizeId = 0) :
        base(buttonCenter, buttonLeft, buttonRight, center, left, right, close, true)
    {
        _prizeConfig = loadConfig.GetInstance().GetPrizeConfigItem(prizeId);
    }

    public override void Dispose()
    {
        base.Dispose();
        origin.Dispose();
    }

    protected override void OnInit()
    {
        base.OnInit();

        var title = contentPane.GetChild("title").asTextField;
        var icon = contentPane.GetChild("icon").asLoader;
        origin = contentPane.GetChild("content");

        Debug.Log("PrizeAlertBox => prizeConfig:" + Scripts.Utils.Debug.ParseJson(_prizeConfig));
        title.text = _prizeConfig.AlertBoxTitle;
        // The configured content component takes the placeholder's position and parent.
        var content = UIPackage.CreateObject("common", _prizeConfig.AlertBoxContent);
        content.position = origin.position;
        origin.parent.AddChild(content);
        origin.RemoveFromParent();

        icon.icon = UIPackage.GetItemURL("effect", _prizeConfig.AlertBoxIcon);

        if (!string.IsNullOrEmpty(_prizeConfig.Ad))
        {
            sdkManager.Instance.reportCustomGameEvent(YYEventId.VideoAdShow);
        }
        
        currentSectionOutput = Player.GetInstance().getSectionOutput();
        goldModulus = BuffManager.Instance.CurrentOutputModulus();

        // Later branches overwrite the text written by earlier ones: a diamond prize replaces a
        // gold amount, and the offline and level-up ids set their own amounts.
        if (_prizeConfig.PrizeGold > 0)
        {
            if (_prizeConfig.PrizeId == (int)PrizeType.FloatGold)
            {
                floatGoldPrize = Common.commonNum.getCurAmondPrize();
                content.asCom.GetChild("text").asTextField.text = StringFormat.FormatMoney(floatGoldPrize);
            }
            else
            {
                // Section output times the config's gold factor, so 200 × 3 shows 600.
                content.asCom.GetChild("text").asTextField.text =
                    StringFormat.FormatMoney(currentSectionOutput * _prizeConfig.PrizeGold);
            }
            
            PrizeManager.Instance.RegisterChapterCoinLoader(content.asCom.GetChild("icon").asLoader);
        }

        if (_prizeConfig.PrizeDiamond > 0)
        {
            content.asCom.GetChild("text").asTextField.text = StringFormat.FormatMoney(_prizeConfig.PrizeDiamond);
        }

        if (_prizeConfig.PrizeId == (int)PrizeType.Offline)
        {
            offlinePrize = Common.commonNum.getCurAmondPrize();
            content.asCom.GetChild("text").asTextField.text = StringFormat.FormatMoney(offlinePrize);
            PrizeManager.Instance.RegisterChapterCoinLoader(content.asCom.GetChild("icon").asLoader);
        }
        else
        {
            if (_prizeConfig.PrizeId == (int)PrizeType.LevelUp)
            {
                // Level-up gold is scaled by the buff output modulus, so 1000 with a modulus of
                // 0.5 shows 1500.
                content.asCom.GetChild("text").asTextField.text =
                    StringFormat.FormatMoney(loadConfig.GetInstance().getLevelUpPrize() * (1 + goldModulus));
                
                PrizeManager.Instance.RegisterChapterCoinLoader(content.asCom.GetChild("icon").asLoader);
            }
        }

        SetButtonComponent(
            _prizeConfig.AlertBoxButtonCenter,
            _prizeConfig.AlertBoxButtonLeft,
            _prizeConfig.AlertBoxButtonRight);

        // The close button then also grants the prize at the base amounts shown, runs the close
        // callback and hides the box.
        if (_prizeConfig.IsCloseWithPrize)
        {
            closeButton.onClick.Add(context =>
            {
                if (_prizeConfig.BuffId > 0)
                {
                    BuffManager.Instance.ActivateBuffById(_prizeConfig.BuffId);
                }

                if (_prizeConfig.PrizeGold > 0)
                {
                    if (_prizeConfig.PrizeId == (int)PrizeType.FloatGold)
                    {
                        Player.GetInstance().updateGold(floatGoldPrize);
                    }
                    else
                    {
                        Player.GetInstance().updateGold(currentSectionOutput * _prizeConfig.PrizeGold);
                    }
                }

                if (_prizeConfig.PrizeDiamond > 0)
                {
                    Player.GetInstance().updateDiamond(_prizeConfig.PrizeDiamond);
                }

                if (_prizeConfig.PrizeId == (int)PrizeType.Offline)
                {
                    Player.GetInstance().updateGold(offlinePrize);
                }
                else
                {
                    if (_prizeConfig.PrizeId == (int)PrizeType.LevelUp)
                    {
                        Player.GetInstance().updateGold(
                            loadConfig.GetInstance().getLevelUpPrize() * (1 + goldModulus)
                        );
                        Player.GetInstance().removeLevelPrize(0);
                        NotificationManager.Instance.PostNotification(Notification.UPDATE_LEVEL);
                    }
                }

                callbackClose?.Invoke();
                Hide();
            });
        }
    }

    protected override void AddedToStage(EventContext context)
    {
        base.AddedToStage(context);
        
        // The box observes only while it is on stage, so removed boxes do not react.
        NotificationManager.Instance.AddObserver(onPrizeAlertShowed,
            "prize_alert_showed");
    }

    protected override void RemovedFromStage(EventContext context)
    {
        base.RemovedFromStage(context);
        
        NotificationManager.Instance.RemoveObserver(onPrizeAlertShowed,
            "prize_alert_showed");
    }

    private void onPrizeAlertShowed(Notification notification)
    {
        // The body is true while a PrizeAlert is showing and false once it leaves, so this box
        // hides under it and returns afterwards.
        visible = !(bool) notification.Body;
    }

    protected override void OnClickButtonHandler(EventContext context)
    {
        Debug.Log("PrizeAlertBox => OnClickButtonHandler -> prizeConfig:" + Scripts.Utils.Debug.ParseJson(_prizeConfig));
        // A right-button click on a priced prize does nothing when the diamonds cannot be
        // consumed.
        if (_prizeConfig.NeedDiamond > 0)
        {
            if (context.sender == buttonRight && !Player.GetInstance().consumeDiamond(_prizeConfig.NeedDiamond))
            {
                return;
            }
        }

        // Only a positive parameter replaces the multiplier, and only for the button it belongs
        // to.
        if (_prizeConfig.AlertBoxButtonLeftParameter > 0 && context.sender == buttonLeft)
        {
            _modulus = _prizeConfig.AlertBoxButtonLeftParameter;
            Debug.Log("AlertBox => settlePrize -> modulus left:" + _modulus);
        }
        
        if (_prizeConfig.AlertBoxButtonRightParameter > 0 && context.sender == buttonRight)
        {
            _modulus = _prizeConfig.AlertBoxButtonRightParameter;
            Debug.Log("AlertBox => settlePrize -> modulus right:" + _modulus);
        }
        
        Debug.LogFormat("alertbox callback => {0} {1} {2}", callbackLeft, callbackCenter, callbackRight);

        // With an ad configured, the left and centre buttons pay out only in the ad callback, and
        // the sender is stored for handleCallback. The right button never takes this path.
        if (!string.IsNullOrEmpty(_prizeConfig.Ad))
        {
            if (context.sender == buttonLeft || context.sender == buttonCenter)
            {
                sender = context.sender;
                sdkManager.Instance.showVideoAd(_prizeConfig.Ad, () =>
                {
                    settlePrize();
                    handleCallback();
                });
                return;
            }
        }
        
        // The payout happens before the base click handling.
        settlePrize();
        base.OnClickButtonHandler(context);
    }

    /// <summary>
    /// Grants the buff, gold and diamonds described by the config; gold amounts use _modulus and
    /// diamonds do not. With section output 200, gold factor 2 and a right parameter of 3, the
    /// player gets 1200 gold.
    /// </summary>
    private void settlePrize()
    {
        Debug.Log("AlertBox => settlePrize -> modulus:" + _modulus);
        if (_prizeConfig.BuffId > 0)
        {
            BuffManager.Instance.ActivateBuffById(_prizeConfig.BuffId);
        }

        if (_prizeConfig.PrizeGold > 0)
        {
            if (_prizeConfig.PrizeId == (int)PrizeType.FloatGold)
            {
                Player.GetInstance().updateGold(floatGoldPrize * _modulus);
            }
            else
            {
                Player.GetInstance().updateGold(currentSectionOutput * _prizeConfig.PrizeGold * _modulus);
            }
        }

        if (_prizeConfig.PrizeDiamond > 0)
        {
            Player.GetInstance().updateDiamond(_prizeConfig.PrizeDiamond);
        }

        if (_prizeConfig.PrizeId == (int)PrizeType.Offline)
        {
            Player.GetInstance().updateGold(offlinePrize * _modulus);
        }
        else
        {
            if (_prizeConfig.PrizeId == (int)PrizeType.LevelUp) // 等级提升
            {
                // A level-up prize of 1000, multiplier 2 and gold modulus 0.5 give 1000 × 2 × 1.5
                // = 3000.
                var value = loadConfig.GetInstance().getLevelUpPrize() * _modulus * (1 + goldModulus);
                Player.GetInstance().updateGold(value);
                Player.GetInstance().removeLevelPrize(0);
                NotificationManager.Instance.PostNotification(Notification.UPDATE_LEVEL);
            }
        }
    }

    /// <summary>
    /// Splits the text at commas and writes the parts to the button's text fields in child order;
    /// when the counts differ nothing is changed. For "Free,x2" the button needs exactly two text
    /// fields.
    /// </summary>
    private void setButtonText(GButton button, string text)
    {
        var texts = text.Split(',');
        var children = new System.Collections.Generic.List<GObject>(button.GetChildren());
        children = children.FindAll(child => child is GTextField);
        if (texts.Length != children.Count)
        {
            Debug.Log("number not matched");
            return;
        }

        for (var i = 0; i < texts.Length; i++)
        {
            ((GTextField) children[i]).text = texts[i];
        }
    }
}

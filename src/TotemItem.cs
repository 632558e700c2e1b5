/*
 * Renders one upgradable chapter property in a list: icon, level, upgrade cost and an upgrade
 * button, with a controller choosing between upgradable, maxed and locked states. Setting
 * propertyId stores the id and draws at once, and while the item is on stage updateView also runs
 * on every property or gold notification. AddedToStage and RemovedFromStage swap each other in, so
 * observers are registered once per stage entry and removed on exit. Clicking the button asks the
 * player to raise the property for the current chapter and shows a pooled effect for one second.
 */
using UnityEngine;
using FairyGUI;
using Random = UnityEngine.Random;
using NotificationCenter;
using Scripts.Utils;
using System.Collections.Generic;
using System;

public class TotemItem : GComponent
{
    private int _propertyId;
    private GLoader _icon;
    private GTextField _level;
    private GTextField _consume;
    private GButton _button;
    private Controller _controller;
    private Controller _controllerText;
    private string _levelTextPrefix;

    public override void ConstructFromXML(FairyGUI.Utils.XML cxml)
    {
        base.ConstructFromXML(cxml);

        _controller = GetController("max_level");
        _controllerText = GetController("shuxing");
        _icon = GetChild("icon").asLoader;
        _level = GetChild("level").asTextField;
        _consume = GetChild("consume").asTextField;
        _button = GetChild("button").asButton;
        _button.onClick.Add(() =>
            {
                Player.GetInstance().upPropertyLevel(Player.GetInstance().getCurChapterId(), _propertyId);
                var effect = PoolManager.GetInstance().getPoolObject("Prefab/Clickup/Clickup");
                effect.transform.localScale = new Vector3(100, 100, 100);

                var wrapper = new GoWrapper(effect);

                GetChild("effect_holder").asGraph.SetNativeObject(wrapper);
                Timer.Register(1, () => 
                {
                    wrapper.RemoveFromParent();
                    wrapper.Dispose();
                });
                VibrationManager.TriggerLightImpact();
            });

        // A hidden pooled effect fills the holder from the start; each click replaces it with a
        // fresh wrapper that is removed and disposed one second later.
        var placeholder = PoolManager.GetInstance().getPoolObject("Prefab/Clickup/Clickup");
        placeholder.transform.localScale = new Vector3(100, 100, 100);
        placeholder.SetActive(false);
        GetChild("effect_holder").asGraph.SetNativeObject(new GoWrapper(placeholder));
        onAddedToStage.Add(AddedToStage);

        // 设置货币图标
        PrizeManager.Instance.RegisterChapterCoinLoader(GetChild("coin").asLoader);
    }

    private void AddedToStage(EventContext context)
    {
        onAddedToStage.Remove(AddedToStage);
        onRemovedFromStage.Add(RemovedFromStage);
        NotificationManager.Instance.AddObserver(updateView, Notification.UPDATE_PROPERTY);
        NotificationManager.Instance.AddObserver(updateView, Notification.UPDATE_GOLD);
    }

    private void RemovedFromStage(EventContext context)
    {
        onRemovedFromStage.Remove(RemovedFromStage);
        onAddedToStage.Add(AddedToStage);
        NotificationManager.Instance.RemoveObserver(updateView, Notification.UPDATE_PROPERTY);
        NotificationManager.Instance.RemoveObserver(updateView, Notification.UPDATE_GOLD);
    }

    public int propertyId {
        set {
            _propertyId = value;
            updateView();
        }
    }

    public void updateView(Notification notification = null)
    {
        // Id 0 means no property has been assigned, so nothing is drawn.
        if (_propertyId == 0){
            return;
        }

        _icon.icon = UIPackage.GetItemURL("shenzhituteng", _propertyId.ToString());
        // The text controller index is the id's distance from the armorer id, so the armorer shows
        // index 0.
        _controllerText.selectedIndex = _propertyId - Attribute.CHAPTER_HERITAGE_ARMORER_PARAM;


        if (TotemItemLevelLimit.IsCurrentChapterPropertyOpen(_propertyId))
        {
            int level = Player.GetInstance().getParameterLevel(_propertyId);
            _controller.selectedIndex = 0;
            int consume = Player.GetInstance().getParameterComsume(_propertyId);
            // A cost of 0 selects index 1 and returns before the level, cost and button are
            // updated; any positive cost keeps index 0.
            _controller.selectedIndex = consume > 0 ? 0 : 1;
            if (_controller.selectedIndex == 1) {
                return;
            }
            _level.text = "LV " + level;
            _consume.text = consume.FormatMoney();
            // Enabled only when gold covers the cost, so 500 gold against a cost of 600 disables
            // it; UPDATE_GOLD reruns this check.
            _button.enabled = Player.GetInstance().getGold() >= consume;
        }
        else
        {
            // Locked state: the level variable is filled with the section at which the property
            // opens in the current chapter.
            _controller.selectedIndex = 2;
            if (String.IsNullOrEmpty(_levelTextPrefix))
            {
                _levelTextPrefix = _level.text;
            }
            _level.SetVar("level", TotemItemLevelLimit.GetChapterPropertyOpenLevel(_propertyId, Player.GetInstance().getCurChapterId()) + "").FlushVars();
        }

        // Reached after either branch except the max-level return, disabling the whole item once
        // the current section is destroyed.
        if (Player.GetInstance().isCurrentSectionDestroyed()) 
        {
            enabled =  false;
        }
    }

}

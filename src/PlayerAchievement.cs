/*
 * Tracks one active achievement at a time and stores it in PlayerPrefs as JSON, beside a separate
 * all-complete flag. Game code calls Validate with a condition. Only a matching active condition
 * updates progress, which is saved and may complete the achievement. GainPrize shows the reward,
 * marks it claimed and activates the next id, skipping upgrade achievements whose property has no
 * consume. State changes are announced through NotificationManager, and Load runs shortly after
 * construction.
 */
using System;
using NotificationCenter;
using Scripts.Utils;
using UnityEngine;
using Debug = Scripts.Utils.Debug;

public class PlayerAchievement
{
    /// <summary>
    /// Ids count up from 1. activateNextAchievement refuses to step past this id, so claiming
    /// achievement 100 ends the chain.
    /// </summary>
    public static int MAX_ACHIEVEMENT_COUNT = 100;

    /// <summary>
    /// Null means no active achievement: before the first activation, or once everything is
    /// complete.
    /// </summary>
    AchievementItem currentAchievement;

    bool isAllCompleted;
    
    public PlayerAchievement()
    {
        // Load and the first activation run 0.1 s later on a Timer, so right after the constructor
        // returns, CurrentAchievement is still null. If nothing was saved and the chain is not
        // complete, achievement 1 is activated.
        Timer.Register(
            0.1f,
            () =>
            {
                this.Load();

                if (isAllCompleted)
                {
                    return;
                }

                if (this.currentAchievement == null)
                {
                    this.activateAchievement(1);
                }
            }
        );
    }

    public void Save()
    {
        Debug.Log("save current achievement data =>:" + this.currentAchievement);
        PlayerPrefs.SetString("current_achievement", Newtonsoft.Json.JsonConvert.SerializeObject(this.currentAchievement));
    }

    public void Load()
    {
        // A missing key reads as 0, so a fresh install counts as not complete.
        this.isAllCompleted = PlayerPrefs.GetInt("is_all_achievement_complete") == 1;

        if (this.IsAllCompleted)
        {
            return;
        }

        string json = PlayerPrefs.GetString("current_achievement");

        // An empty or missing string leaves currentAchievement unchanged, which is null on a first
        // load.
        if (!String.IsNullOrEmpty(json))
        {
            Debug.Log("load current achievement data =>:" + json);
            this.currentAchievement = Newtonsoft.Json.JsonConvert.DeserializeObject<AchievementItem>(json);
        }

        // An item whose prize was already claimed is not shown again. Loading moves straight on to
        // the next id.
        if (this.currentAchievement != null && this.currentAchievement.isComplete && this.currentAchievement.isPrizeGained)
        {
            this.activateNextAchievement(this.currentAchievement.id);
        }

        // A saved id above MAX_ACHIEVEMENT_COUNT is treated as the end of the chain, and the
        // all-complete flag is persisted.
        if (this.currentAchievement != null && this.currentAchievement.id > MAX_ACHIEVEMENT_COUNT)
        {
            this.currentAchievement = null;
            this.isAllCompleted = true;
            PlayerPrefs.SetInt("is_all_achievement_complete", 1);
            NotificationManager.Instance.PostNotification(Notification.COMPLETE_ALL_ACHIEVEMENT);
        }

        // This validates at once for auto-refresh conditions, so progress based on snapshots
        // catches up with the current player state.
        refreshCurrent();
    }

    /// <summary>
    /// This clears the complete flag and activates achievement 1, which replaces the saved item
    /// through activateAchievement's Save.
    /// </summary>
    public void Reset()
    {
        this.isAllCompleted = false;
        PlayerPrefs.SetInt("is_all_achievement_complete", 0);
        this.activateAchievement(1);
        NotificationManager.Instance.PostNotification(Notification.REFRESH_ACHIEVEMENT);
    }

    public AchievementItem CurrentAchievement
    {
        get { return this.currentAchievement; }
    }

    public bool IsAllCompleted
    {
        get { return this.isAllCompleted; }
    }

    public void Validate(AchievementCondition condition)
    {
        Validate(condition, null);
    }

    /// <summary>
    /// value is read only for ConsumeCoin and must then be a boxed double. A null value or another
    /// boxed type makes the cast throw.
    /// </summary>
    public void Validate(AchievementCondition condition, object value = null)
    {
        if (this.currentAchievement == null)
        {
            return;
        }

        if (this.currentAchievement.condition != condition)
        {
            return;
        }

        switch (condition)
        {
            case AchievementCondition.UpgradeProperty1:
            case AchievementCondition.UpgradeProperty2:
            case AchievementCondition.UpgradeProperty3:
            case AchievementCondition.UpgradeProperty4:
            case AchievementCondition.UpgradeProperty5:
            case AchievementCondition.UpgradeProperty6:
                // The enum's numeric value is passed as the property index, so this relies on the
                // UpgradeProperty1..6 values matching Player's property ids.
                currentAchievement.currentConditionValue = Player.GetInstance().getParameterLevel((int)condition);
                break;
            case AchievementCondition.PlayerLevelUp:
                currentAchievement.currentConditionValue = Player.GetInstance().getLevel();
                break;
            case AchievementCondition.ActivateDoubleGoldBuff:
            case AchievementCondition.PlayTurntableOrTurnCard:
            case AchievementCondition.DestroyHeroDefend:
            case AchievementCondition.DestroyAdornment:
                // These one-off conditions set progress to 1, so an achievement whose target is 1
                // completes on the first call.
                currentAchievement.currentConditionValue = 1;
                break;
            case AchievementCondition.OwnGoldAmount:
                currentAchievement.currentConditionValue = Player.GetInstance().getGold();
                break;
            case AchievementCondition.PassSection:
                currentAchievement.currentConditionValue = Player.GetInstance().getCurSectionId();
                break;
            case AchievementCondition.ConsumeCoin:
                // Coin spending adds up across calls. The cases above it overwrite progress with a
                // fresh reading from the player.
                currentAchievement.currentConditionValue += (double)value;
                break;
            case AchievementCondition.DestroyGoldHouseOrHeroDefend:
            case AchievementCondition.TouchOutput:
            case AchievementCondition.TurnCard:
            case AchievementCondition.FloatGold:
            case AchievementCondition.SuperDisaster:
            case AchievementCondition.UpgradeProperty1Count:
            case AchievementCondition.UpgradeProperty2Count:
            case AchievementCondition.UpgradeProperty3Count:
            case AchievementCondition.UpgradeProperty4Count:
            case AchievementCondition.UpgradeProperty5Count:
            case AchievementCondition.UpgradeProperty6Count:
            case AchievementCondition.TouchScenePerson:
            case AchievementCondition.GainShopItemCount:
            case AchievementCondition.PlayerLevelUpCount:
                // These counters add one per call. For example, a target of 3 completes on the
                // third matching Validate.
                currentAchievement.currentConditionValue++;
                break;
        }

        // Progress is saved before the completion check. completeAchievement then saves again with
        // isComplete set.
        Save();

        // The isComplete check keeps COMPLETE_ACHIEVEMENT from firing again. Progress still keeps
        // updating after completion.
        if (currentAchievement.currentConditionValue >= currentAchievement.conditionValue && !currentAchievement.isComplete)
        {
            this.completeAchievement();
        }

        NotificationManager.Instance.PostNotification(Notification.REFRESH_ACHIEVEMENT);
    }

    void refreshCurrent()
    {
        if (this.currentAchievement == null)
        {
            return;
        }

        Debug.Log("refresh current achievement => " + Debug.ParseJson(this.currentAchievement));

        if (this.currentAchievement.IsAutoRefresh())
        {
            Validate(currentAchievement.condition);
        }
    }

    public void GainPrize(int id)
    {}

    /// <summary>
    /// Returns false without side effects when there is no active item, it is not complete, or it
    /// was already claimed. Only one alert is shown: diamonds win over gold. callback is handed
    /// only to that alert, so when both prizes are zero it is not passed on.
    /// </summary>
    public bool GainPrize(Action callback)
    {
        if (this.currentAchievement == null)
        {
            return false;
        }

        if (!this.currentAchievement.isComplete)
        {
            return false;
        }

        if (this.currentAchievement.isPrizeGained)
        {
            return false;
        }

        AchievementConfigItem config = loadConfig.GetInstance().GetAchievementConfigItem(currentAchievement.id);

        if (config.PrizeDiamond > 0)
        {
            PrizeAlert alert = new PrizeAlert(1, config.PrizeDiamond, callback);
            alert.Show();
        }
        else if (config.PrizeGold > 0)
        {
            PrizeAlert alert = new PrizeAlert(0, config.PrizeGold, callback);
            alert.Show();
        }

        // The claim is persisted before the next activation. If the app stops here, Load moves on
        // past the claimed item.
        this.currentAchievement.isPrizeGained = true;
        Save();

        NotificationManager.Instance.PostNotification(Notification.REFRESH_ACHIEVEMENT);

        // When no next achievement can be activated, the claimed item is dropped and the chain is
        // marked complete for good.
        if (!this.activateNextAchievement(this.currentAchievement.id))
        {
            Debug.LogFormat("currentAchievementId:{0} maxAchievementId:{1}", this.currentAchievement.id, MAX_ACHIEVEMENT_COUNT);
            
            this.currentAchievement = null;
            this.isAllCompleted = true;
            PlayerPrefs.SetInt("is_all_achievement_complete", 1);
            NotificationManager.Instance.PostNotification(Notification.COMPLETE_ALL_ACHIEVEMENT);
        }

        NotificationManager.Instance.PostNotification(Notification.REFRESH_RED_POINT, Notification.Create(RedPointCustomTag.ACHIEVEMENT));

        return true;
    }

    /// <summary>
    /// With id 99 this activates 100. With id 100 it returns false without reading the config.
    /// </summary>
    bool activateNextAchievement(int id)
    {
        return id < MAX_ACHIEVEMENT_COUNT && this.activateAchievement(id + 1);
    }

    void completeAchievement()
    {
        this.currentAchievement.isComplete = true;
        NotificationManager.Instance.PostNotification(Notification.COMPLETE_ACHIEVEMENT);
        NotificationManager.Instance.PostNotification(Notification.REFRESH_ACHIEVEMENT);
        NotificationManager.Instance.PostNotification(Notification.REFRESH_RED_POINT, Notification.Create(RedPointCustomTag.ACHIEVEMENT));
        Save();
    }

    /// <summary>
    /// Upgrade conditions map to property ids 1..6. If Player reports no consume for that property,
    /// the achievement is skipped by trying id + 1, which recurses until one activates or the chain
    /// ends. For example, id 5 with UpgradeProperty3 and a consume of 0 moves to id 6.
    /// </summary>
    bool activateAchievement(int id)
    {
        AchievementConfigItem nextAchievementConfigItem = loadConfig.GetInstance().GetAchievementConfigItem(id);

        int upPropertyId = 0;
        switch ((AchievementCondition)nextAchievementConfigItem.Condition)
        {
            case AchievementCondition.UpgradeProperty1:
                upPropertyId = 1;
                break;
            case AchievementCondition.UpgradeProperty2:
                upPropertyId = 2;
                break;
            case AchievementCondition.UpgradeProperty3:
                upPropertyId = 3;
                break;
            case AchievementCondition.UpgradeProperty4:
                upPropertyId = 4;
                break;
            case AchievementCondition.UpgradeProperty5:
                upPropertyId = 5;
                break;
            case AchievementCondition.UpgradeProperty6:
                upPropertyId = 6;
                break;
            case AchievementCondition.UpgradeProperty1Count:
                upPropertyId = 1;
                break;
            case AchievementCondition.UpgradeProperty2Count:
                upPropertyId = 2;
                break;
            case AchievementCondition.UpgradeProperty3Count:
                upPropertyId = 3;
                break;
            case AchievementCondition.UpgradeProperty4Count:
                upPropertyId = 4;
                break;
            case AchievementCondition.UpgradeProperty5Count:
                upPropertyId = 5;
                break;
            case AchievementCondition.UpgradeProperty6Count:
                upPropertyId = 6;
                break;
        }

        if (upPropertyId > 0 && Player.GetInstance().getParameterComsume(upPropertyId) <= 0)
        {
            return this.activateNextAchievement(id);
        }

        this.currentAchievement = new AchievementItem();
        this.currentAchievement.id = nextAchievementConfigItem.AchievementId;
        this.currentAchievement.type = (AchievementType)nextAchievementConfigItem.AchievementType;
        this.currentAchievement.condition = (AchievementCondition)nextAchievementConfigItem.Condition;
        this.currentAchievement.conditionValue = nextAchievementConfigItem.ConditionValue;

        Debug.Log("activate achievement => " + Debug.ParseJson(this.currentAchievement));

        // After 0.8 s, refreshCurrent re-checks whichever achievement is current at that moment,
        // so auto-refresh targets already met are completed.
        Timer.Register(
            0.8f,
            () => { this.refreshCurrent(); }
        );

        // Saved at once, so a restart resumes at this achievement.
        Save();

        return true;
    }
}

/*
 * Drives the achievement bar, which shows the current achievement's description, prize and
 * progress and lets the player claim the prize once the achievement is complete. refreshView
 * rebuilds the whole bar from Player and config data. It runs at construction, on
 * REFRESH_ACHIEVEMENT, and one second after a claim. Two other notifications toggle a shared
 * _isSectionEnd flag that refreshView reads, so the bar stays hidden between a chapter being
 * destroyed and the next section switch. Each refresh passes to the onHandleBlock callback whether
 * the bar is left untouchable.
 */
using System;
using FairyGUI;
using NotificationCenter;
using Scripts.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

internal class AchievementBarController
{
    private GComponent _component;
    private Controller _controller;
    private GTextField _prize;
    private GTextField _progress;
    private GTextField _description;
    private TypingEffect _te;
    private Action<bool> _onHandleBlock;
    /// <summary>
    /// Set on CHAPTER_DESTROYED and cleared on SWITCH_SECTION; while it is set, refreshView hides
    /// the bar even if achievements remain.
    /// </summary>
    private bool _isSectionEnd;

    public AchievementBarController(GComponent c, Action<bool> onHandleBlock)
    {
        _onHandleBlock = onHandleBlock;
        _component = c;
        _controller = c.GetController("prize");
        _prize = c.GetChild("prize").asTextField;
        _progress = c.GetChild("progress").asTextField;
        _description = c.GetChild("description").asTextField;
        _te = new TypingEffect(_description);

        // A click only arrives while the bar is touchable, and refreshView enables that only for a
        // completed achievement. In the callback given to GainPrize the bar locks itself and
        // reports blocked at once, so a second tap cannot claim again before the delayed refresh
        // shows the next achievement.
        _component.onClick.Add(() =>
        {
            VibrationManager.TriggerLightImpact();
            Player.GetInstance().Achievement.GainPrize(() =>
            {
                _component.touchable = false;
                _onHandleBlock(true);
                Timer.Register(1f, () => { refreshView(); });
            });
        });

        NotificationManager.Instance.AddObserver(refreshView, Notification.REFRESH_ACHIEVEMENT);
        NotificationManager.Instance.AddObserver((p) => { _isSectionEnd = true; },
            NotificationCenter.Notification.CHAPTER_DESTROYED);
        NotificationManager.Instance.AddObserver((p) => { _isSectionEnd = false; },
            NotificationCenter.Notification.SWITCH_SECTION);
        
        refreshView();
    }

    private void refreshView(NotificationCenter.Notification notification = null)
    {
        // The bar is hidden when every achievement is done or the section has ended. The later
        // steps still run, so the texts stay current for when it reappears.
        _component.visible = !Player.GetInstance().Achievement.IsAllCompleted;
        if (_isSectionEnd)
        {
            _component.visible = false;
        }
        // The bar starts locked, and only a completed achievement unlocks it further down.
        _component.touchable = false;
        var currentAchievement = Player.GetInstance().Achievement.CurrentAchievement;
        Debug.Log("AchievementBarController => currentAchievement:" + currentAchievement.ParseJson());
        if (currentAchievement == null) return;
        
        var config = loadConfig.GetInstance().GetAchievementConfigItem(currentAchievement.id);
        Debug.LogFormat("achievement description text => length:{0} text:{1}", config.Description.Length, config.Description);
        // Comparing the text first keeps repeated refreshes of the same achievement from replaying
        // the typing animation.
        if (_description.text != config.Description)
        {
            _description.text = config.Description;
            var textFormat = _description.textFormat;
            // Descriptions of 16 characters or fewer are centred; longer ones are left aligned.
            if (config.Description.Length <= 16)
            {
                textFormat.align = AlignType.Center;
            }
            else
            {
                textFormat.align = AlignType.Left;
            }

            _description.textFormat = textFormat;
            _te.Start();
            Timers.inst.StartCoroutine(_te.Print(0.04f));
        }

        // Gold takes precedence over diamonds: controller page 0 shows gold and page 1 shows
        // diamonds. With neither above zero, the prize display keeps its previous state.
        if (config.PrizeGold > 0)
        {
            _controller.selectedIndex = 0;
            _prize.text = StringFormat.FormatMoney(config.PrizeGold);
            PrizeManager.Instance.RegisterChapterCoinLoader(_component.GetChild("coin").asLoader);
        }
        else if (config.PrizeDiamond > 0)
        {
            _controller.selectedIndex = 1;
            _prize.text = config.PrizeDiamond.ToString();
        }

        if (currentAchievement.isComplete)
        {
            _component.touchable = true;
        }
        
        if (currentAchievement.condition == AchievementCondition.PassSection)
        {
            _progress.visible = false;
        }
        else
        {
            _progress.visible = true;
            // The shown value is capped at the target, so 150 of 100 displays as 100/100.
            var currentConditionValue = currentAchievement.currentConditionValue > currentAchievement.conditionValue 
                ? currentAchievement.conditionValue 
                : currentAchievement.currentConditionValue;
            if (currentAchievement.condition == AchievementCondition.ConsumeCoin)
            {
                _progress.text = StringFormat.FormatMoney(currentConditionValue) + "/" +
                                 StringFormat.FormatMoney(currentAchievement.conditionValue);
            }
            else
            {
                _progress.text = currentConditionValue + "/" + currentAchievement.conditionValue;
            }
        }
        // The callback receives true whenever the bar is left untouchable.
        _onHandleBlock(!_component.touchable);
    }
}

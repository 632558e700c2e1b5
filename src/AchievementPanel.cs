/*
 * Shows the player's current achievement with its description, a diamond or gold prize, a progress
 * bar and a claim button. OnInit wires the controls and fills them once. After that, onRefresh
 * rebuilds the view from Player's achievement data whenever REFRESH_ACHIEVEMENT is posted while
 * the panel is on stage. Claiming hides the panel and waits for GainPrize to finish. One second
 * later it refreshes and shows the panel again, so the next achievement appears.
 */
using FairyGUI;
using NotificationCenter;
using Scripts.Utils;
using UnityEngine;
using Notification = NotificationCenter.Notification;

public class AchievementPanel : BaseAnimationWindow
{
	private GButton _button; 
	private GTextField _description;
	private GTextField _conditionProgress;
	private GTextField _diamondCount;
	private GTextField _coinCount;
	private GProgressBar _progress;
	private Controller _controller;
	public AchievementPanel() : base("chengjiu", "main", true)
	{
	}
	protected override void OnInit()
	{
		base.OnInit();
		contentPane.GetChild("buttonClose").onClick.Add(() =>
		{
			Hide();
		});
		_button = contentPane.GetChild("buttonCenter").asButton;
		_button.onClick.Add(() =>
		{
			// Hidden during the claim so the old achievement is not seen while GainPrize runs; the
			// timer below makes it visible again.
			visible = false;
			Player.GetInstance().Achievement.GainPrize(() => {
               Timer.Register(1.0f, () => {
			       onRefresh();
				   visible = true;
			   });
			});
		});
		_description = contentPane.GetChild("description").asTextField;
		_diamondCount = contentPane.GetChild("diamond").asCom.GetChild("count").asTextField;
		_coinCount = contentPane.GetChild("coin").asCom.GetChild("count").asTextField;

		_progress = contentPane.GetChild("progress").asProgress;
		_conditionProgress = _progress.GetChild("text").asTextField;
		_controller = contentPane.GetController("c1");
		PrizeManager.Instance.RegisterTransitionChapterCoinLoader(contentPane.GetChild("gold").asCom.GetChild("icon").asLoader);
		PrizeManager.Instance.RegisterChapterCoinLoader(contentPane.GetChild("coin").asCom.GetChild("icon").asLoader);
		onRefresh();
	}

	protected override void AddedToStage(EventContext context)
	{
		base.AddedToStage(context);
		// The observer is added on stage entry and removed on exit, so notifications reach only a
		// panel that is showing.
		NotificationManager.Instance.AddObserver(onRefresh, Notification.REFRESH_ACHIEVEMENT);
	}

	protected override void RemovedFromStage(EventContext context)
	{
		base.RemovedFromStage(context);
		NotificationManager.Instance.RemoveObserver(onRefresh, Notification.REFRESH_ACHIEVEMENT);
	}

	private void onRefresh(Notification notification = null)
	{
		var achievement = Player.GetInstance().Achievement.CurrentAchievement;
		// With no current achievement the fields keep whatever the previous refresh wrote.
		if (achievement == null)
		{
			return;
		}
		var config = loadConfig.GetInstance().GetAchievementConfigItem(achievement.id);
		_description.text = config.Description;
		// Diamonds take priority: controller page 0 shows the diamond count, page 1 the gold
		// count; if both prizes are zero the page is left unchanged.
		if (config.PrizeDiamond > 0)
		{
			_controller.selectedIndex = 0;
			_diamondCount.text = config.PrizeDiamond.ToString();
		}
		else if (config.PrizeGold > 0)
		{
			_controller.selectedIndex = 1;
			_coinCount.text = StringFormat.FormatMoney(config.PrizeGold);
		}

		_button.enabled = achievement.isComplete;
		if (achievement.condition == AchievementCondition.PassSection)
		{
			_progress.visible = _conditionProgress.visible = false;
		}
		else
		{
			_progress.visible = _conditionProgress.visible = true;
			// The float cast keeps the ratio fractional when both counts are integers; e.g. 3 of
			// 10 gives value 30 and text "3/10".
			_progress.value = (float) achievement.currentConditionValue / achievement.conditionValue * 100;
			_conditionProgress.text = achievement.currentConditionValue + "/" + achievement.conditionValue;
		}
	}
}

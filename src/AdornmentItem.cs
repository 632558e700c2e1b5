/*
 * List row for one adornment that the player can buy to destroy. setConfig fills the row from the
 * adornment config and the player's gold, section HP and destruct flags. It also stores the config
 * and index that the button handler uses later. Pressing the button marks the adornment destroyed
 * and charges its price when the saved update succeeds. It then refreshes red points, closes the
 * adornment panel and checks the matching achievement.
 */
using System.Collections.Generic;
using Data;
using FairyGUI;
using FairyGUI.Utils;
using NotificationCenter;
using Scripts.Utils;
using UnityEngine;
using Notification = NotificationCenter.Notification;

internal class AdornmentItem : GComponent
{
	private GLoader _icon;
	private GTextField _name;
	private GTextField _consume;
	private GTextField _needProgress;
	private GButton _button;
	private Controller _controller;
	private Controller _controllerText;
	private adornItem _config;
	private int _index;

	public override void ConstructFromXML(XML cxml)
	{
		base.ConstructFromXML(cxml);
		_controller = GetController("c1");
		_controllerText = GetController("unlock_text");
		_icon = GetChild("icon").asLoader;
		_name = GetChild("name").asTextField;
		_consume = GetChild("consume").asTextField;
		_needProgress = GetChild("need_progress").asTextField;
		_button = GetChild("button").asButton;
		_button.onClick.Add(() =>
		{
			Player.GetInstance().getAdornDestructArr()[_index] = true;
			Dictionary<string,object> dic = new Dictionary<string, object>();
			dic.Add(""+Player.GetInstance().getCurChapterId(),_config.AdornNameArr[_index]);
			sdkManager.Instance.reportGameEvent("unlock_house",dic);
			if (Player.GetInstance().updateAdornDestructArr(Player.GetInstance().getCurSectionId(),Player.GetInstance().getAdornDestructArr()))
			{
				
				Player.GetInstance().updateGold(-(int) _config.AdornPriceArr[_index]);
			}
			NotificationManager.Instance.PostNotification(Notification.REFRESH_RED_POINT, Notification.Create(RedPointCustomTag.ADORNMENT));
			NotificationManager.Instance.PostNotification("hide_adornment_panel");
            Player.GetInstance().Achievement.Validate(AchievementCondition.DestroyAdornment);
			VibrationManager.TriggerLightImpact();
		});
	}

	public void setConfig(adornItem item, int index)
	{
		_icon.icon = UIPackage.GetItemURL("huimieyiqie", item.AdornIconArr[index] ?? "");
		_name.text = item.AdornNameArr[index] ?? "";
		_consume.text = item.AdornPriceArr[index].FormatMoney();
		_controller.selectedIndex = 0;
		_controllerText.selectedIndex = 0;
		if (Player.GetInstance().getAdornDestructArr()[index])
		{
			_controller.selectedIndex = 1;
		}
		else
		{
			var hpRatio = Player.GetInstance().getSectionCurHp(Player.GetInstance().getCurSectionId()) /
			        Player.GetInstance().getSectionTotalHp(Player.GetInstance().getCurSectionId());
			// Buyable only when the player can afford it and the section HP ratio has fallen to
			// the adornment's threshold or below.
			_button.enabled = Player.GetInstance().getGold() >= item.AdornPriceArr[index] && hpRatio <= item.AdornHpArr[index];
			_controllerText.selectedIndex = _button.enabled ? 1 : 0;
			if (_controllerText.selectedIndex == 0)
			{
				// Otherwise the text shows the HP percentage that must be lost, e.g. threshold 0.7
				// gives "30".
				_needProgress.SetVar("progress", Mathf.Round((1 - item.AdornHpArr[index]) * 100).ToString())
					.FlushVars();
			}
		}

		// Stored here so the button handler acts on the row this component currently shows; the
		// virtual list reuses components for different indices.
		_config = item;
		_index = index;
	}
}

/*
 * Places adornment markers along a section HP bar and lets the player destroy one by tapping it.
 * The controller keeps one AdornmentBarItem per config entry, keyed by index and created on demand
 * in RefreshView. RefreshView positions each marker, sets its icon and decides which one is
 * tappable. A tap calls onHandleDestroy, which records, saves and reports the destruction, then
 * refreshes again. Posting SWITCH_SECTION disposes every item, so the next RefreshView rebuilds
 * them.
 */
using System;
using System.Collections.Generic;
using Data;
using FairyGUI;
using NotificationCenter;
using UnityEngine;
using Notification = NotificationCenter.Notification;

internal class AdornmentBarItem
{
	private GComponent _component;
	private Action<int> _callback;
	private Controller _controller;
	private GComponent _button;
	private GLoader _loader;
	private int _index;
	private bool isUpdateComplete;

	public AdornmentBarItem(GComponent container, Action<int> callback, int index)
	{
		_index = index;
		_callback = callback;
		_component = UIPackage.CreateObject("zhujiemian", "adornment_bar_item").asCom;
		container.AddChild(_component);
		_button = _component.GetChild("button").asCom;
		_component.onClick.Add(onClickCallback);
		_loader = _component.GetChild("button").asCom.GetChild("icon").asLoader;
		// Markers start hidden; a tap only counts once SetVisible(true) shows the button.
		_button.visible = false;
	}

	public void SetVisible(bool visible)
	{
		isUpdateComplete = true;
		Debug.LogFormat("AdornmentBarItem => SetVisible -> visible:{0} index:{1}",visible,_index);
		// Touch follows visibility, so a hidden marker ignores taps.
		_component.touchable = visible;
		if (!visible)
		{
			_button.visible = visible;
			return;
		}

		if (_button.visible == visible)
		{
			return;
		}
		_button.visible = visible;
	}

	public void Remove()
	{
		_component.RemoveFromParent();
		_component.Dispose();
	}

	public void UpdateValue(int index, float position, string icon)
	{
		// Example: threshold 0.75 on a 400-wide bar gives x = 48 + 0.25 * 400 = 148.
		_component.x = 48f + position;
		_component.y = 148f;
		var url = UIPackage.GetItemURL("zhujiemian", icon);
		if (_loader.icon != url)
		{
			// The icon swap happens after 0.2 s and is skipped when the loader already shows that
			// URL.
			Timer.Register(0.2f, () => {
				
				_loader.icon = url;
			});
		}
		_loader.touchable = false;
		// Every update hides the button; RefreshView's following SetVisible call decides whether
		// it shows.
		_button.visible = false;
	}

	private void onClickCallback()
	{
		Debug.LogFormat("AdornmentBarItem => onClickCallback -> index:{0}", _index);
		// Taps on a hidden button are ignored, and a handled tap hides it, so each shown marker
		// fires the callback once.
		if (!_button.visible)
		{
			return;
		}
		_callback(_index);
		SetVisible(false);
	}
}
public class AdornmentBarController
{
	private GComponent _component;
	private GComponent _container;
	private adornItem _adornConfig;
	private readonly Dictionary<int, AdornmentBarItem> _barItems = new Dictionary<int, AdornmentBarItem>();
	public AdornmentBarController(GComponent component, GComponent container)
	{
		_component = component;
		_container = container;
		// On a section switch every marker is disposed and the dictionary cleared, so RefreshView
		// recreates them from index 0.
		NotificationManager.Instance.AddObserver(notification => {
			foreach (var barItem in _barItems)
			{
				barItem.Value.Remove();
			}
			_barItems.Clear();
		}, Notification.SWITCH_SECTION);
		Timer.Register(1.0f, () => {RefreshView();});
	}
	
	public void RefreshView()
	{
		var percent = Player.GetInstance().getSectionCurHp(Player.GetInstance().getCurSectionId()) /
		              Player.GetInstance().getSectionTotalHp(Player.GetInstance().getCurSectionId());
		// percent is the fraction of section HP already lost.
		percent = 1 - percent;
		var sectionConfig = loadConfig.GetInstance().getSectionConfigItem(Player.GetInstance().getCurSectionId());
		_adornConfig = loadConfig.GetInstance().getAdornConfigItem(sectionConfig.AdornResId);
		bool hasActive = false;
		for (int i = 0; i < _adornConfig.AdornHpArr.Length; i++)
		{
			if (!_barItems.ContainsKey(i))
			{
				_barItems[i] = new AdornmentBarItem(_container, onHandleDestroy, i);
			}
			var p = _adornConfig.AdornHpArr[i];

			_barItems[i].UpdateValue(i, (1 - p) * _component.width, _adornConfig.AdornIconArr[i]);
			Debug.LogFormat("AdornmentBarController => RefreshView -> index:{0} isDestroy:{1}", i, Player.GetInstance().getAdornDestructArr()[i]);
			if (!Player.GetInstance().getAdornDestructArr()[i])
			{
				// Among undestroyed markers, the first whose threshold is met is shown and every
				// later one is hidden. A marker with threshold p qualifies once percent >= 1 - p;
				// e.g. p = 0.8 needs 20% of HP lost.
				if (!hasActive)
				{
					hasActive = percent >= 1 - p;
					Debug.LogFormat("AdornmentBarController => RefreshView -> sectionPercent:{0} p:{1} hasActive:{2}",percent,p,hasActive);
					_barItems[i].SetVisible(hasActive);
				}
				else
				{
					_barItems[i].SetVisible(false);
				}
			}
			else
			{
				_barItems[i].SetVisible(false);
			}
		}
	}

	private void onHandleDestroy(int index)
	{
		Debug.Log("AdornmentBarController => onHandleDestroy:" + index);
		Player.GetInstance().getAdornDestructArr()[index] = true;
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("" + Player.GetInstance().getCurChapterId(), _adornConfig.AdornNameArr[index]);
		sdkManager.Instance.reportGameEvent("unlock_house", dic);
		Player.GetInstance().updateAdornDestructArr(Player.GetInstance().getCurSectionId(), Player.GetInstance().getAdornDestructArr());
		Player.GetInstance().Achievement.Validate(AchievementCondition.DestroyAdornment);
		VibrationManager.TriggerLightImpact();
		// The refresh 0.1 s later shows the next eligible marker, if any.
		Timer.Register(0.1f, () => {RefreshView();});
	}
}

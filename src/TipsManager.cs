/*
 * Keeps red-point badges in step with game state and shows floating reward and tip popups. Each
 * registered GComponent keeps a validator, the attentions it watches and an optional custom tag. A
 * gold, diamond or property update reruns the validators watching that attention, and
 * REFRESH_RED_POINT reruns those whose tag matches the notification body. The result drives the
 * component's "red_point" controller: 1 shows the badge and 0 hides it.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using FairyGUI.Utils;
using NotificationCenter;
using Scripts.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

class RedPointAttentionItem
{
	public RedPointAttention[] Attentions;
	public AttentionValidator Validator;
	public RedPointCustomTag CustomTag;
	public RedPointAttentionItem(RedPointAttention[] attentions, AttentionValidator validator, RedPointCustomTag customTag = RedPointCustomTag.NONE)
	{
		// A missing or empty list becomes a single NONE entry, so tag-only items never match the
		// gold, diamond or property checks.
		if (attentions == null || attentions.Length == 0) attentions = new RedPointAttention[] { RedPointAttention.NONE };
		Attentions = attentions;
		Validator = validator;
		CustomTag = customTag;
	}
}
public class TipsManager
{
    private GComponent tipsLayer;
    private static TipsManager _instance;
    public static TipsManager Instance
    {
        get
        {
            return TipsManager._instance ?? (TipsManager._instance = new TipsManager());
        }
    }

    private Dictionary<GComponent, bool> tipsMap = new Dictionary<GComponent, bool>();
    private Dictionary<GComponent, RedPointAttentionItem> tipsValidators = new Dictionary<GComponent, RedPointAttentionItem>();

    public TipsManager()
    {
        // The singleton subscribes once, when it is first accessed.
        NotificationManager.Instance.AddObserver(this.onUpdateGold, NotificationCenter.Notification.UPDATE_GOLD);
        NotificationManager.Instance.AddObserver(this.onUpdateDiamond, NotificationCenter.Notification.UPDATE_DIAMOND);
        NotificationManager.Instance.AddObserver(this.onUpdateProperty, NotificationCenter.Notification.UPDATE_PROPERTY);
		NotificationManager.Instance.AddObserver(notification =>
		{
			// The notification body must be a RedPointCustomTag, or the cast fails.
			checkByCustomTag((RedPointCustomTag)notification.Body);
		}, NotificationCenter.Notification.REFRESH_RED_POINT);
    }

    public void SetTipsLayer(GComponent component)
    {
        tipsLayer = component;
        tipsLayer.onClick.Add(() =>
        {
            Debug.Log("touch on tips layer");
        });
    }

    private void checkByAttention(RedPointAttention attention)
	{
		foreach(var kv in tipsValidators)
		{
			foreach(var att in kv.Value.Attentions)
			{
				// The break runs each validator at most once per update, even when an attention is
				// listed twice.
				if (att == attention)
				{
					ShowRedPoint(kv.Key,kv.Value.Validator());	
					break;
				}
			}
		}
	}
	private void checkByCustomTag(RedPointCustomTag tag)
    {
		foreach(var kv in tipsValidators)
		{
			// Items registered without a tag have NONE, so posting NONE refreshes all of them.
			if (kv.Value.CustomTag == tag)
			{
				ShowRedPoint(kv.Key,kv.Value.Validator());	
			}
		}
		
	}
    private void onUpdateProperty(NotificationCenter.Notification notification)
    {
		checkByAttention(RedPointAttention.PROPERTY);
    }

    private void onUpdateDiamond(NotificationCenter.Notification notification)
    {
        checkByAttention(RedPointAttention.DIAMOND);
    }

    private void onUpdateGold(NotificationCenter.Notification notification)
    {
        checkByAttention(RedPointAttention.GOLD);
    }

    private void onRemoveTips(EventContext context)
    {
        // This is hooked only for registrations made with isRemovable, so only those drop out when
        // they leave the stage.
        tipsValidators.Remove(context.sender as GComponent);
    }

    public void PopupNumbericTips(double count, Vector2 position, GComponent container = null)
    {
        // Without a tips layer, neither the coins nor the text appear.
        if (tipsLayer == null) return;
        // Random.Range with int bounds excludes the upper bound, so each burst pops 2 to 5 coins,
        // and one more burst follows after the text is added.
        PrizeDropController.PopupCoin(position, UnityEngine.Random.Range(2, 6), tipsLayer);
        var tf = new GTextField();
        var format = new TextFormat();
        format.size = 24;
        format.color = Color.white;
        format.font = "FZZCHJW";
        format.outline = 1;
        Color value;
        // If parsing fails, value stays default and the outline is transparent black.
        ColorUtility.TryParseHtmlString("#744b13", out value);
        format.outlineColor = value;
        tf.textFormat = format;
        tf.text = "+" + StringFormat.FormatMoney(count);
        tf.pivotX = tf.pivotY = 0.5f;
        tf.pivotAsAnchor = true;
        tf.position = new Vector2(position.x, position.y - 60);
        // The text starts 60 px above the given point and rises 120 px in 0.4 s. It then drifts 20
        // px while fading for 0.8 s and is disposed at the end.
        tf.TweenMoveY(position.y - 180, 0.4f).OnComplete(() =>
        {
            tf.TweenMoveY(tf.y - 20, 0.8f);
            tf.TweenFade(0f, 0.8f).OnComplete(() =>
            {
                tf.RemoveFromParent();
                tf.Dispose();
            });
        });
        if (container != null)
        {
            container.AddChild(tf);
        }
        else
        {
            tipsLayer.AddChild(tf);
        }
        PrizeDropController.PopupCoin(position, UnityEngine.Random.Range(2, 6), tipsLayer);
    }

    public void PopupTips(GObject tips)
    {
        // Centred horizontally at y 300. It rises to 200 in 0.4 s, waits 0.8 s, fades over 0.8 s
        // and is then detached.
        tips.position = new Vector2((GRoot.inst.width - tips.width) / 2, 300);
        tips.TweenMoveY(200, 0.4f).SetEase(FairyGUI.EaseType.Linear).OnComplete(() =>
        {
            tips.TweenFade(0.0f, 0.8f).OnComplete(() =>
            {
                tips.RemoveFromParent();
            }).SetDelay(0.8f);
        });
        GRoot.inst.AddChild(tips);
    }

    public void PopupCustomTransitionTips(GObject tips, string text = "")
    {
        tips.position = new Vector2((GRoot.inst.width - tips.width) / 2, 300);
        (tips as GComponent).GetTransitionAt(0).Play(() =>
        {
            tips.RemoveFromParent();
        });
        // An empty text keeps the first child's text as it is in the package.
        if (!String.IsNullOrEmpty(text))
        {
            tips.asCom.GetChildAt(0).text = text;
        }
        GRoot.inst.AddChild(tips);
    }

    public void PopupTransitionTips(string text = "")
    {
        PopupCustomTransitionTips(UIPackage.CreateObject("common", "tishi"), text);
    }

    /// <summary>
    /// 检查红点
    ///	</summary>
    public void ValidateAll()
    {
        // Reruns every validator, whatever its attention or tag.
        foreach(var kv in tipsValidators)
        {
            ShowRedPoint(kv.Key, kv.Value.Validator());
        }
    }

    /// <summary>
    /// 注册红点
    /// </summary>
	public void RegisterRedPoint(GComponent container, RedPointAttention[] attentions, AttentionValidator validator, RedPointCustomTag customTag = RedPointCustomTag.NONE, bool isRemovable = false)
    {
        // The first registration for a container wins, and later calls with a new validator or tag
        // are ignored.
        if (!tipsValidators.ContainsKey(container))
        {
            if (isRemovable)
            {
                container.onRemovedFromStage.Add(onRemoveTips);
            }
            tipsValidators[container] = new RedPointAttentionItem(attentions, validator,customTag);
            // The badge is evaluated immediately, so it is correct before any notification
            // arrives.
            ShowRedPoint(container, validator());
        }
    }
	
	public void RegisterRedPoint(GComponent container, RedPointCustomTag customTag, AttentionValidator validator, bool isRemovable = false)
    {
        if (!tipsValidators.ContainsKey(container))
        {
            if (isRemovable)
            {
                container.onRemovedFromStage.Add(onRemoveTips);
            }
            // A null attention list turns into NONE, so this item refreshes only by tag or through
            // ValidateAll.
            tipsValidators[container] = new RedPointAttentionItem(null, validator, customTag);
            ShowRedPoint(container, validator());
        }
    }

    public void ShowRedPoint(GComponent container, bool visible)
    {
        // Every container passed here needs a controller named "red_point".
        container.GetController("red_point").selectedIndex = visible ? 1 : 0;
    }

    public void TickRedPoint(GComponent container, System.Action action)
    {
        // Acts only on a visible badge. It hides the badge for 60 s, then clears the tipsMap entry
        // and runs action.
        if (container.GetController("red_point").selectedIndex == 1)
        {
            tipsMap[container] = true;
            container.GetController("red_point").selectedIndex = 0;
            Timer.Register(60f, () =>
            {
                tipsMap.Remove(container);
                action.Invoke();
            });
        }
    }

    public bool IsShowTurntableRedPoint()
    {
        int count = Player.GetInstance().getTodayRemainRotateTurntableTimes();
        // A last spin on a day before today adds one, so 0 remaining with a spin yesterday still
        // shows the badge.
        if (!Util.IsToday(Player.GetInstance().getLastRotateTurntableTime())) count++;
        return count > 0;
    }

    public bool IsShowTotemRedPoint()
    {
        if (Player.GetInstance().isCurrentSectionDestroyed()) return false;
        // Checks totem ids 4 to 6. The badge shows if any open item has a positive price the
        // player can afford.
        for (int id = 4; id <= 6; id++)
        {
            if (TotemItemLevelLimit.IsCurrentChapterPropertyOpen(id))
            {
                var price = Player.GetInstance().getParameterComsume(id);
                if (price > 0 && Player.GetInstance().getGold() >= price)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsShowAdornmentRedPoint()
    {
        bool allDestroyed = true;
        var destructs = Player.GetInstance().getAdornDestructArr();
        if(destructs == null) return false;
        foreach(var destruct in destructs)
        {
            // The badge stays hidden once every adornment is destroyed.
            if (!destruct) allDestroyed = false;
        }
        if (allDestroyed) return false;
        var section = loadConfig.GetInstance().getSectionConfigItem(Player.GetInstance().getCurSectionId());
        var adornConfig = loadConfig.GetInstance().getAdornConfigItem(section.AdornResId);
        float hpRatio = Player.GetInstance().getSectionCurHp(Player.GetInstance().getCurSectionId()) / Player.GetInstance().getSectionTotalHp(Player.GetInstance().getCurSectionId());
        for(int i = 0; i < adornConfig.AdornPriceArr.Length; i++)
        {
            // An adornment qualifies when it is affordable, the hp ratio is at or below its
            // threshold and it is not yet destroyed. Example: a ratio of 0.4 against a threshold
            // of 0.5 with enough gold returns true.
            if (Player.GetInstance().getGold() >= adornConfig.AdornPriceArr[i] && hpRatio <= adornConfig.AdornHpArr[i] && !destructs[i])
            {
                return true;
            }
        }
        return false;
    }

    public bool IsShowAchievementRedPoint()
    {
        // Shows only for a current achievement that is complete and whose prize has not been
        // claimed.
        return Player.GetInstance().Achievement.CurrentAchievement != null && Player.GetInstance().Achievement.CurrentAchievement.isComplete && !Player.GetInstance().Achievement.CurrentAchievement.isPrizeGained;
    }

}

/*
 * Window listing every adornment of the current section in a virtual list of AdornmentItem rows.
 * OnInit reads the section's adornment config, sizes the list to its HP thresholds and preselects
 * the first adornment that can be bought now. Rows re-render when gold or house HP change while
 * the window is on stage. The window closes when an AdornmentItem posts hide_adornment_panel.
 */
using System.Linq;
using FairyGUI;
using NotificationCenter;
using Notification = NotificationCenter.Notification;

public class AdornmentPanel : BaseAnimationWindow
{
	private adornItem adornConfig;
	private GList list;
	public AdornmentPanel() : base("huimieyiqie", "main", true)
	{
		// The extension must be registered before the content is created, so that item rows
		// instantiate as AdornmentItem, which RenderListItem casts to.
		UIObjectFactory.SetPackageItemExtension("ui://huimieyiqie/item", typeof(AdornmentItem));
	}

	protected override void AddedToStage(EventContext context)
	{
		base.AddedToStage(context);
		NotificationManager.Instance.AddObserver(onRefreshView, Notification.UPDATE_GOLD);
		NotificationManager.Instance.AddObserver(onRefreshView, Notification.UPDATE_HOUSEHP);
		NotificationManager.Instance.AddObserver(onHideView, "hide_adornment_panel");
	}

	protected override void RemovedFromStage(EventContext context)
	{
		base.RemovedFromStage(context);
		NotificationManager.Instance.RemoveObserver(onRefreshView, Notification.UPDATE_GOLD);
		NotificationManager.Instance.RemoveObserver(onRefreshView, Notification.UPDATE_HOUSEHP);
		NotificationManager.Instance.RemoveObserver(onHideView, "hide_adornment_panel");
	}

	private void onHideView(Notification notification)
	{
		Hide();
	}

	private void onRefreshView(Notification notification)
	{
		list.RefreshVirtualList();
	}

	protected override void OnInit()
	{
		base.OnInit();
		list = contentPane.GetChild("list").asList;
		list.SetVirtual();
		list.itemRenderer = RenderListItem;
		var sectionItem = loadConfig.GetInstance().getSectionConfigItem(Player.GetInstance().getCurSectionId());
		adornConfig = loadConfig.GetInstance().getAdornConfigItem(sectionItem.AdornResId);

		list.numItems = adornConfig.AdornHpArr.Count();
		for (int i = 0; i < adornConfig.AdornHpArr.Length; i++)
		{
			if (!Player.GetInstance().getAdornDestructArr()[i])
			{
				var hpRatio = Player.GetInstance().getSectionCurHp(Player.GetInstance().getCurSectionId()) /
				        Player.GetInstance().getSectionTotalHp(Player.GetInstance().getCurSectionId());
				if (Player.GetInstance().getGold() >= adornConfig.AdornPriceArr[i] && hpRatio <= adornConfig.AdornHpArr[i])
				{
					list.AddSelection(i, true);
					break;
				}
			}
		}
	}

	private void RenderListItem(int index, GObject o)
	{
		((AdornmentItem) o).setConfig(adornConfig, index);
	}
}

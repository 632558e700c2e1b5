/*
 * Window that lists one entry per chapter in a virtual list of SectionItem components. The list is
 * built from the section config at init and scrolled to the player's current chapter. While on
 * stage, the window listens for gold, house HP and section-switch notifications and re-renders the
 * visible items. It hides itself when a chapter is destroyed, when the pass animation is shown, or
 * when a SectionItem posts a switch.
 */
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using NotificationCenter;
using Scripts.Utils;

public class SectionPanel : BaseAnimationWindow
{
    private GList list;
    private List<sectionItem> sections = new List<sectionItem>();

    public SectionPanel()
        : base("shenfazhidi", "main", true)
    {
        // Items created from the xinxilan package item become SectionItem instances, which is what
        // RenderListItem casts to.
        UIObjectFactory.SetPackageItemExtension("ui://shenfazhidi/xinxilan", typeof(SectionItem));
    }
    
    protected override void AddedToStage(EventContext context)
    {
        base.AddedToStage(context);
        
        // Each observer added here is removed in RemovedFromStage with the same handler and name,
        // so the handlers run only while the panel is on stage.
        NotificationManager.Instance.AddObserver(onRefreshView, NotificationCenter.Notification.UPDATE_GOLD);
        NotificationManager.Instance.AddObserver(onRefreshView, NotificationCenter.Notification.UPDATE_HOUSEHP);
        NotificationManager.Instance.AddObserver(onRefreshView, NotificationCenter.Notification.SWITCH_SECTION);
        
        NotificationManager.Instance.AddObserver(onChapterDestroyed, NotificationCenter.Notification.CHAPTER_DESTROYED);
        NotificationManager.Instance.AddObserver(onChapterDestroyed, NotificationCenter.Notification.SHOW_PASS_ANIM);
    }

    protected override void RemovedFromStage(EventContext context)
    {
        base.RemovedFromStage(context);

        NotificationManager.Instance.RemoveObserver(onRefreshView, NotificationCenter.Notification.UPDATE_GOLD);
        NotificationManager.Instance.RemoveObserver(onRefreshView, NotificationCenter.Notification.UPDATE_HOUSEHP);
        NotificationManager.Instance.RemoveObserver(onRefreshView, NotificationCenter.Notification.SWITCH_SECTION);
        
        NotificationManager.Instance.RemoveObserver(onChapterDestroyed, NotificationCenter.Notification.CHAPTER_DESTROYED);
        NotificationManager.Instance.RemoveObserver(onChapterDestroyed, NotificationCenter.Notification.SHOW_PASS_ANIM);
    }

    private void onChapterDestroyed(Notification notification)
    {
        this.Hide();
    }
    
    private void onRefreshView(Notification notification)
    {
        // A switch posted by a SectionItem closes the panel; the list is still refreshed in either
        // case.
        if (notification != null && notification.Sender is SectionItem)
        {
            this.Hide();
        }

        list.RefreshVirtualList();
    }
    
    protected override void OnInit()
    {
        base.OnInit();

        list = contentPane.GetChild("list").asList;

        list.SetVirtual();
        list.itemRenderer = RenderListItem;

        var config = loadConfig.GetInstance().getSectionConfig();
        int lastChapterId = 0;
        // Keeps the first config entry of each run of equal ChapterId, so ids 1,1,2,2,3 give three
        // entries for chapters 1, 2 and 3. This relies on the entries being grouped by chapter. An
        // entry with ChapterId 0 is skipped because it matches the start value.
        foreach (var item in config)
        {
            if (lastChapterId != item.ChapterId)
            {
                lastChapterId = item.ChapterId;
                sections.Add(item);
            }
        }

        // Chapter ids are used as 1-based list positions, so chapter 3 selects index 2 and scrolls
        // it into view.
        var chapterIndex = Player.GetInstance().getCurChapterId() - 1;
        list.numItems = sections.Count();
        list.AddSelection(chapterIndex, true);
    }

    /// <summary>
    /// The virtual list calls this for each visible index, passing a reused SectionItem to rebind.
    /// </summary>
    private void RenderListItem(int index, GObject o)
    {
        ((SectionItem) o).setConfig(sections[index]);
    }
}

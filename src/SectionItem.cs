/*
 * Renders one chapter entry in the section list. setConfig reads the chapter's disaster config and
 * the player's progress to fill in the name, icon, HP bar and section count. It then picks a
 * controller state and decides whether the switch button shows. The button handler switches the
 * player to the stored chapter and posts SWITCH_SECTION with this item as sender, which
 * SectionPanel uses to close itself. setConfig runs again each time the virtual list re-renders,
 * so a click always acts on the chapter bound last.
 */
using FairyGUI;
using NotificationCenter;
using Scripts.Utils;
using UnityEngine;

internal class SectionItem : GComponent
{
    private GLoader _icon;
    private GTextField _level;
    private GTextField _name;
    private GProgressBar _progress;
    private GButton _button;

    /// <summary>
    /// Assigned at the end of setConfig and read by the click handler, so a click before any
    /// setConfig would use 0.
    /// </summary>
    private int _chapterId;
    
    private Controller _controller;

    public override void ConstructFromXML(FairyGUI.Utils.XML cxml)
    {
        base.ConstructFromXML(cxml);

        _controller = GetController("c2");
        _name = GetChild("name").asTextField;
        // The level text and progress bar live inside the state_1 child, not directly on this
        // component.
        GComponent stateComponent = GetChild("state_1").asCom;
        _icon = GetChild("icon").asLoader;
        _level = stateComponent.GetChild("level").asTextField;
        _progress = stateComponent.GetChild("progress").asProgress;
        _button = GetChild("button").asButton;

        _button.onClick.Add(() =>
        {
            Player.GetInstance().changeChapter(_chapterId);
            NotificationCenter.NotificationManager.Instance.PostNotification(Notification.SWITCH_SECTION, Notification.Create(_chapterId, this), null);
        });
    }

    public void setConfig(sectionItem item)
    {        
        var config = loadConfig.GetInstance().getDisasterConfigItem(item.DisasterId);
        _name.text = config.DisasterName;
        _icon.icon = UIPackage.GetItemURL("shenfazhidi", item.DisasterId.ToString());
        
        int sectionId = Player.GetInstance().getChapterCurSectionId(item.ChapterId);
        // The remaining-HP ratio is clamped to 1 and then inverted into damage done: current 30 of
        // total 120 gives 0.25, then 0.75, so the bar shows 75. A bar at exactly 100 means current
        // HP is zero.
        float progress = Player.GetInstance().getSectionCurHp(sectionId) / Player.GetInstance().getSectionTotalHp(sectionId);
        UnityEngine.Debug.LogFormat("SectionItem => section:{0} isDestroyed:{1} progress:{2}", sectionId, Player.GetInstance().isCurrentChapterDestroyed(), progress);
        if (progress > 1)
        {
            progress = 1;
        }
        progress = 1 - progress;
        
        _progress.value = progress * 100f;

        float sectionProgress = Player.GetInstance().getSectionProgressInChapter(sectionId);
        int maxSection = Player.GetInstance().getChapterTotalSectionCount(item.ChapterId);
        UnityEngine.Debug.LogFormat("SectionItem => chapter:{0} section:{1} maxSection:{2} sectionProgress:{3}", item.ChapterId, sectionId, maxSection, sectionProgress);
        // Shows sections passed over total sections, for example progress 0.5 with 4 sections
        // gives 2/4.
        _level.text = (sectionProgress * maxSection).ToString() + "/" + maxSection;
        
        if (item.ChapterId == Player.GetInstance().getCurChapterId())
        {
            // The current chapter never shows its button; its state is 1 once destroyed, otherwise
            // 3.
            _button.visible = _button.enabled = false;
            _controller.selectedIndex = Player.GetInstance().isCurrentChapterDestroyed() ? 1 : 3;
        }
        else if (item.ChapterId < Player.GetInstance().getCurChapterId())
        {
            _controller.selectedIndex = 1;
            // An earlier chapter offers the button only when its bar is full, and debug builds
            // always offer it.
            _button.visible = _button.enabled = _progress.value == 100;
            if (Scripts.Utils.Debug.IsDebugVersion)
            {
                _button.visible = _button.enabled = true;
            }
        }
        else if (item.ChapterId > Player.GetInstance().getCurChapterId())
        {
            // A later chapter unlocks when the previous chapter's HP is at or below zero, or when
            // its own bar is full. Otherwise it shows state 2 with no button.
            if (Player.GetInstance().getChapterCurHp(item.ChapterId - 1) <= 0 || _progress.value == 100)
            {
                if (_progress.value == 100)
                {
                    _controller.selectedIndex = 1;
                }
                else
                {
                    _controller.selectedIndex = 0;
                }
                
                _button.visible = _button.enabled = true;
            }
            else
            {
                _controller.selectedIndex = 2;
                _button.visible = _button.enabled = false;
            }
        }

        _chapterId = item.ChapterId;
    }
}

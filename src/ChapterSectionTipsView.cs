/*
 * Auto-closing tip window that shows the current chapter and the player's progress through its
 * sections. It hides itself after three seconds and is disposed once hidden.
 */
using FairyGUI;

internal class ChapterSectionTipsView : BaseAnimationWindow
{
    private Controller _controller;
    private GTextField _section;

    public ChapterSectionTipsView() : base("zhujiemian", "guankatishi", true)
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        
        _controller = contentPane.GetController("chapter");
        _section = contentPane.GetChild("section").asTextField;

        // Chapter ids start at 1 while controller pages start at 0.
        _controller.selectedIndex = Player.GetInstance().getCurChapterId() - 1;
        var sectionProgress = Player.GetInstance().getSectionProgressInChapter(Player.GetInstance().getCurSectionId());
        int totalCount = Player.GetInstance().getChapterTotalSectionCount(Player.GetInstance().getCurChapterId());
        // The section progress value is multiplied by the chapter's section count to give the
        // number before the slash.
        _section.text = sectionProgress * totalCount + "/" + totalCount;

        Timer.Register(3f, () =>
        {
            Hide();
        });
    }
}

/// <summary>
/// Preview window whose c1 page is the current chapter id, so each chapter shows its own page; the
/// center button only closes it.
/// </summary>
public class DisasterPreviewAlertBox : BaseAnimationWindow
{
    public DisasterPreviewAlertBox() : base("zhujiemian", "zainanyugao", true) { }

    protected override void OnInit()
    {
        base.OnInit();
        var controller = contentPane.GetController("c1");
        controller.selectedIndex = Player.GetInstance().getCurChapterId();
        contentPane.GetChild("buttonCenter").onClick.Add(() => {
            Hide();
        });
    }
}

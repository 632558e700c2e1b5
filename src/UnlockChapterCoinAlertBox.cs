/*
 * Announces a newly unlocked chapter coin, choosing its c1 page from the current disaster id;
 * confirming runs the callback and closes.
 */
using System;

public class UnlockChapterCoinAlertBox : BaseAnimationWindow {

    private Action _callback;

    public UnlockChapterCoinAlertBox(Action callback) : base("common", "jiesuoxinhuobi", true) {
        _callback = callback;
    }

    protected override void OnInit() {
        base.OnInit();
        contentPane.GetChild("buttonCenter").onClick.Add(() => {
            // Invoke is called directly, so the constructor's callback must not be null.
            _callback.Invoke();
            Hide();
        });
        PrizeManager.Instance.RegisterChapterCoinLoader(contentPane.GetChild("coin").asLoader);
        var controller = contentPane.GetController("c1");
        controller.selectedIndex = Player.GetInstance().GetCurrentDisasterId();
    }
}

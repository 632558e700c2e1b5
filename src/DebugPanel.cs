/*
 * Debug window whose buttons wipe saved data and quit, grant diamonds or gold, or jump straight to
 * chapters 1 to 5.
 */
using FairyGUI;
using Scripts.Utils;
using UnityEngine;

public class DebugPanel : BaseAnimationWindow
{
    public DebugPanel() : base("zhuobi", "main", true)
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        contentPane.GetChild("button_reset").onClick.Add(() =>
        {
            // The reset flag is set before PlayerPrefs.DeleteAll and the quit, and the stored
            // preferences are all gone by the next start.
            Scripts.Utils.Debug.IsResetPlayerData = true;
            PlayerPrefs.DeleteAll();
            Application.Quit();
        });

        contentPane.GetChild("button_diamond").onClick.Add(() =>
        {
            Player.GetInstance().updateDiamond(1000);
        });

        contentPane.GetChild("button_gold").onClick.Add(() =>
        {
            Player.GetInstance().updateGold(100000000);
        });

        contentPane.GetChild("button_s1").onClick.Add(() =>
        {
            switchChapter(1);
        });
        
        contentPane.GetChild("button_s2").onClick.Add(() =>
        {
            switchChapter(2);
        });
        
        contentPane.GetChild("button_s3").onClick.Add(() =>
        {
            switchChapter(3);
        });
        
        contentPane.GetChild("button_s4").onClick.Add(() =>
        {
            switchChapter(4);
        });
        
        contentPane.GetChild("button_s5").onClick.Add(() =>
        {
            switchChapter(5);
        });
    }

    /// <summary>
    /// Changes the player's chapter first, then posts SWITCH_SECTION with the chapter id so
    /// observers such as the achievement bar react to the new chapter. Finally it hides the panel,
    /// which disposes it after the hide animation.
    /// </summary>
    private void switchChapter(int chapterId)
    {
        Player.GetInstance().changeChapter(chapterId);
        NotificationCenter.NotificationManager.Instance.PostNotification(
            NotificationCenter.Notification.SWITCH_SECTION,
            NotificationCenter.Notification.Create(chapterId));
        Hide();
    }
}

/*
 * Plays the HUD's smaller panels by clicking stage paths and asserting whether each click took
 * effect. Start sets the debug flag after GameRun.Fresh has reset the statics, and runs more
 * frames on a fresh save than on a kept one. Open and Claim pair a click with the frames its panel
 * needs, and Frames can stop early on a condition. State such as settings, adornment blasts and
 * gift times is checked again after a restart on the same save.
 */
using System;
using System.Linq;
using FairyGUI;
using NotificationCenter;
using UnityEngine;
using Xunit;

// The HUD's adornments, achievements, settings, camera, chapter gift, disaster preview, debug panel and exit box.
public class PanelTests2
{
    /// <summary>
    /// StageRuntime.Click's result is asserted, and false is expected for hidden or disabled
    /// targets.
    /// </summary>
    static bool Click(string path) => StageRuntime.Click(path);
    static T Window<T>() where T : GObject => GRoot.inst.GetChildren().OfType<T>().FirstOrDefault();
    static Player P => Player.GetInstance();

    // The host's start with `--debug`: the flag is set before the loading scene, after the statics reset.
    static void Start(bool debug = false, bool keepSave = false)
    {
        GameRun.Fresh(keepSave);
        Scripts.Utils.Debug.IsDebugVersion = debug;
        Host.Scenes.BuildLoading();
        // A fresh save gets 6 s of frames and a kept save 3 s.
        GameRun.Frames(keepSave ? 3 : 6);
    }

    static void Frames(float seconds, Func<bool> until, float step = GameRun.Step)
    {
        // The condition is checked before each step, so a condition that already holds runs no
        // frames.
        for (float t = 0; t < seconds && !until(); t += step) EngineLoop.Step(step);
    }

    /// <summary>
    /// The click must succeed before the wait.
    /// </summary>
    static void Open(string path, float seconds = 0.5f) { Assert.True(Click(path)); GameRun.Frames(seconds); }
    /// <summary>
    /// Clicks the reward splash and gives the payout 3 s.
    /// </summary>
    static void Claim() => Open("jianglitanchuang", 3);

    [Fact]
    public void SettingsSwitchesAreKeptForTheNextStart()
    {
        Start();
        Open("frame_top/button_setting");
        Assert.True(Click("button_mute"));
        Assert.True(Click("button_vibrate"));
        // Each switch writes 1 to PlayerPrefs at once. Muting silences both the background source
        // and FairyGUI sounds.
        Assert.True(PlayerPrefs.GetInt("is_mute") == 1 && PlayerPrefs.GetInt("is_vibrate") == 1);
        Assert.True(AudioManager.Instance.bgAudioSource.mute && !GRoot.inst.soundEnabled);

        Start(keepSave: true);
        // After the restart, mute is still on and PlatformManager reports vibration off.
        Assert.True(AudioManager.Instance.bgAudioSource.mute && !PlatformManager.Instance.IsVibrate());
        Open("frame_top/button_setting");
        var panel = Window<SettingPanel>().contentPane;
        Assert.True(panel.GetChild("button_mute").asButton.selected);
        Assert.Equal(1, panel.GetController("vibrate").selectedIndex);

        Assert.True(Click("button_mute"));
        // Unmuting writes 0 and restores both sounds.
        Assert.Equal(0, PlayerPrefs.GetInt("is_mute"));
        Assert.True(!AudioManager.Instance.bgAudioSource.mute && GRoot.inst.soundEnabled);
    }

    [Fact]
    public void ExitBoxOpensOnceAndItsButtonEndsTheHost()
    {
        Start();
        const string exit = "native {\"FunctionName\":\"showExitConfirmBox\"}";
        Host.Commands.Run(exit);
        // The command is sent twice before any frame, yet only one box opens.
        Host.Commands.Run(exit);
        GameRun.Frames(0.5f);
        Assert.Single(GRoot.inst.GetChildren().OfType<ExitConfirmAlertBox>());

        Open("tuichu/buttonClose");
        Assert.Null(Window<ExitConfirmAlertBox>());
        // After the box is closed, the command can open it again.
        Host.Commands.Run(exit);
        GameRun.Frames(0.5f);
        Assert.NotNull(Window<ExitConfirmAlertBox>());

        Assert.True(Click("buttonCenter") && EngineLoop.QuitRequested);
        // After the quit request, host commands return false.
        Assert.False(Host.Commands.Run("wait 1"));
    }

    [Fact]
    public void DebugPanelOnlyInADebugStartGrantsAndJumps()
    {
        Start();
        // Without the debug flag the debug button cannot be clicked.
        Assert.False(Click("button_debug"));

        Start(debug: true);
        Open("button_debug");
        Open("button_diamond");
        Claim();
        // The diamond grant comes to exactly 1000. The gold grant is checked as a lower bound of
        // 1e8.
        Assert.Equal(1000, P.getDiamond());
        double gold = P.getGold();
        Open("button_gold");
        Claim();
        Assert.True(P.getGold() >= gold + 1e8);

        Open("button_s3", 1);
        // Jumping to chapter 3 puts the player on section 301, closes the debug panel and loads
        // section_3.
        Assert.True(P.getCurSectionId() == 301 && Window<DebugPanel>() == null);
        Assert.NotNull(GameRun.Find("section_3(Clone)"));
        // The alert that opens after the jump is dismissed with its center button.
        Open("jiesuoxinhuobi/buttonCenter", 1);

        Open("button_debug");
        Assert.True(Click("button_reset") && EngineLoop.QuitRequested);
        // Reset requests a quit and deletes the infoStr save.
        Assert.False(PlayerPrefs.HasKey("infoStr"));
    }

    [Fact]
    public void CameraButtonMovesToTheSectionViewAndBack()
    {
        Start();
        Open("button_camera", 2);
        var cam = Camera.main.transform;
        // The camera moves to within 0.01 of section 101's configured position, and
        // is_change_camera is saved as 1.
        Assert.True(Vector3.Distance(cam.position, loadConfig.GetInstance().getSectionCameraPosition(101)) < 0.01f);
        Assert.Equal(1, PlayerPrefs.GetInt("is_change_camera"));
        Assert.False(GuideManager.Instance.IsCommonCameraPerspective);

        Open("button_camera", 1);
        // A second click returns the camera to the default position.
        Assert.True(Vector3.Distance(cam.position, Common.commonNum.cameraDefaultPos) < 0.01f);
        Assert.True(GuideManager.Instance.IsCommonCameraPerspective);
    }

    /// <summary>
    /// Picks the i-th adornment_bar_item in frame_top's child order.
    /// </summary>
    static GObject Marker(int i) => GameRun.Hud.GetChild("frame_top").asCom.GetChildren().Where(c => c.name == "adornment_bar_item").ElementAt(i);
    /// <summary>
    /// This is the destroyed share of the current section: 80 of 100 HP left gives 1 - 0.8 = 0.2.
    /// </summary>
    static float Destroyed => 1 - P.getSectionCurHp(P.getCurSectionId()) / P.getSectionTotalHp(P.getCurSectionId());
    static adornController Adorn(int chapter) => GameRun.Find("adorn_" + chapter + "(Clone)").GetComponent<adornController>();
    /// <summary>
    /// Points at the first model of a named break piece under that chapter's adornment clone.
    /// </summary>
    static Transform Piece(int chapter, string tag) => Adorn(chapter).transform.Find("break/" + tag + "/model/1");

    [Fact]
    public void BarMarkerStartsItsBlastForFreeAndHoldsTheWavesTillItPlays()
    {
        Start();
        Assert.False(Marker(0).touchable);
        // The wait lasts up to 90 s until the first marker becomes touchable, by which time at
        // least 20% is destroyed and the second marker is still shut.
        Frames(90, () => Marker(0).touchable);
        Assert.True(Destroyed >= 0.2f && !Marker(1).touchable);
        double gold = P.getGold();

        Assert.True(Click("adornment_bar_item"));
        // After one step the saved blast flag is already set, though the adornment is not yet
        // destroyed.
        GameRun.Frames(GameRun.Step);
        Assert.True(P.getAdornDestructArr()[0]);
        Assert.False(Adorn(1).getAdornDestruct());
        // The lightning clone appears after 3.5 s, before the tree has a Rigidbody. One second
        // later the tree has one and the car does not.
        GameRun.Frames(3.5f);
        Assert.NotNull(GameRun.Find("zawu_lightning(Clone)"));
        Assert.Null(Piece(1, "tree").GetComponent<Rigidbody>());
        GameRun.Frames(1);
        // This is the free check: gold is not lower than before the marker was clicked.
        Assert.True(Adorn(1).getAdornDestruct() && P.getGold() >= gold);
        Assert.NotNull(Piece(1, "tree").GetComponent<Rigidbody>());
        Assert.Null(Piece(1, "car").GetComponent<Rigidbody>());

        // The blast is saved and replays on the next start.
        Start(keepSave: true);
        Assert.True(P.getAdornDestructArr()[0]);
        Assert.NotNull(Piece(1, "tree").GetComponent<Rigidbody>());
    }

    [Fact]
    public void AdornmentPanelRowStartsItsBlastForGoldOnce()
    {
        Start();
        Open("button_shangdizhinu");
        var list = Window<AdornmentPanel>().contentPane.GetChild("list").asList;
        var tree = list.GetChildAt(0).asCom;
        // The list has three rows. The first starts disabled and shows its needed progress.
        Assert.Equal(3, list.numChildren);
        Assert.True(!tree.GetChild("button").enabled && tree.GetChild("need_progress").visible);
        Assert.False(Click("item/button"));

        // Enough of the section destroyed, too little gold: the row stays shut until gold comes.
        Frames(60, () => Destroyed >= 0.2f);
        // The wait lasts up to 60 s for 20% destruction, yet with under 100 gold the row stays
        // shut.
        Assert.True(P.getGold() < 100 && !tree.GetChild("button").enabled);
        P.updateGold(100, false);
        // 100 gold enables the first row but not the third.
        Assert.True(tree.GetChild("button").enabled);
        Assert.False(list.GetChildAt(2).asCom.GetChild("button").enabled);
        double gold = P.getGold();
        Assert.True(Click("item/button"));
        // The blast costs exactly 100 gold.
        Assert.Equal(gold - 100, P.getGold());
        GameRun.Frames(4.5f);
        // After 4.5 s the blast is saved and the panel has closed.
        Assert.True(P.getAdornDestructArr()[0] && Window<AdornmentPanel>() == null);
        Assert.NotNull(Piece(1, "tree").GetComponent<Rigidbody>());

        // A destroyed row shows its done page, without a button.
        Open("button_shangdizhinu");
        list = Window<AdornmentPanel>().contentPane.GetChild("list").asList;
        Assert.Equal(1, list.GetChildAt(0).asCom.GetController("c1").selectedIndex);
        gold = P.getGold();
        Assert.False(Click("item/button"));
        Assert.Equal(gold, P.getGold());
    }

    [Fact]
    public void EachChapterBlowsItsAdornmentsWithItsOwnEffectAndFreesItsZawu()
    {
        Start(debug: true);
        // This is indexed by chapter. Entries 0 and 1 are never read, because the loop starts at
        // 2.
        var effects = new[] { null, null, "zawu_volcano", "zawu_wind", "zawu_meteorolite", "zawu_surf" };
        for (int c = 2; c <= 5; c++)
        {
            Open("button_debug");
            Open("button_s" + c);
            // The alert that opens after each chapter jump is dismissed with its center button.
            Open("jiesuoxinhuobi/buttonCenter", 1);
            // Half the section's HP gone: the tree (20%) and then the zawu (50%) are due.
            P.updateHouseHpArr(P.getCurSectionId(), P.getHouseHpArr().Select(h => h / 2).ToArray());
            // The zawu collider stays disabled until both due marker clicks have been made.
            var zawu = GameRun.Find("zawu").GetComponent<BoxCollider>();
            Assert.False(zawu.enabled);
            Open("adornment_bar_item", 0.2f);
            Open("adornment_bar_item", 0.2f);
            Assert.True(zawu.enabled);
            Assert.False(Adorn(c).getAdornDestruct());
            GameRun.Frames(3.2f);
            // After 3.2 s the chapter's own effect clone is present. One second later the
            // adornment is destroyed and the tree has a Rigidbody.
            Assert.NotNull(GameRun.Find(effects[c] + "(Clone)"));
            GameRun.Frames(1);
            Assert.True(Adorn(c).getAdornDestruct());
            Assert.NotNull(Piece(c, "tree").GetComponent<Rigidbody>());
        }
    }

    [Fact]
    public void CompleteAchievementPaysThroughTheSplashAndTheNextShows()
    {
        Start();
        GComponent bar = GameRun.Hud.GetChild("button_achievement").asCom;
        Assert.Equal("Tap 10 times", bar.GetChild("description").text);
        // Nine validations leave the first achievement at 9/10, where neither the click nor
        // GainPrize pays.
        for (int i = 0; i < 9; i++) P.Achievement.Validate(AchievementCondition.TouchOutput);
        GameRun.Frames(0.5f);
        Assert.Equal("9/10", bar.GetChild("progress").text);
        Assert.False(Click("button_achievement"));
        Assert.False(P.Achievement.GainPrize(() => { }));

        P.Achievement.Validate(AchievementCondition.TouchOutput);
        GameRun.Frames(0.5f);
        Assert.Equal("10/10", bar.GetChild("progress").text);
        double gold = P.getGold();
        // At 10/10 the click opens the PrizeAlert, and the claim pays at least 100 gold.
        Open("button_achievement");
        Assert.NotNull(Window<PrizeAlert>());
        Claim();
        Assert.True(P.getGold() >= gold + 100);
        Assert.Equal("Gold Lv.3", bar.GetChild("description").text);
        Assert.False(Click("button_achievement"));
        // The next achievement, id 2, is saved as the current one.
        Assert.Contains("\"id\":2", PlayerPrefs.GetString("current_achievement"));
    }

    [Fact]
    public void DestroyedChapterGivesItsDiamondsThenCountsDownTwoHours()
    {
        Start(debug: true);
        Assert.False(GameRun.Hud.GetChild("button_present_diamond").visible);
        Open("button_debug");
        Open("button_s5", 1);
        // Every house of section 501 is set to zero HP. The pause then saves the state.
        P.updateHouseHpArr(501, P.getHouseHpArr().Select(h => 0f).ToArray());
        Assert.True(P.isCurrentChapterDestroyed());
        Host.Commands.Run("pause");

        // The first visit of the destroyed chapter starts the cooldown.
        Start(keepSave: true);
        GButton gift = GameRun.Hud.GetChild("button_present_diamond").asButton;
        Assert.True(gift.visible);
        Assert.False(Click("button_present_diamond"));
        // The gift is visible but cannot be clicked, and its two-hour countdown has just begun.
        Assert.StartsWith("01:59:", gift.GetChild("countdown").text);

        // The chapter's last gain time is stored as a JSON DateTime, and moving it 3 hours back
        // ends the cooldown.
        PlayerPrefs.SetString("5_last_gain_chapter_diamond_time", Newtonsoft.Json.JsonConvert.SerializeObject(DateTime.Now.AddHours(-3)));
        Start(keepSave: true);
        gift = GameRun.Hud.GetChild("button_present_diamond").asButton;
        Assert.Equal(1, gift.GetControllerAt(0).selectedIndex);
        int diamonds = P.getDiamond();
        Open("button_present_diamond");
        Claim();
        // The gift pays exactly 5 diamonds and then starts a new two-hour countdown.
        Assert.Equal(diamonds + 5, P.getDiamond());
        Assert.False(Click("button_present_diamond"));
        Assert.StartsWith("01:59:", gift.GetChild("countdown").text);
    }

    [Fact]
    public void DisasterPreviewShowsFromTheThirdSectionOfChaptersOneToThree()
    {
        Start();
        P.changeSection(103);
        // changeSection is followed by posting the section-switch notification with chapter 1
        // directly.
        NotificationManager.Instance.PostNotification(Notification.SWITCH_SECTION, Notification.Create(1));
        GameRun.Frames(1);
        var icons = GameRun.Hud.GetChild("icon_layer").asCom;
        Assert.Equal(1, icons.GetController("disaster_preview").selectedIndex);
        // The preview is selected but not yet shown. The wait polls in 0.25 s steps for up to 125
        // s until the icon appears.
        Assert.False(icons.GetChild("disaster_preview").visible);
        Frames(125, () => icons.GetChild("disaster_preview").visible, 0.25f);
        GameRun.Frames(1);
        Assert.True(icons.GetChild("disaster_preview").visible);

        Open("disaster_preview");
        // Opening the preview hides its icon, and the box shows page 1.
        Assert.Equal(1, Window<DisasterPreviewAlertBox>().contentPane.GetController("c1").selectedIndex);
        Assert.False(icons.GetChild("disaster_preview").visible);
        Open("zainanyugao/buttonCenter");
        Assert.Null(Window<DisasterPreviewAlertBox>());

        // From chapter 4 on there is none.
        P.changeSection(403);
        NotificationManager.Instance.PostNotification(Notification.SWITCH_SECTION, Notification.Create(4));
        GameRun.Frames(1);
        // For chapter 4 the preview controller goes back to 0.
        Assert.Equal(0, icons.GetController("disaster_preview").selectedIndex);
    }
}

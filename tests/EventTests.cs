/*
 * Drives the started game through host commands and fixed-step frames, then checks gold houses,
 * heroes, guides, red points, music, daily resets and reports. Timers that read DateTime.Now are
 * moved by writing past times into private fields through reflection. EditInfo rewrites the saved
 * JSON, and a later GameRun.Start with keepSave reloads it. Tests depend on order: a save edit
 * takes effect only after the next Start, and frames must run before HUD state is read.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FairyGUI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Gold houses, heroes, guide, red points, music, daily reset and SDK reports (J29, J30, J38-J41, J43).
// The course timers, the 200 ms tap rule and the daily checks read the wall clock (DateTime.Now), which
// frames do not move: the tests set those stamps into the past, as a save from earlier would.
public class EventTests
{
    /// <summary>
    /// These flags let Ago reach private fields as well as public ones.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    static mainController Main => GameRun.Find("Main Camera").GetComponent<mainController>();
    static Player P => Player.GetInstance();

    static void Ago(object owner, string field, double seconds)
    {
        // GetField returns null for a misspelt name, and the SetValue call then throws a
        // NullReferenceException. The field must be a DateTime.
        owner.GetType().GetField(field, Any).SetValue(owner, DateTime.Now.AddSeconds(-seconds));
    }

    // RandCourseManager's 90 s are up; the seed picks its coin toss (0: gold house, 1: hero).
    static void Course(int seed)
    {
        // Seeding Unity's generator makes the course's random choice the same on every run.
        UnityEngine.Random.InitState(seed);
        // Backdating by the full RandomCourseTime makes the course due, so a single step runs it.
        Ago(RandCourseManager.GetInstance(), "_lastRandTime", Common.commonNum.RandomCourseTime);
        EngineLoop.Step(GameRun.Step);
    }

    // A tap at least 200 ms after the last one.
    static void Tap(string name, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            // Backdating lastClickTime by a second passes the 200 ms rule without the real sleep
            // that GameRun.Tap uses.
            Ago(P, "lastClickTime", 1);
            GameRun.Run("tap " + name);
            // A tenth of a second of frames lets each tap's effects land before the next tap or
            // assertion.
            GameRun.Frames(0.1f);
        }
    }

    static void EditInfo(Action<JObject> edit)
    {
        // The edit reaches the game only on the next GameRun.Start(keepSave: true), which reloads
        // infoStr.
        var info = JObject.Parse(PlayerPrefs.GetString("infoStr"));
        edit(info);
        PlayerPrefs.SetString("infoStr", info.ToString());
    }

    /// <summary>
    /// The tests read 1 as the red point shown and 0 as hidden.
    /// </summary>
    static int RedPoint(string button) => GameRun.Hud.GetChild(button).asCom.GetController("red_point").selectedIndex;

    /// <summary>
    /// Returns the first open top-level GRoot child of type T, or null when none is open.
    /// </summary>
    static T Window<T>() where T : GObject => GRoot.inst.GetChildren().OfType<T>().FirstOrDefault();

    // The guide's arrow, null while the guide layer is hidden.
    static GObject Arrow()
    {
        var layer = GameRun.Hud.GetChild("guide_layer").asCom;
        // The arrow is the first child of the guide layer. An empty layer also gives null.
        return layer.visible && layer.numChildren > 0 ? layer.GetChildAt(0).asCom.GetChild("arrow") : null;
    }

    static void StartNow()
    {
        // GameRun.Start already runs 3 s of frames. The extra second lets the HUD finish setting
        // up.
        GameRun.Start();
        GameRun.Frames(1);
    }

    [Fact]
    public void GoldHouseFromTheCourseTimerPaysItsPrizeAtCollapseThenGoes()
    {
        StartNow();
        // A tap pays a tenth of the attack prize: property 1 at level 4 makes it a coin.
        P.updateGold(103, false);
        // The three clicks spend the 103 gold on property 1 upgrades.
        for (int i = 0; i < 3; i++) GameRun.Run("click button_p1");
        Course(0);
        var house = Main.goldHouse;
        Assert.NotNull(house);
        Assert.StartsWith("jinbiwu", house.transform.parent.name);

        // Each of the first nine taps pays at least a coin and leaves the house standing. The
        // tenth tap collapses it and opens the alert.
        for (int i = 0; i < 9; i++)
        {
            double before = P.getGold();
            Tap(house.name);
            Assert.True(P.getGold() >= before + 1);
        }
        Assert.Null(Window<GoldHouseAlertBox>());
        Tap(house.name);
        var box = Window<GoldHouseAlertBox>();
        Assert.NotNull(box);
        Assert.Null(GameRun.Find("GameObject"));
        // Gold is read after the collapse, so the check after the claim measures the prize alone.
        double prize = double.Parse(box.contentPane.GetChild("text").text), gold = P.getGold();
        Assert.True(prize > 0);

        GameRun.Run("click buttonCenter");
        GameRun.Frames(0.5f);
        Assert.NotNull(Window<PrizeAlert>());
        // This is a lower bound, because other gold can come in during the half second of frames.
        Assert.True(P.getGold() >= gold + prize);
        GameRun.Frames(Common.commonNum.GoldHouseDestroyTime);
        // Unity's == reports a destroyed object as null while the C# reference remains, which is
        // why the check is == null rather than Assert.Null.
        Assert.True(Main.goldHouse == null);
    }

    [Fact]
    public void GoldHouseLeftAloneGoesAfterItsStandTime()
    {
        StartNow();
        Course(0);
        var course = RandCourseManager.GetInstance();
        // One second short of GoldHouseStandTime the house stays. At the full stand time it goes,
        // and no alert opens because it was never tapped down.
        Ago(course, "lastGoldHouseTime", Common.commonNum.GoldHouseStandTime - 1);
        GameRun.Frames(0.1f);
        Assert.NotNull(Main.goldHouse);
        Ago(course, "lastGoldHouseTime", Common.commonNum.GoldHouseStandTime);
        GameRun.Frames(0.1f);
        Assert.True(Main.goldHouse == null);
        Assert.Null(Window<GoldHouseAlertBox>());
    }

    [Fact]
    public void HeroShieldTakesEveryAttackUntilTapsBreakItThenTheHeroDies()
    {
        StartNow();
        Course(1);
        var hero = Main.heroObj;
        Assert.NotNull(hero);
        Assert.Equal("yingxiong", hero.transform.parent.name);
        // The shield appears about 1.2 s after the hero.
        GameRun.Frames(1.2f);
        var shield = Main.defendObj;
        Assert.NotNull(shield);
        // While the shield stands, the random attack target is the shield itself, so section HP
        // stays unchanged over the next 8 s.
        Assert.Same(shield, Main.randomClickHouseCb());
        float hp = P.getSectionCurHp(P.getCurSectionId());
        GameRun.Frames(8);
        Assert.Equal(hp, P.getSectionCurHp(P.getCurSectionId()));
        Assert.Equal(6, shield.GetComponent<defendBase>().getDefendHp());

        // With 6 HP, five taps leave the shield standing and the sixth breaks it, leaving a
        // Fragmented clone.
        Tap(shield.name, 5);
        Assert.NotNull(Main.defendObj);
        Tap(shield.name);
        Assert.Null(Main.defendObj);
        Assert.NotNull(GameRun.Find("Fragmented(Clone)"));
        // 1.5 s after the break the hero is destroyed and the attack target is a house again.
        GameRun.Frames(1.5f);
        Assert.True(hero == null);
        Assert.NotNull(Main.randomClickHouseCb().GetComponent<houseBuildController>());
    }

    [Fact]
    public void HeroLeftAloneLosesItsShieldAfterItsStandTime()
    {
        StartNow();
        Course(1);
        var hero = Main.heroObj;
        GameRun.Frames(1.2f);
        Assert.NotNull(Main.defendObj);
        // Backdating lastHeroTime by HeroStandTime removes the shield without any taps.
        Ago(RandCourseManager.GetInstance(), "lastHeroTime", Common.commonNum.HeroStandTime);
        GameRun.Frames(0.1f);
        Assert.Null(Main.defendObj);
        GameRun.Frames(1.5f);
        Assert.True(hero == null);
    }

    [Fact]
    public void GuideArrowsGoStepByStepAndTheStepsAreKept()
    {
        StartNow();
        var hud = GameRun.Hud;
        // On a fresh save the arrow starts at guide_indicator.
        Assert.Equal(hud.GetChild("guide_indicator").xy, Arrow().xy);
        // Three house taps and then 100 gold move the guide on to the property button.
        Tap("house_1", 3);
        P.updateGold(100, false);
        GameRun.Frames(0.5f);
        Assert.Equal(hud.GetChild("button_p1").xy, Arrow().xy);
        GameRun.Run("click button_p1");
        GameRun.Frames(0.5f);
        var doubleGold = hud.GetChild("icon_layer").asCom.GetChild("button_shuangbeijinbi");
        Assert.Equal(doubleGold.x, Arrow().x);
        GameRun.Run("click button_shuangbeijinbi");
        GameRun.Frames(0.5f);
        Assert.Null(Window<PrizeAlertBox>());
        Assert.Null(Arrow());

        // After a restart on the same save the finished step is still complete. Arrow() may be
        // null here, hence the ?. operator.
        GameRun.Start(keepSave: true);
        GameRun.Frames(1);
        Assert.True(GuideManager.Instance.IsGuideCompleted(GuideType.ActivateDoubleGoldBuff));
        Assert.NotEqual(GameRun.Hud.GetChild("guide_indicator").xy, Arrow()?.xy);
    }

    [Fact]
    public void WorldGuidePointsAtTheGoldHouseOnlyAfterTheMainGuides()
    {
        StartNow();
        Course(0);
        GameRun.Frames(0.2f);
        Assert.Equal(GameRun.Hud.GetChild("guide_indicator").xy, Arrow().xy);
        // While the main guides are unfinished, the gold house does not become the current guide.
        Assert.False(GuideManager.Instance.IsCurrentGuide(GuideType.DestroyGoldHouse));

        Tap("house_1", 3);
        var guides = JArray.Parse(PlayerPrefs.GetString("new_guide"));
        // Guides with id 4 or lower are marked complete and the rest open, so after the restart
        // the gold-house guide, id 5, can take over.
        foreach (var g in guides) g["isComplete"] = (int)g["id"] <= 4;
        PlayerPrefs.SetString("new_guide", guides.ToString());
        GameRun.Start(keepSave: true);
        GameRun.Frames(1);
        Course(0);
        GameRun.Frames(0.2f);
        // The arrow sits at the UI position converted from the gold house parent's world position.
        Assert.Equal(Scripts.Utils.Util.TransformPositionWorldToUI(Main.goldHouse.transform.parent.position), Arrow().xy);
        Tap(Main.goldHouse.name, 10);
        // Ten taps bring the house down, which hides the arrow and saves guide 5 as complete.
        Assert.Null(Arrow());
        Assert.True((bool)JArray.Parse(PlayerPrefs.GetString("new_guide")).Single(g => (int)g["id"] == 5)["isComplete"]);
    }

    [Fact]
    public void RedPointsFollowSpinsAchievementAndGold()
    {
        StartNow();
        Assert.Equal(1, RedPoint("button_xingyunzhuanpan"));
        Assert.Equal(0, RedPoint("button_achievement"));
        // Ten taps complete the first achievement, which lights its red point.
        Tap("house_1", 10);
        Assert.Equal(1, RedPoint("button_achievement"));

        EditInfo(i =>
        {
            // This sets both section ids to 103, with no spins left and the last spin now, so the
            // same day gives no spins back.
            i["curSectionId"] = i["maxSectionId"] = 103;
            i["todayRemainRotateTurntableTimes"] = 0;
            i["lastRotateTurntableTime"] = DateTime.Now;
        });
        GameRun.Start(keepSave: true);
        GameRun.Frames(1);
        Assert.Equal(0, RedPoint("button_xingyunzhuanpan"));
        Assert.Equal(0, RedPoint("button_shenzhituteng"));
        // The totem red point follows gold at once, with no frames run between the change and the
        // check.
        P.updateGold(1e6, false);
        Assert.Equal(1, RedPoint("button_shenzhituteng"));
        P.setGold(0);
        Assert.Equal(0, RedPoint("button_shenzhituteng"));
    }

    [Fact]
    public void MusicIsTheChaptersAtStartAndOnASwitch()
    {
        GameRun.Fresh();
        // Fresh restores every static, so the debug flag is set after it or it would be
        // overwritten.
        Scripts.Utils.Debug.IsDebugVersion = true;
        Host.Scenes.BuildLoading();
        GameRun.Frames(4);
        var music = AudioManager.Instance.bgAudioSource;
        Assert.Equal("bgm01", music.clip.name);
        Assert.True(music.isPlaying);
        GameRun.Run("click button_debug");
        GameRun.Frames(0.5f);
        GameRun.Run("click button_s2");
        GameRun.Frames(0.5f);
        Assert.Equal("bgm02", music.clip.name);

        // With no manager in the scene, Instance makes one that plays.
        GameRun.Fresh();
        // This is the second scene-less case: Fresh leaves no manager, so Instance has to create
        // one.
        AudioManager.Instance.PlayBGaudio("bgm01");
        Assert.Equal("bgm01", AudioManager.Instance.bgAudioSource.clip.name);
    }

    [Fact]
    public void ANewDayGivesBackSpinsAndTheDoubleGoldCountButTheSameDayDoesNot()
    {
        // The first pass checks the same day (0 days ago) and the second a new day (1 day ago),
        // each on a fresh start.
        foreach (int daysAgo in new[] { 0, 1 })
        {
            StartNow();
            EditInfo(i =>
            {
                i["lastOutlineTime"] = DateTime.Now.AddDays(-daysAgo);
                i["todayRemainRotateTurntableTimes"] = 0;
                i["todayWatchDoubleOutputVideoAdCount"] = 3;
            });
            GameRun.Start(keepSave: true);
            // This is checked before any frame, because the daily reset happens during Start
            // itself: 5 spins on a new day, 0 on the same day.
            Assert.Equal(daysAgo == 1 ? 5 : 0, P.getTodayRemainRotateTurntableTimes());
            GameRun.Frames(1);
            // The double gold button is visible again only when the new day has cleared the
            // watched count of 3.
            Assert.Equal(daysAgo == 1, GameRun.Hud.GetChild("icon_layer").asCom.GetChild("button_shuangbeijinbi").visible);
        }
    }

    [Fact]
    public void ReportsAndAdsReachTheJniLog()
    {
        var log = new StringWriter();
        var console = Console.Out;
        // Console output is captured and restored in finally, so a failing step does not leave it
        // redirected for later tests.
        Console.SetOut(log);
        try
        {
            StartNow();
            GameRun.Run("click button_shuangbeijinbi");
            GameRun.Frames(0.5f);
            GameRun.Run("click buttonCenter");
            // The pause saves the game before the second launch.
            GameRun.Run("pause");
            // A later launch reports being online once, 30 s in.
            GameRun.Start(keepSave: true);
            // 65 s of frames covers the online report made 30 s in.
            GameRun.Frames(65);
        }
        finally { Console.SetOut(console); }
        // The prefix is 34 characters long, so Substring(34) leaves only the call, such as
        // showVideoAd(double_gold).
        var jni = log.ToString().Split('\n').Where(l => l.StartsWith("JNI com.mirilia.crazygod.util.JNI.")).Select(l => l.Substring(34)).ToList();
        Assert.Contains(jni, l => l.StartsWith("reportPlayerInfo({\"isCreate\":true"));
        Assert.Contains(jni, l => l.StartsWith("preLoadVideoAd("));
        Assert.Contains(jni, l => l.StartsWith("httpPostData(") && l.Contains("\"reportId\":\"01\""));
        Assert.Contains("showVideoAd(double_gold)", jni);
        Assert.Contains(jni, l => l.StartsWith("httpPostData(") && l.Contains("\"reportId\":\"06-01-"));
        Assert.Contains(jni, l => l.StartsWith("gameEvent(gold_count, "));
        // Report 02 appears exactly once across both launches.
        Assert.Single(jni, l => l.StartsWith("httpPostData(") && l.Contains("\"reportId\":\"02\""));
    }
}

/*
 * Drives the game through GameRun and EngineLoop to check the prize and buff features: the
 * super-disaster and double-gold ad buttons, saved buff countdowns, the loop, offline and floating
 * prizes, and BuffManager's stacking rules. An ad is played by clicking the dialog button that
 * asks for it and then sending a native command that reports the video as closed or failed. UI is
 * found by walking the visible FairyGUI tree from GRoot, so a hidden or removed object reads as
 * null. Saves are edited in PlayerPrefs between a first start and a restart that keeps them.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Scripts.Utils;
using UnityEngine;
using Xunit;

public class PrizeTests
{
    /// <summary>
    /// The host commands that report a finished or failed video ad; each test sends one right after
    /// the click that requests the ad.
    /// </summary>
    const string AdClose = "native {\"FunctionName\":\"onVideoAdClose\"}", AdError = "native {\"FunctionName\":\"onVideoAdError\"}";

    static void Run(string command) => GameRun.Run(command);

    // The visible UI object of that name or "a/b" path (last in drawing order), or null.
    static GObject Ui(string path)
    {
        // Each path segment is searched below the previous match; once a segment finds nothing,
        // found stays null for the rest of the path.
        GObject found = GRoot.inst;
        foreach (string name in path.Split('/')) found = found == null ? null : Ui(name, found);
        return found;
    }

    static GObject Ui(string name, GObject from)
    {
        // Depth-first: a match inside a child replaces the child itself, and later children
        // replace earlier ones, giving the last visible match in drawing order.
        GObject found = null;
        foreach (var child in ((GComponent)(from ?? GRoot.inst)).GetChildren())
        {
            // Hidden children are skipped with their whole subtree, which is what lets tests
            // assert a closed button or window as null.
            if (!child.visible) continue;
            if (child.name == name) found = child;
            if (child is GComponent) found = Ui(name, child) ?? found;
        }
        return found;
    }

    /// <summary>
    /// Throws when nothing visible matches, failing the test.
    /// </summary>
    static string Text(string path) => Ui(path).text;

    // The seconds a "mm:ss" countdown shows.
    static int Seconds(string path) => (int)TimeSpan.Parse("00:" + Text(path)).TotalSeconds;

    static Player Player => Player.GetInstance();

    static BuffManager Buffs => BuffManager.Instance;

    // A first start, past the opening animation.
    static void StartNew()
    {
        GameRun.Start();
        GameRun.Frames(1);
    }

    // The next change of gold, from the next hit of a wave.
    static double GoldStep()
    {
        // Steps up to 800 frames until gold changes; if none arrives, the result is 0.
        double gold = Player.getGold();
        for (int i = 0; i < 800 && Player.getGold() == gold; i++) EngineLoop.Step(GameRun.Step);
        return Player.getGold() - gold;
    }

    // Runs the game for that long, going on to the next section whenever one is destroyed.
    static void Idle(float seconds)
    {
        // Stops 0.01 s short of the end to absorb float rounding; chunks are at most a second, so
        // Idle(58.5f) runs 58 one-second chunks and one of 0.5 s.
        for (float end = Time.time + seconds; Time.time < end - 0.01f;)
        {
            GameRun.Frames(Math.Min(1, end - Time.time));
            // Moving on keeps waves striking houses once the current section has none left.
            if (Ui("switch_chapter") != null) Run("click switch_chapter");
        }
    }

    // Starts again on the first start's save, edited.
    static void Restart(Action edit)
    {
        StartNew();
        // Runs after the first start has written the save and before the restart reads it.
        edit();
        GameRun.Start(keepSave: true);
    }

    // Starts on a save whose last pause lies that many seconds in the past.
    static void StartAwayFor(int seconds) => Restart(() =>
    {
        var info = JObject.Parse(PlayerPrefs.GetString("infoStr"));
        // Moving the last pause back makes the restart count that many seconds away.
        info["lastOutlineTime"] = DateTime.Now.AddSeconds(-seconds);
        PlayerPrefs.SetString("infoStr", info.ToString());
    });

    [Fact]
    public void SuperDisasterButtonPaysOnlyAfterTheAdAndHitsEveryHouseFor20s()
    {
        StartNew();
        float start = Time.time;
        while (Ui("button_chaojizainan") == null && Time.time < start + 125) Idle(1);
        Assert.InRange(Time.time - start, 119, 121);
        var main = GameRun.Find("Main Camera").GetComponent<mainController>();
        // The name of the first house whose status scale is below 1, used as a tap target.
        Func<string> standing = () => main.houseObjArr.Find(h => h.GetComponent<houseBuildController>().getHouseStatusScale() < 1).name;
        Run("tap " + standing());
        GameRun.Frames(0.1f);
        Assert.NotNull(GameRun.Find("click_lightning(Clone)"));
        Idle(15);
        // After 15 more seconds the button's mask is expected about half filled.
        Assert.InRange(((GImage)Ui("button_chaojizainan/mask")).fillAmount, 0.45f, 0.55f);

        Run("click button_chaojizainan");
        GameRun.Frames(0.5f);
        Run("click buttonCenter");
        // A failed ad shows the tip and grants nothing: no disaster and no buff 3.
        Run(AdError);
        GameRun.Frames(0.2f);
        Assert.Equal("视频未加载完成", Text("tishi/text"));
        Assert.False(main.disasterStatus);
        Assert.Null(Buffs.GetBuffById(3));

        Run("click buttonCenter");
        // A closed ad turns the disaster on, removes the button and starts buff 3 with its
        // countdown.
        Run(AdClose);
        GameRun.Frames(0.2f);
        Assert.True(main.disasterStatus);
        Assert.Null(Ui("button_chaojizainan"));
        Assert.NotNull(GameRun.Find("super_lightning(Clone)"));
        Assert.NotNull(Ui("buff_countdown_3"));
        Run("tap " + standing());
        GameRun.Frames(0.1f);
        // During the disaster a tap makes no click lightning.
        Assert.Null(GameRun.Find("click_lightning(Clone)"));
        double gold = Player.getGold();
        float hp = Player.getSectionCurHp(Player.getCurSectionId());
        // Over 5 s gold rises and section HP falls while no lightning_01 appears.
        GameRun.Frames(5);
        Assert.True(Player.getGold() > gold);
        Assert.True(Player.getSectionCurHp(Player.getCurSectionId()) < hp);
        Assert.Null(GameRun.Find("lightning_01(Clone)"));

        // With the earlier 5.1 s this passes 20 s, so the disaster, its lightning and its
        // countdown are gone.
        GameRun.Frames(15.5f);
        Assert.False(main.disasterStatus);
        Assert.Null(GameRun.Find("super_lightning(Clone)"));
        Assert.Null(Ui("buff_countdown_3"));
    }

    [Fact]
    public void DoubleGoldButtonDoublesOutputThriceADayByPrizes4To6()
    {
        StartNew();
        // The plain pay of one hit, measured before any ad buff.
        double hit = GoldStep();
        for (int watched = 0; watched < 3; watched++)
        {
            // The prize id moves on with each watch: 4, then 5, then 6.
            Assert.Equal(4 + watched, PrizeManager.Instance.GetWatchDoubleGoldVideoAdPrizeId());
            Run("click button_shuangbeijinbi");
            GameRun.Frames(0.5f);
            Run("click buttonCenter");
            // The daily count rises only when AdClose arrives, not at the click.
            Assert.Equal(watched, Player.getTodayWatchDoubleOutputVideoAdTimes());
            Run(AdClose);
            GameRun.Frames(0.5f);
            Assert.Equal(watched + 1, Player.getTodayWatchDoubleOutputVideoAdTimes());
            if (watched == 0)
            {
                Assert.Equal(1, Buffs.CurrentOutputModulus());
                Assert.InRange(Seconds("countdown_gold/text"), 298, 300);
                // With output modulus 1 the next hit pays one and a half times the plain hit, e.g.
                // 10 becomes 15.
                Assert.Equal(hit * 3 / 2, GoldStep());
            }
        }
        Assert.Null(Ui("button_shuangbeijinbi"));
        // Each watch adds its duration to the same buff: 300 + 600 + 900 = 1800 s.
        Assert.Equal(300 + 600 + 900, Buffs.GetWatchDoubleGoldVideoAdBuff().durationTime);
        GameRun.Frames(10);
        // Ten seconds on, the countdown shows that 1800 s minus the time run since.
        Assert.InRange(Seconds("countdown_gold/text"), 1787, 1790);
    }

    [Fact]
    public void BuffsCountDownEndAtTheirDurationAndSurviveARestart()
    {
        // A 120 s buff started secondsAgo earlier: the exp one has about 60 s left, the output one
        // ran out 380 s ago.
        BuffItem Saved(int id, BuffType type, int secondsAgo) => new BuffItem { buffId = id, buffType = type, modulus = 1, durationTime = 120, startTime = DateTime.Now.AddSeconds(-secondsAgo) };
        Restart(() => PlayerPrefs.SetString("current_buffs", JsonConvert.SerializeObject(new Dictionary<BuffType, List<BuffItem>>
        {
            [BuffType.Exp] = new List<BuffItem> { Saved(1, BuffType.Exp, 60) },
            [BuffType.Output] = new List<BuffItem> { Saved(2, BuffType.Output, 500) }
        })));

        Assert.Equal(1, Buffs.CurrentExpModulus());
        // The expired output buff is dropped on load, from the HUD and from the save alike.
        Assert.Equal(0, Buffs.CurrentOutputModulus());
        Assert.Null(Ui("buff_countdown_2"));
        Assert.DoesNotContain("\"buffId\":2", PlayerPrefs.GetString("current_buffs"));
        int left = Seconds("buff_countdown_1/text");
        Assert.InRange(left, 50, 60);
        GameRun.Frames(2);
        Assert.Equal(left - 2, Seconds("buff_countdown_1/text"));

        // The restart keeps the exp countdown, and the next 60 s outlast what was left.
        GameRun.Start(keepSave: true);
        Assert.InRange(Seconds("buff_countdown_1/text"), 50, 60);
        GameRun.Frames(60);
        Assert.Null(Ui("buff_countdown_1"));
    }

    [Fact]
    public void LoopPrizeShows30sEveryMinuteAndPaysItsPrize()
    {
        StartNew();
        // The button shows near 59 s, is gone by 90 s and is back by 150 s.
        Idle(58.5f);
        Assert.Null(Ui("button_prize"));
        Idle(1);
        Assert.NotNull(Ui("button_prize"));
        Idle(30.5f);
        Assert.Null(Ui("button_prize"));
        Idle(60);
        Assert.NotNull(Ui("button_prize"));

        var type = PrizeManager.Instance.CurrentLoopPrizeType;
        float output = Player.getSectionOutput();
        Run("click button_prize");
        GameRun.Frames(0.5f);
        Run("click buttonCenter");
        Run(AdClose);
        GameRun.Frames(0.5f);
        // The claimed type is saved; a gold prize instead shows 60 times the section output.
        Assert.Equal((int)type, PlayerPrefs.GetInt("current_loop_prize_type"));
        if (type != PrizeType.GiveGold) Assert.NotNull(Ui("buff_countdown_" + (int)type));
        if (type == PrizeType.DoubleExp) Assert.Equal(1, Buffs.CurrentExpModulus());
        else if (type == PrizeType.DoubleOutput) Assert.Equal(1, Buffs.CurrentOutputModulus());
        else Assert.Equal((output * 60).FormatMoney(), Text("jianglitanchuang/text"));
    }

    [Fact]
    public void OfflinePrizeOpensAfter4sAndPaysDoubleAfterTheAd()
    {
        StartAwayFor(1000);
        GameRun.Frames(0.5f);
        // Half a second after the restart the offline window is not yet open; a second later it
        // is.
        Assert.Null(Ui("tanchuang"));
        GameRun.Frames(1);
        Assert.Equal("Offline Gold", Text("tanchuang/title"));
        double prize = double.Parse(Text("prize_content/text")), gold = Player.getGold();

        Run("click buttonLeft");
        // buttonLeft only asks for the ad; gold is unchanged until AdClose.
        Assert.Equal(gold, Player.getGold());
        Run(AdClose);
        GameRun.Frames(0.5f);
        // The splash shows the doubled prize, and once the coins land gold has gained at least
        // that.
        Assert.Equal((prize * 2).FormatMoney(), Text("jianglitanchuang/text"));
        Run("click jianglitanchuang");
        GameRun.Frames(3);
        Assert.True(Player.getGold() >= gold + prize * 2);
    }

    [Fact]
    public void OfflinePrizeNeeds900sSinceTheLastPause()
    {
        // 890 s is below the 900 s needed, so no offline window opens.
        StartAwayFor(890);
        GameRun.Frames(2);
        Assert.Null(Ui("tanchuang"));
    }

    [Fact]
    public void FloatPrizeDriftsAndPaysTheAmondPrize()
    {
        StartNew();
        GameRun.Frames(58.5f);
        Assert.Null(Ui("button_float"));
        GameRun.Frames(1);
        var button = Ui("button_float");
        Vector2 at = button.xy;
        GameRun.Frames(2);
        // The floating button moves between two readings taken 2 s apart.
        Assert.NotEqual(at, button.xy);

        Run("click button_float");
        GameRun.Frames(0.5f);
        Assert.Null(Ui("button_float"));
        Assert.Equal("Free Gold", Text("tanchuang/title"));
        double prize = double.Parse(Text("prize_content/text")), gold = Player.getGold();
        var amond = loadConfig.GetInstance().GetAmondPrizeConfigItem(1);
        // The prize lies between PrizeNum and PrizeNum plus the span of the first two OffsetArr
        // entries.
        Assert.InRange(prize, amond.PrizeNum, amond.PrizeNum + amond.OffsetArr[1] - amond.OffsetArr[0]);
        Run("click buttonRight");
        GameRun.Frames(0.5f);
        Run("click jianglitanchuang");
        // The coins land and the gold label counts up to the new total.
        GameRun.Frames(1.2f);
        // While the coins land, the label sits between the old and the new total.
        Assert.InRange(double.Parse(Text("frame_top/gold/text")), gold, gold + prize);
        GameRun.Frames(3);
        Assert.True(Player.getGold() >= gold + prize);
    }

    [Fact]
    public void BuffsStackByTheirAddableFlags()
    {
        GameRun.Fresh();
        var b = Buffs;
        // Same-id exp buffs with addable modulus sum to 3, and id 12 joins buff 1 instead of being
        // kept on its own.
        b.ActivateBuff(1, BuffType.Exp, 1, 60, isModulusAddable: true);
        b.ActivateBuff(1, BuffType.Exp, 1, 60, isModulusAddable: true);
        b.ActivateBuff(12, BuffType.Exp, 1, 60, isModulusAddable: true);
        Assert.Equal(3, b.GetBuffById(1).modulus);
        Assert.Null(b.GetBuffById(12));

        // Addable durations of accelerate buffs join buff 13 as 60 + 90 = 150 s, while the modulus
        // stays 1.
        b.ActivateBuff(13, BuffType.Accelerate, 1, 60, isDurationAddabe: true);
        b.ActivateBuff(14, BuffType.Accelerate, 1, 90, isDurationAddabe: true);
        Assert.Equal(150, b.GetBuffById(13).durationTime);
        Assert.Equal(1, b.CurrentAccelerateModulus());

        b.ActivateBuff(2, BuffType.Output, 1, 60);
        b.ActivateBuff(15, BuffType.Output, 1, 60);
        // The output buffs give modulus 3; ids 4 and 5 give one watch-double-gold buff of 900 s
        // under id 4.
        b.ActivateBuffById(4);
        b.ActivateBuffById(5);
        Assert.Equal(3, b.CurrentOutputModulus());
        Assert.Equal(1, b.CurrentWatchDoubleGoldVideoAdModulus());
        Assert.Equal(900, b.GetBuffById(4).durationTime);
        Assert.Null(b.GetBuffById(5));
    }
}

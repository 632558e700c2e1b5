/*
 * Plays the HUD panels through host click commands, starting either fresh or from a save reached
 * by changing Player directly and restarting. StartWith saves the played state, restarts on that
 * save and returns the Player fetched after the restart. Ad-gated rewards wait for the AdClosed
 * native command. Checks read visible objects through Walk, so anything under a hidden parent
 * counts as absent.
 */
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

/// <summary>
/// The HUD panels: totem, sections (and the replay of a destroyed section), shop, turntable and
/// turn card, opened and played through host clicks.
/// </summary>
public class PanelTests
{
    /// <summary>
    /// The host delivers this as the video-ad close callback, and ad rewards pay only after it
    /// arrives.
    /// </summary>
    const string AdClosed = "native {\"FunctionName\":\"onVideoAdClose\"}";

    static void Run(string command) => GameRun.Run(command);

    // The visible object of that name anywhere on stage, or null.
    static GObject Shown(string name) => Walk(GRoot.inst).FirstOrDefault(o => o.name == name);

    static System.Collections.Generic.IEnumerable<GObject> Walk(GObject o)
    {
        // A hidden object ends its whole subtree, so a visible child under a hidden parent is
        // never yielded.
        if (!o.visible) yield break;
        yield return o;
        if (o is GComponent c)
            foreach (var child in c.GetChildren())
                foreach (var d in Walk(child)) yield return d;
    }

    /// <summary>
    /// Returns the first open Window of type T among GRoot's direct children, or null.
    /// </summary>
    static T Window<T>() where T : Window => GRoot.inst.GetChildren().OfType<T>().FirstOrDefault();

    /// <summary>
    /// A game played to the given state through Player, saved, then started again on that save.
    /// </summary>
    static Player StartWith(System.Action<Player> play)
    {
        Start();
        var player = Player.GetInstance();
        play(player);
        // The state is saved explicitly before the restart reloads it.
        player.saveLocalData(true);
        Start(keepSave: true);
        // The Player is fetched again after the restart instead of reusing the one played on.
        return Player.GetInstance();
    }

    // Long waits in coarse frames.
    static void Skip(float seconds)
    {
        // Steps of 0.2 s keep long waits short. The last step can overshoot by up to 0.2 s.
        for (float t = 0; t < seconds; t += 0.2f) EngineLoop.Step(0.2f);
    }

    // The loading screen, MainScene and the HUD set up.
    static void Start(bool keepSave = false)
    {
        GameRun.Start(keepSave);
        // This adds one second after GameRun.Start's three, so the HUD is ready.
        GameRun.Frames(1);
    }

    [Fact]
    public void TotemRowOpensAtItsSectionAndRaisesItsProperty()
    {
        // Level 3, section 103 and 1000 gold define the totem rows under test.
        var player = StartWith(p => { p.setLevel(3); p.changeSection(103); p.setGold(1000); });
        Run("click button_shenzhituteng");
        GameRun.Frames(0.5f);

        var rows = Window<TotemPanel>().contentPane.GetChild("list").asCom.GetChildren().Cast<GComponent>().ToArray();
        // The three rows show max_level pages 0, 2 and 2, and the third row has no button.
        Assert.Equal(new[] { 0, 2, 2 }, rows.Select(r => r.GetController("max_level").selectedIndex));
        Assert.False(rows[2].GetChild("button").visible);

        // The cost is read before the click so the gold check can subtract it. Only property 4
        // rises, while property 6 stays at level 1.
        int cost = player.getParameterComsume(4);
        Run("click button");
        Assert.Equal(2, player.getParameterLevel(4));
        Assert.Equal(1, player.getParameterLevel(6));
        Assert.Equal(1000 - cost, player.getGold());
        Assert.Equal("LV 2", rows[0].GetChild("level").text);
    }

    [Fact]
    public void TotemGatesFollowTheSectionAndTheGold()
    {
        var player = StartWith(p => { p.setLevel(3); p.changeSection(104); });
        Assert.True(TotemItemLevelLimit.IsCurrentChapterPropertyOpen(5));
        Assert.False(TotemItemLevelLimit.IsCurrentChapterPropertyOpen(6));
        // At section 104 property 5 is open and property 6 is not.
        Assert.Equal(0, TotemItemLevelLimit.GetChapterPropertyOpenLevel(6, 5));

        Run("click button_shenzhituteng");
        GameRun.Frames(0.5f);
        var row = Window<TotemPanel>().contentPane.GetChild("list").asCom.GetChildAt(0).asCom;
        // Without enough gold the button is disabled and a click leaves the level at 1.
        Assert.False(row.GetChild("button").enabled);
        Run("click button");
        Assert.Equal(1, player.getParameterLevel(4));

        // Gold equal to the cost enables the button at once.
        player.setGold(player.getParameterComsume(4));
        Assert.True(row.GetChild("button").enabled);
    }

    [Fact]
    public void ShopAndTotemButtonsShowFromLevels5And3()
    {
        Start();
        var player = Player.GetInstance();
        Assert.Null(Shown("button_shenzhituteng"));
        // The buttons show as soon as the level changes, with no frames run.
        player.setLevel(3);
        Assert.NotNull(Shown("button_shenzhituteng"));
        Assert.Null(Shown("button_shop"));
        player.setLevel(5);
        Assert.NotNull(Shown("button_shop"));
    }

    [Fact]
    public void SectionPanelReplaysAFinishedChapterKeepingGold()
    {
        var player = StartWith(p =>
        {
            // Section 101 is set to zero HP, and 102 to 110 are added and marked destroyed, so
            // chapter 1 is finished before the change to chapter 2.
            p.updateHouseHpArr(101, new float[4]);
            for (int id = 102; id <= 110; id++)
            {
                p.addHouseObj(id, new float[4], new float[1], new bool[3]);
                p.updateHouseDestroyStatus(id);
            }
            p.changeChapter(2);
            p.setGold(500);
        });
        Run("click button_shenfazhidi");
        GameRun.Frames(0.5f);

        var rows = Window<SectionPanel>().contentPane.GetChild("list").asCom.GetChildren().Cast<GComponent>().ToArray();
        // Only the first row offers a replay button.
        Assert.Equal(new[] { 1, 3, 2 }, rows.Take(3).Select(r => r.GetController("c2").selectedIndex));
        Assert.Equal(new[] { true, false, false }, rows.Take(3).Select(r => r.GetChild("button").visible));

        // Switched while a wave of stones is in the air: they go with the old level.
        for (int i = 0; i < 400 && GameRun.Find("volcanoPrefab(Clone)") == null; i++) EngineLoop.Step(GameRun.Step);
        double gold = player.getGold();
        Run("click button");
        GameRun.Frames(0.5f);
        // The replay moves to section 110, keeps the gold and closes the panel.
        Assert.Equal(110, player.getCurSectionId());
        Assert.Equal(gold, player.getGold());
        Assert.Null(Window<SectionPanel>());

        var houses = GameRun.Find("houses_1(Clone)").GetComponentsInChildren<houseBuildController>();
        // Every house starts at 10 HP and is still at 10 after 6 s, so the stones from before the
        // switch do no damage.
        Assert.All(houses, h => Assert.Equal(10, h.getCurHp()));
        GameRun.Frames(6);
        Assert.All(houses, h => Assert.Equal(10, h.getCurHp()));

        // Taps count only 200 ms (real time) after the last one.
        GameRun.Tap("house_1");
        GameRun.Frames(2);
        // A single tap takes house_1 from 10 HP to 9 and pays no gold.
        Assert.Equal(9, houses.Single(h => h.name == "house_1").getCurHp());
        Assert.Equal(gold, player.getGold());
    }

    [Fact]
    public void ShopDiamondItemsSpendOrOpenTheDiamondBox()
    {
        var player = StartWith(p => { p.setLevel(5); p.setDiamond(45); });
        Run("click button_shop");
        GameRun.Frames(0.5f);

        Run("click n2/button_1");
        // The item costs 15 diamonds (45 to 30), turns on buff 14 and opens splash page 4.
        Assert.Equal(30, player.getDiamond());
        Assert.True(BuffManager.Instance.GetBuffById(14).IsValid());
        Assert.Equal(4, Shown("jianglitanchuang").asCom.GetController("c1").selectedIndex);
        Assert.Equal(1, Shown("n2").asCom.GetController("zhuangtai1").selectedIndex);
        Run("click jianglitanchuang");
        GameRun.Frames(0.5f);

        // The expected prize is the section output times 60 times 5.
        double gold = player.getGold(), prize = player.getSectionOutput() * 60f * 5;
        Run("click n1/button_1");
        // This spends the remaining 30 diamonds, leaving 0.
        Assert.Equal(0, player.getDiamond());
        Assert.Equal(prize.ToString(), Shown("jianglitanchuang").asCom.GetChild("text").text);
        Run("click jianglitanchuang");
        GameRun.Frames(3);
        Assert.True(player.getGold() >= gold + prize);

        // With no diamonds the same row's second button opens the DiamondAlertBox instead of a
        // splash.
        Run("click n1/button_2");
        GameRun.Frames(0.5f);
        Assert.NotNull(Window<DiamondAlertBox>());
        Assert.Null(Shown("jianglitanchuang"));
        Assert.Equal(0, player.getDiamond());
    }

    [Fact]
    public void ShopAdItemsAndTheDiamondBoxPayOnlyAfterTheAd()
    {
        var player = StartWith(p => p.setLevel(5));
        Run("click button_shop");
        GameRun.Frames(0.5f);
        Run("click base/button_2");
        GameRun.Frames(1);
        // No splash appears before the ad closes. After it closes, the claim pays 10 diamonds.
        Assert.Null(Shown("jianglitanchuang"));
        Run(AdClosed);
        Run("click jianglitanchuang");
        GameRun.Frames(3);
        Assert.Equal(10, player.getDiamond());

        Run("click n1/button_1");
        GameRun.Frames(0.5f);
        Run("click zuanshitongyogn/buttonCenter");
        // The diamond box also pays only after the ad, taking 10 to 20.
        Assert.Equal(10, player.getDiamond());
        Run(AdClosed);
        Run("click jianglitanchuang");
        GameRun.Frames(3);
        Assert.Equal(20, player.getDiamond());
    }

    [Fact]
    public void TurntableFirstSpinIsFreeThenFollowsAnAdAndCountsDown()
    {
        Start();
        var player = Player.GetInstance();
        Run("click button_xingyunzhuanpan");
        GameRun.Frames(0.5f);
        Assert.NotNull(Shown("label_free"));

        double before = player.getGold() + player.getDiamond();
        Run("click button_xuanzhuan");
        // The spin takes about 5 s before its splash.
        GameRun.Frames(5.5f);
        Assert.NotNull(Shown("jianglitanchuang"));
        Run("click jianglitanchuang");
        GameRun.Frames(3);
        Assert.True(player.getGold() + player.getDiamond() >= before + 10);
        // The free first spin leaves the daily count at 5.
        Assert.Equal(5, player.getTodayRemainRotateTurntableTimes());

        Run("click button_xuanzhuan");
        GameRun.Frames(1);
        // A paid spin does not start until the ad closes, and only then does the count drop to 4.
        Assert.Equal(5, player.getTodayRemainRotateTurntableTimes());
        Run(AdClosed);
        Assert.Equal(4, player.getTodayRemainRotateTurntableTimes());

        // The pause saves the count so the restart reads 4 and no longer offers a free spin.
        Run("pause");
        Start(keepSave: true);
        Assert.Equal(4, Player.GetInstance().getTodayRemainRotateTurntableTimes());
        Run("click button_xingyunzhuanpan");
        GameRun.Frames(0.5f);
        Assert.Equal("4", Shown("remain").text);
        Assert.Null(Shown("label_free"));
    }

    [Fact]
    public void TurntableWithNoSpinsLeftCannotSpin()
    {
        // With no spins left and the last spin now, the HUD button is hidden, so the panel is
        // created directly.
        StartWith(p => { p.setTodayRemainRotateTurntableTimes(0); p.setLastRotateTurntableTime(); });
        Assert.Null(Shown("button_xingyunzhuanpan"));
        new TurntablePanel().Show();
        GameRun.Frames(0.5f);
        Assert.False(Shown("button_xuanzhuan").enabled);
    }

    [Fact]
    public void TurnCardShowsShufflesAndPaysTheOnePickedCard()
    {
        Start();
        var player = Player.GetInstance();
        // 61 s passes before button_dafanpai is clicked.
        Skip(61);
        Run("click button_dafanpai");
        GameRun.Frames(0.5f);
        var panel = Window<TurnCardPanel>();
        var cards = new[] { "c1", "c2", "c3" }.Select(n => (Card)panel.contentPane.GetChild(n)).ToArray();

        Run("click button_start");
        GameRun.Frames(1);
        // Before the ad closes no card is opened. After it closes the titles show 15, 20 and 25
        // face up, then hide again within 1.2 s.
        Assert.All(cards, c => Assert.False(c.opened));
        Run(AdClosed);
        Assert.Equal(new[] { "15", "20", "25" }, cards.Select(c => c.GetChild("title").visible ? c.text : ""));
        GameRun.Frames(1.2f);
        Assert.All(cards, c => Assert.False(c.GetChild("title").visible));
        Run("click buttonClose");
        GameRun.Frames(1.5f);
        // The close button does not close the panel before a card is picked.
        Assert.True(panel.isShowing);

        double gold = player.getGold();
        // The second click, on c1, is ignored: only c2 opens, and its 20 is paid through the
        // splash.
        Run("click c2");
        Run("click c1");
        GameRun.Frames(1);
        Assert.Equal(new[] { false, true, false }, cards.Select(c => c.opened));
        Assert.False(panel.isShowing);
        Assert.Equal("20", Shown("jianglitanchuang").asCom.GetChild("text").text);
        Run("click jianglitanchuang");
        GameRun.Frames(3);
        Assert.True(player.getGold() >= gold + 20);
        // After the pick the turn card button is no longer shown.
        Assert.Null(Shown("button_dafanpai"));
    }
}

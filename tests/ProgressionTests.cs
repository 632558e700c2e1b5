/*
 * Checks exp and level prizes, property upgrades, the gold splash, section progress and the switch
 * to the next section by starting on edited saves and reading Player state and the HUD. StartSaved
 * makes a save, edits JSON paths inside it and restarts on it. Clicks go through StageRuntime, so
 * a refused click is how tests see a button that is disabled or covered. Windows lists the open
 * top-level windows of a type.
 */
using System.Linq;
using FairyGUI;
using Newtonsoft.Json.Linq;
using Scripts.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// Exp and level-up (J11), property upgrades (J12), the reward splash (J8), section completion (J14) and the switch
/// to the next section (J15).
/// </summary>
public class ProgressionTests
{
    static Player Player => Player.GetInstance();
    static GComponent Top => GameRun.Hud.GetChild("frame_top").asCom;
    static GComponent Item(string name) => GameRun.Hud.GetChild(name).asCom;
    /// <summary>
    /// Only direct children of GRoot are scanned, which is where popup windows sit while open.
    /// </summary>
    static T[] Windows<T>() => Enumerable.Range(0, GRoot.inst.numChildren).Select(GRoot.inst.GetChildAt).OfType<T>().ToArray();

    // The host's `click`, which is refused (false) for hidden, untouchable or disabled objects.
    static bool Click(string path) => StageRuntime.Click(path);

    /// <summary>
    /// A new player makes the save (opening animation seen; a first launch when the section's house record is
    /// needed); the game starts on it with the given values (key, JSON path, value).
    /// </summary>
    static void StartSaved(params (string key, string path, object value)[] edits)
    {
        // Editing houseStr needs a real first start so the house record exists; otherwise a fresh
        // player writes the save and the flag skips the opening animation.
        if (edits.Any(e => e.key == "houseStr")) GameRun.Start();
        else
        {
            GameRun.Fresh();
            Player.GetInstance();
            PlayerPrefs.SetInt("is_opening_animation_played", 1);
        }
        foreach (var edit in edits)
        {
            var save = JObject.Parse(PlayerPrefs.GetString(edit.key));
            // The path must already exist in the saved JSON; its value is replaced and the JSON
            // written back compact.
            save.SelectToken(edit.path).Replace(JToken.FromObject(edit.value));
            PlayerPrefs.SetString(edit.key, save.ToString(Newtonsoft.Json.Formatting.None));
        }
        GameRun.Start(keepSave: true);
    }


    [Fact]
    public void GoldGainShowsOneSplashCreditedOnceThenCoinsCountTheLabelUp()
    {
        StartSaved();
        double gold = Player.getGold();

        // Gold is credited at once, but the top label keeps the old total until the splash is
        // closed and the coins count it up.
        Player.updateGold(50);
        Assert.Equal(gold + 50, Player.getGold());
        GameRun.Frames(0.5f);
        var splash = Assert.Single(Windows<PrizeAlert>());
        Assert.Equal("50", splash.contentPane.GetChild("text").text);
        Assert.Equal(StringFormat.FormatMoney(gold), Top.GetChild("gold").asCom.GetChild("text").text);

        Assert.True(Click("jianglitanchuang"));
        GameRun.Frames(4);
        Assert.Empty(Windows<PrizeAlert>());
        Assert.Equal(StringFormat.FormatMoney(Player.getGold()), Top.GetChild("gold").asCom.GetChild("text").text);
    }

    [Fact]
    public void ExpFillsTheBarThenTheClaimedPrizePaysItsGoldAndRaisesTheLevel()
    {
        int expNum = loadConfig.GetInstance().getLevelConfigItem(1).ExpNum;
        StartSaved(("infoStr", "curExp", expNum - 1));
        var bar = Top.GetChild("progress_level").asProgress;
        // One exp short fills the bar to 100 * (n - 1) / n, e.g. 90 for n = 10, and the upgrade
        // button is refused.
        Assert.Equal(100.0 * (expNum - 1) / expNum, bar.value, 3);
        Assert.False(Click("button_upgrade"));

        // Wave hits give exp until the bar is full, leaving level prize 1 pending.
        GameRun.Until(() => bar.value >= 100, 20);
        Assert.Equal(1, Top.GetController("level_up").selectedIndex);
        Assert.Equal(1, Player.getLevelPrize());

        Assert.True(Click("button_upgrade"));
        var box = Assert.Single(Windows<PrizeAlertBox>());
        int prize = loadConfig.GetInstance().getLevelConfigItem(1).RewardsNum;
        Assert.Equal(StringFormat.FormatMoney(prize), box.contentPane.GetChild("prize_content").asCom.GetChild("text").text);

        double gold = Player.getGold();
        // buttonRight pays RewardsNum at once; the level rises and the pending prize resets to -1
        // only after the splash closes.
        Assert.True(Click("buttonRight"));
        Assert.Equal(gold + prize, Player.getGold());
        Assert.Single(Windows<PrizeAlert>());
        Assert.True(Click("jianglitanchuang"));
        GameRun.Frames(3);
        Assert.Equal(2, Player.getLevel());
        Assert.Equal("Lv.2", Top.GetChild("level").asTextField.shownText);
        Assert.Equal(-1, Player.getLevelPrize());
        Assert.False(Click("button_upgrade"));
    }

    [Fact]
    public void ExpIsDroppedWhileALevelPrizeIsPending()
    {
        // A pending level prize holds exp at 10 while waves still pay gold.
        StartSaved(("infoStr", "curExp", 10), ("infoStr", "levelPrize", 1));
        GameRun.Until(() => Player.getGold() > 0, 15);
        Assert.True(Player.getGold() > 0);
        Assert.Equal(10, Player.getCurExp());
    }

    [Fact]
    public void PropertyButtonSpendsTheShownCostAndRaisesTheLevel()
    {
        StartSaved(("infoStr", "gold", 25.0));
        var p1 = Item("button_p1");
        Assert.True(p1.enabled);
        // The cost is read from the button's own label.
        double cost = double.Parse(p1.GetChild("consume").text);

        double gold = Player.getGold();
        Assert.True(Click("button_p1"));
        Assert.Equal(gold - cost, Player.getGold());
        Assert.Equal(2, Player.getParameterLevel(1));
        Assert.Equal("LV.2", p1.GetChild("level").text);
        Assert.Equal(StringFormat.FormatMoney(Player.getParameterComsume(1)), p1.GetChild("consume").text);
    }

    [Fact]
    public void UpgradeWithoutTheGoldIsRefusedAndItsButtonDisabled()
    {
        // Five gold is too little: the button is disabled, its mask takes touches, and a direct
        // upgrade returns false and spends nothing.
        StartSaved(("infoStr", "gold", 5.0));
        var p1 = Item("button_p1");
        Assert.False(p1.enabled);
        Assert.True(Item("mask_1").touchable);
        Assert.False(Click("button_p1"));

        Assert.False(Player.upPropertyLevel(1, 1));
        Assert.Equal(5, Player.getGold());
        Assert.Equal(1, Player.getParameterLevel(1));
    }

    [Fact]
    public void PropertyAtConsumeZeroIsMaxLevelAndSpendsNothing()
    {
        // The last config row for section 1, property 2 is its top level, where the cost is 0.
        var last = loadConfig.GetInstance().propertyConfig.Last(p => p.SectionId == 1 && p.PropertyId == 2);
        StartSaved(("infoStr", "gold", 1000.0), ("chapterStr", "chapterObjArr[0].parameter2Num", last.PropertyLevel));
        var p2 = Item("button_p2");
        Assert.Equal(0, Player.getParameterComsume(2));
        Assert.Equal(1, p2.GetController("max_level").selectedIndex);
        Assert.False(p2.enabled);
        Assert.True(Item("mask_2").touchable);
        Assert.False(Click("button_p2"));

        double gold = Player.getGold();
        // Calling the upgrade anyway spends nothing and keeps the level.
        Player.upPropertyLevel(1, 2);
        Assert.Equal(gold, Player.getGold());
        Assert.Equal(last.PropertyLevel, Player.getParameterLevel(2));
    }

    [Fact]
    public void SectionProgressComesFromTheSavedHouseHp()
    {
        // Saved HP 0 + 0 + 45 + 50 = 95; progress shows the share already destroyed.
        StartSaved(("houseStr", "houseObjArr[0].houseHpArr", new float[] { 0, 0, 45, 50 }));
        float total = Player.getSectionTotalHp(101);
        Assert.Equal(95, Player.getSectionCurHp(101));
        Assert.Equal(100 * (1 - 95 / total), Top.GetChild("section_progress").asProgress.value, 3);
        Assert.False(Player.isCurrentSectionDestroyed());
    }

    [Fact]
    public void ADestroyedSectionPlaysItsEndThenSwitchChapterBuildsTheNextSection()
    {
        // One HP left means the first hit destroys the section; the 77 gold checks that switching
        // pays nothing.
        StartSaved(("houseStr", "houseObjArr[0].houseHpArr", new float[] { 1, 0, 0, 0 }), ("infoStr", "gold", 77.0));
        var button = GameRun.Hud.GetChild("switch_chapter");
        GameRun.Until(() => button.visible, 20);
        Assert.True(button.visible);
        Assert.True(Player.isCurrentSectionDestroyed());
        Assert.NotNull(GameRun.Find("Cutscenes(Clone)"));
        // Each end role stands at its left or right slot.
        foreach (var slot in new[] { "left", "right" })
        {
            var role = GameRun.Find(slot).transform.Cast<Transform>().Single();
            Assert.NotNull(role.GetComponent<overPersonController>());
            Assert.Equal(GameRun.Find(slot).transform.position, role.position);
        }

        double gold = Player.getGold();
        // Switching moves to section 102 at full HP, shows its tips window, resets progress and
        // removes the cutscene.
        Assert.True(Click("switch_chapter"));
        GameRun.Frames(0.5f);
        Assert.Equal(102, Player.getCurSectionId());
        Assert.Single(Windows<Window>(), w => w.GetType().Name == "ChapterSectionTipsView");
        Assert.Equal(gold, Player.getGold());
        Assert.Equal(0, Top.GetChild("section_progress").asProgress.value);
        Assert.Null(GameRun.Find("Cutscenes(Clone)"));
        Assert.Equal(Player.getSectionTotalHp(102), Player.getSectionCurHp(102));
    }
}

using System;
using System.Linq;
using System.Reflection;
using FairyGUI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Chapter 1 play on section 101: waves, taps, houses breaking, gold and its popups, running people and villagers.
public class PlayTests
{
    static GameObject Find(string name) => GameRun.Find(name);
    static houseBaseController House(string name) => Find(name).GetComponent<houseBaseController>();
    static string[] Houses = { "house_1", "house_2", "house_3", "house_4" };
    static float TotalHp => Houses.Sum(h => House(h).getCurHp());
    static double Gold => Player.GetInstance().getGold();
    static GameObject Runner => Find("run001(Clone)") ?? Find("run002(Clone)");


    // The level after the opening animation, a few seconds before the first wave.
    static void Level()
    {
        GameRun.Start();
        GameRun.Frames(1);
    }

    static bool Popup(string text) =>
        GameRun.Hud.GetChild("tips_layer").asCom.GetChildren().Any(c => c is GTextField && c.text == text);

    [Fact]
    public void WavesStrikeHousesForGoldExpAndDebrisWithNoInput()
    {
        Level();
        bool popup = false, runner = false;
        for (float t = 0; t < 15; t += GameRun.Step)
        {
            EngineLoop.Step(GameRun.Step);
            popup |= Popup("+10");
            runner |= Runner != null;
        }

        // Three waves of one 10-damage bolt each, paid in gold; any three hits break a first stage somewhere.
        Assert.Equal(170 - 30, TotalHp);
        Assert.Equal(30, Gold);
        Assert.Equal(3, Player.GetInstance().getCurExp());
        Assert.True(popup);
        Assert.True(runner);
        var top = GameRun.Hud.GetChild("frame_top").asCom;
        Assert.Equal("30", top.GetChild("gold").asCom.GetChild("text").text);
        Assert.True(top.GetChild("section_progress").asProgress.value > 0);
        var broken = Houses.Select(House).First(h => h.statusIndex > 0);
        Assert.All(broken.transform.Find("status_1").Cast<Transform>(), p => Assert.NotNull(p.GetComponent<Rigidbody>()));
        Assert.True(broken.transform.Find("fire_" + broken.statusIndex).gameObject.activeSelf);
        Assert.False(broken.transform.Find("smoke").gameObject.activeSelf);
    }

    [Fact]
    public void TapsStrikeTheTappedHouseOrARandomOne()
    {
        Level();
        GameRun.Tap("house_4");
        GameRun.Frames(0.5f);
        Assert.Equal(25f, House("house_4").getCurHp());
        Assert.Equal(25, Gold);
        Assert.True(Popup("+25"));

        float total = TotalHp;
        GameRun.Tap("panel");
        GameRun.Frames(0.5f);
        Assert.Equal(total - 25, TotalHp);
        Assert.Equal(50, Gold);
    }

    [Fact]
    public void ASecondTapWithin200msDoesNothing()
    {
        Level();
        GameRun.Tap("house_1");
        GameRun.Run("tap house_1");
        GameRun.Run("tap panel");
        GameRun.Frames(0.5f);
        Assert.Equal(170 - 25, TotalHp);
        Assert.Equal(25, Gold);

        GameRun.Tap("house_1");
        GameRun.Frames(0.5f);
        Assert.Equal(0f, House("house_1").getCurHp());
    }

    [Fact]
    public void TappedRunnersAndVillagersPay20AndVillagersComeBack()
    {
        Level();
        // 25 damage takes house_1 to its second stage: its linked villager flees and people run out.
        GameRun.Tap("house_1");
        GameRun.Frames(0.5f);
        var villager = Find("personHouse").GetComponent<personHouseController>();
        Assert.True(villager.getPersonStatus());
        var runner = Runner;
        Vector3 from = runner.transform.position;
        GameRun.Frames(0.2f);
        Assert.NotEqual(from, runner.transform.position);

        GameRun.Run("tap " + runner.name);
        Assert.False(runner.activeSelf);
        Assert.Equal(25 + 20, Gold);
        GameRun.Run("tap personHouse");
        GameRun.Frames(0.1f);
        Assert.Null(Find("personHouse"));
        Assert.Equal(25 + 40, Gold);

        // The respawn check runs every 15 s of wall clock time; move its last run back instead of waiting.
        var main = Find("Main Camera").GetComponent<mainController>();
        typeof(mainController).GetField("personTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, DateTime.Now.AddSeconds(-15));
        GameRun.Frames(0.1f);
        var back = Find("personHouse(Clone)");
        Assert.Equal(Find("houses_1(Clone)").transform, back.transform.parent);
        Assert.True(back.GetComponent<personHouseController>().getPersonStatus());
    }

    [Fact]
    public void DamageStagesFollowHouseHpScaleArr()
    {
        Level();
        // house_4: 50 HP, HouseHpScaleArr [0.75, 0.5, 0.25, 0]; a stage is reached at its scale, not only below it.
        var house = House("house_4");
        house.beAttackCb(12.5f);
        Assert.Equal(1, house.statusIndex);
        Assert.Equal(0.25f, house.getHouseStatusScale());
        house.beAttackCb(12);
        Assert.Equal(1, house.statusIndex);
        house.beAttackCb(0.5f);
        Assert.Equal(2, house.statusIndex);
        Assert.True(house.transform.Find("fire_2").gameObject.activeSelf);
        Assert.False(house.transform.Find("fire_1").gameObject.activeSelf);

        // One heavy hit skips stage 3 but still breaks its pieces; HP stops at 0 and the house leaves the targets.
        house.beAttackCb(100);
        Assert.Equal(0f, house.getCurHp());
        Assert.Equal(4, house.statusIndex);
        Assert.All(house.transform.Find("status_3").Cast<Transform>(), p => Assert.NotNull(p.GetComponent<Rigidbody>()));
        Assert.DoesNotContain(new[] { "fire_1", "fire_2", "fire_3" }, f => house.transform.Find(f).gameObject.activeSelf);
        var main = Find("Main Camera").GetComponent<mainController>();
        Assert.DoesNotContain(Enumerable.Range(0, 50).Select(i => main.randomHouseCb()), h => h == house.gameObject);
    }

    [Fact]
    public void SavedHpAboveTheConfiguredOneLoadsCapped()
    {
        Level();
        var save = JObject.Parse(PlayerPrefs.GetString("houseStr"));
        save["houseObjArr"][0]["houseHpArr"] = new JArray(999f, 20f);
        PlayerPrefs.SetString("houseStr", save.ToString());

        GameRun.Start(keepSave: true);
        // Capped at the table's 35; entries missing from the save use the table too.
        Assert.Equal(new[] { 35f, 20f, 45f, 50f }, Houses.Select(h => House(h).getCurHp()));
    }
}

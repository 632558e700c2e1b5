/*
 * Checks how a level starts: the black opening cover on first launch, a new level built from the
 * config tables and saved to PlayerPrefs, and a saved level rebuilt after a restart. Each test
 * resets state with GameRun.Fresh or GameRun.Start. It then advances frames and polls with
 * GameRun.Until against a time limit. Restart keeps the save, so the third test can check that
 * damage dealt before it comes back.
 */
using System.Linq;
using FairyGUI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The start to a playing level: the opening animation, the level build (new and from the save) and the save itself.
public class StartLevelTests
{
    static GameObject Find(string name) => GameRun.Find(name);
    /// <summary>
    /// Looks up the scene object by name and returns its houseBaseController.
    /// </summary>
    static houseBaseController House(string name) => Find(name).GetComponent<houseBaseController>();
    /// <summary>
    /// The four houses whose hp the tests compare and sum.
    /// </summary>
    static string[] Houses = { "house_1", "house_2", "house_3", "house_4" };

    // The opening animation's black cover: the one GRoot child holding kaichangdonghau's "main".
    static bool Opening() => GRoot.inst.GetChildren().OfType<GComponent>().Any(c => c.GetChild("main") != null);

    /// <summary>
    /// The HUD's top frame, which holds the level, gold, diamond and section progress children.
    /// </summary>
    static GComponent Top => GameRun.Hud.GetChild("frame_top").asCom;



    /// <summary>
    /// Rebuilds from the loading scene without clearing the save, then waits until houses_1(Clone)
    /// exists so callers read a built level.
    /// </summary>
    static void Restart()
    {
        GameRun.Fresh(keepSave: true);
        Host.Scenes.BuildLoading();
        Assert.True(GameRun.Until(() => Find("houses_1(Clone)") != null, 3));
    }

    [Fact]
    public void FirstLaunchPlaysTheOpeningOnceWhileTheLevelBuilds()
    {
        GameRun.Fresh();
        Host.Scenes.BuildLoading();
        Assert.True(GameRun.Until(() => Find("houses_1(Clone)") != null, 3));
        Assert.True(Opening());
        // The flag is already set while the cover is still up, so the Restart below shows no
        // cover.
        Assert.Equal(1, PlayerPrefs.GetInt("is_opening_animation_played"));

        // Waits for the cover to leave, then 0.2 s more before the level text is read.
        Assert.True(GameRun.Until(() => !Opening(), 4));
        GameRun.Frames(0.2f);
        Assert.Equal("Lv.1", Top.GetChild("level").asTextField.shownText);

        Restart();
        Assert.False(Opening());
    }

    [Fact]
    public void NewLevelBuildsSection101FromTheTablesAndShowsTheHud()
    {
        GameRun.Start();
        GameRun.Frames(1);

        Assert.NotNull(Find("section_1(Clone)").GetComponent<layoutController>());
        Assert.NotNull(Find("adorn_1(Clone)").GetComponent<adornController>());
        Assert.Null(Find("open_1(Clone)"));
        var hp = Houses.Select(h => House(h).getCurHp()).ToArray();
        // Each house starts at the first entry of its HouseHpArr, and the first saved record holds
        // those same values under section 101.
        Assert.Equal(Houses.Select(h => (float)loadConfig.GetInstance().getHouseConfigItem(House(h).houseId).HouseHpArr[0]), hp);
        var record = JObject.Parse(PlayerPrefs.GetString("houseStr"))["houseObjArr"][0];
        Assert.Equal(101, (int)record["houseSectionId"]);
        Assert.Equal(hp, record["houseHpArr"].Select(v => (float)v));

        Assert.Equal("Lv.1", Top.GetChild("level").asTextField.shownText);
        Assert.Equal("0", Top.GetChild("gold").asCom.GetChild("text").text);
        Assert.Equal("0", Top.GetChild("diamond").asCom.GetChild("text").text);
        Assert.Equal(0, Top.GetChild("section_progress").asProgress.value);
        // Buttons button_p1 to button_p3 each show level 1 and the cost from
        // getPropertyConfigItem(1, i, 1).
        for (int i = 1; i <= 3; i++)
        {
            var button = GameRun.Hud.GetChild("button_p" + i).asCom;
            Assert.Equal("LV.1", button.GetChild("level").text);
            Assert.Equal(loadConfig.GetInstance().getPropertyConfigItem(1, i, 1).PropertyConsume.ToString(), button.GetChild("consume").text);
        }
    }

    [Fact]
    public void SavedLevelReplaysItsDamageQuietlyUntilTheOpenAnimationEnds()
    {
        GameRun.Start();
        GameRun.Frames(1);
        GameRun.Tap("house_2");
        GameRun.Frames(0.5f);
        // One tap on house_2 leaves it at 15 hp after half a second.
        Assert.Equal(15f, House("house_2").getCurHp());
        GameRun.Run("pause");

        Restart();
        // After the restart the saved 15 hp is kept, but statusIndex starts again at 0.
        Assert.True(GameRun.Until(() => Find("open_1(Clone)") != null, 1));
        var house = House("house_2");
        Assert.Equal(15f, house.getCurHp());
        Assert.Equal(0, house.statusIndex);

        // The replay takes one building a step: 1 s for the first, 0.2 s for each next one.
        GameRun.Frames(1.3f);
        // 1.3 s covers 1 s plus one 0.2 s step, so two steps have played and statusIndex is 2.
        Assert.Equal(2, house.statusIndex);
        Assert.All(new[] { "status_1", "status_2" }, s => Assert.All(house.transform.Find(s).Cast<Transform>(), p => Assert.NotNull(p.GetComponent<Rigidbody>())));
        Assert.True(house.transform.Find("fire_2").gameObject.activeSelf);
        // The replay is quiet: neither run001 nor run002 appears, and gold already stands at 25.
        Assert.Null(Find("run001(Clone)") ?? Find("run002(Clone)"));
        Assert.Equal(25, Player.GetInstance().getGold());

        // Waves wait for the open animation's playOverCb, which also removes it.
        Assert.NotNull(Find("open_1(Clone)"));
        Assert.True(GameRun.Until(() => Find("open_1(Clone)") == null, 2));
        // Hp total after the open animation is gone; a wave must lower it within 6 s.
        float total = Houses.Sum(h => House(h).getCurHp());
        Assert.True(GameRun.Until(() => Houses.Sum(h => House(h).getCurHp()) < total, 6));
    }
}

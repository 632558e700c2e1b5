/*
 * Checks the rest of startup: the loading bar leading into the main scene, the openFacebook flag
 * making a double-gold ad count at once, and the collide scene's buttons moving their cubes. Each
 * test begins with GameRun.Fresh and drives the scene through Host commands and frame steps.
 */
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

public class StartTests
{
    static GameObject Find(string name) => GameRun.Find(name);

    [Fact]
    public void LoadingScreenFillsItsBarThenBuildsMainScene()
    {
        GameRun.Fresh();
        Host.Scenes.BuildLoading();
        var bar = Find("Loading").GetComponent<UIPanel>().ui.GetChild("progress").asProgress;
        var seen = new System.Collections.Generic.List<double>();
        // Steps at most 20 times, sampling the bar each step, and stops once Loading is destroyed.
        for (int i = 0; i < 20 && Find("Loading") != null; i++)
        {
            EngineLoop.Step(GameRun.Step);
            seen.Add(bar.value);
        }

        // The bar must reach at least 90 and must have moved.
        Assert.True(seen.Max() >= 90 && seen.Max() > seen.Min());
        Assert.Null(Find("Loading"));
        Assert.True(GameRun.Until(() => GameRun.Hud.GetChild("frame_top").asCom.GetChild("level").asTextField.shownText == "Lv.1", 5));
    }

    [Fact]
    public void WithTheFacebookFlagTheDefaultSdkPaysAdsAtOnce()
    {
        GameRun.Fresh();
        // Set before BuildLoading so that startup sees the flag.
        Common.commonNum.openFacebook = true;
        Host.Scenes.BuildLoading();
        GameRun.Frames(4);
        Host.Commands.Run("click button_shuangbeijinbi");
        GameRun.Frames(0.5f);
        Host.Commands.Run("click buttonCenter");
        // With the flag set, clicking double gold and then the center button counts one ad view.
        Assert.Equal(1, Player.GetInstance().getTodayWatchDoubleOutputVideoAdTimes());
    }

    [Fact]
    public void CollideButtonsPushTheirCubes()
    {
        GameRun.Fresh();
        Host.Scenes.BuildCollide();
        var cubes = Find("startGame").GetComponent<startGame>().cubeObjArr;
        Vector3 first = cubes[0].transform.position, third = cubes[2].transform.position;

        // collide1 lifts only the first cube, and the third stays where it was.
        Host.Commands.Run("gui collide1 game");
        GameRun.Frames(1);
        Assert.True(cubes[0].transform.position.y > first.y);
        Assert.Equal(third, cubes[2].transform.position);

        Host.Commands.Run("gui collide2 game");
        GameRun.Frames(2);
        // collide2 pushes the second cube to positive x.
        Assert.True(cubes[1].transform.position.x > 0);
    }
}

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
        for (int i = 0; i < 20 && Find("Loading") != null; i++)
        {
            EngineLoop.Step(GameRun.Step);
            seen.Add(bar.value);
        }

        Assert.True(seen.Max() >= 90 && seen.Max() > seen.Min());
        Assert.Null(Find("Loading"));
        Assert.NotNull(Find("Main Camera").GetComponent<mainController>());
        Assert.NotNull(Find("HUD").GetComponent<MainUIView>());
        Assert.NotNull(Find("AudioManager").GetComponent<AudioManager>());
    }

    [Fact]
    public void CollideButtonsPushTheirCubes()
    {
        GameRun.Fresh();
        Host.Scenes.BuildCollide();
        var cubes = Find("startGame").GetComponent<startGame>().cubeObjArr;
        Vector3 first = cubes[0].transform.position, third = cubes[2].transform.position;

        Host.Commands.Run("gui collide1 game");
        GameRun.Frames(1);
        Assert.True(cubes[0].transform.position.y > first.y);
        Assert.Equal(third, cubes[2].transform.position);

        Host.Commands.Run("gui collide2 game");
        GameRun.Frames(1);
        Assert.True(cubes[2].transform.position.x > third.x);
    }
}

/*
 * Plays chapters 2 to 5 of the game inside the engine loop: each test writes a save through the
 * game's Player, boots on it, drives frames with GameRun and checks state through the game's
 * controllers and FairyGUI's root. The save must exist before the restart that keeps it, so
 * StartIn runs SaveOn first. It then seeds Unity's Random with the section number, so each run of
 * a section draws the same numbers. Houses reads a chapter's house controllers from that chapter's
 * cloned prefab.
 */
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using NotificationCenter;
using UnityEngine;
using Xunit;

/// <summary>
/// Chapters 2-5: each disaster's waves and taps, the tornado's riders, the moving building and
/// the change of chapter with its new-coin notice.
/// </summary>
public class ChapterTests
{
    // A save on the given section, written by the game's Player, then the game restarted on it.
    static void StartIn(int section)
    {
        SaveOn(section);
        GameRun.Start(keepSave: true);
        UnityEngine.Random.InitState(section);
    }

    static void SaveOn(int section)
    {
        GameRun.Start();
        Player.GetInstance().changeSection(section);
        Player.GetInstance().saveLocalData(true);
    }

    static IEnumerable<T> Active<T>()
    {
        return EngineLoop.Roots.SelectMany(g => g.GetComponentsInChildren<T>());
    }

    static houseBuildController[] Houses(int chapter)
    {
        return GameRun.Find("houses_" + chapter + "(Clone)").GetComponentsInChildren<houseBuildController>();
    }

    [Theory]
    [InlineData(201, "click_volcanic(Clone)")]
    [InlineData(301, "click_wind(Clone)")]
    [InlineData(401, "click_meteorolite(Clone)")]
    [InlineData(501, "click_surf(Clone)")]
    public void WavesBreakHousesForGoldAndATapStrikesWithTheChaptersEffect(int section, string click)
    {
        StartIn(section);
        // The chapter is the hundreds digit of the section: 201 gives 2, so the houses come from
        // "houses_2(Clone)".
        var houses = Houses(section / 100);
        float hp = houses.Sum(h => h.getCurHp());
        // Waits, up to a limit of 10, for the waves to lower the houses' summed hit points below
        // the starting total.
        Assert.True(GameRun.Until(() => houses.Sum(h => h.getCurHp()) < hp, 10));
        Assert.True(Player.GetInstance().getGold() > 0);

        // The tap goes to a house whose status scale is already below 1, one that the waves have
        // changed.
        var target = houses.First(h => h.getHouseStatusScale() < 1);
        float before = target.getCurHp();
        double gold = Player.GetInstance().getGold();
        GameRun.Tap(target.name);
        GameRun.Frames(0.1f);

        Assert.False(GameRun.Find(click).GetComponent<attackBaseController>().getHarmStatus());
        // The tap must take at least 25 hit points, clamped at 0: a house at 10 must end at 0, and
        // one at 100 at 75 or less.
        Assert.True(target.getCurHp() <= Mathf.Max(0, before - 25));
        Assert.True(Player.GetInstance().getGold() >= gold + 25);
    }

    [Fact]
    public void SurfsFirstShotDamagesTheHousesItSweeps()
    {
        StartIn(501);
        var houses = Houses(5);
        var main = GameRun.Find("Main Camera").GetComponent<mainController>();
        float hp = houses.Sum(h => h.getCurHp());
        // Fires the auto attack directly rather than waiting for its timer, so only the surf's
        // first shot is measured.
        main.autoAttackCb();
        GameRun.Frames(0.5f);
        Assert.NotNull(Object.FindObjectOfType<surfController>());
        Assert.True(houses.Sum(h => h.getCurHp()) < hp);
    }

    [Fact]
    public void TornadoCarriesPeopleAndDropsThemAsRunners()
    {
        StartIn(301);
        bool carried = false, ran = false;
        // 40 * 30 = 1200 frames at most; the loop ends early once both a carried rider and a
        // runner have been seen.
        for (int i = 0; i < 40 * 30 && !(carried && ran); i++)
        {
            EngineLoop.Step(GameRun.Step);
            // A rider counts as carried when its transform's grandparent holds a windController.
            carried |= Active<personRotateController>().Concat<MonoBehaviour>(Active<carRotateController>())
                .Any(r => r.transform.parent.parent != null && r.transform.parent.parent.GetComponent<windController>() != null);
            // A dropped person is recognised by this exact height of -1.4.
            ran |= Active<personController>().Any(p => p.transform.position.y == -1.4f);
        }
        Assert.True(carried);
        Assert.True(ran);
    }

    [Fact]
    public void MovingBuildingWalksItsWaypointsUntilAWaveHitsIt()
    {
        SaveOn(201);
        // Boots through the loading scene rather than GameRun.Start, seeding Random with 1 instead
        // of the section.
        GameRun.Fresh(keepSave: true);
        UnityEngine.Random.InitState(1);
        Host.Scenes.BuildLoading();
        var zs = new List<float>();
        houseMoveController mover = null;
        for (int i = 0; i < 40 * 30 && (mover == null || !mover.getDestroyStatus()); i++)
        {
            EngineLoop.Step(GameRun.Step);
            var go = GameRun.Find("move_house");
            if (go == null) continue;
            mover = go.GetComponent<houseMoveController>();
            // Each frame the building must stay at x = 0.9, to three decimal places, while z
            // changes.
            Assert.Equal(0.9f, mover.transform.position.x, 3);
            zs.Add(mover.transform.position.z);
        }
        Assert.True(mover.getDestroyStatus());
        int turn = zs.IndexOf(zs.Max());
        // The path must go forward by more than 3, turn beyond z = 2.9, and end behind z = 0.
        Assert.True(zs[0] < zs[turn] - 3 && zs[turn] > 2.9f && zs.Last() < 0);
        Vector3 stopped = mover.transform.position;
        GameRun.Frames(1);
        // Once destroyed, the building must not move again over a whole second.
        Assert.Equal(stopped, mover.transform.position);
    }

    [Fact]
    public void SwitchOnAChaptersLastSectionOpensTheNextWithNewCoinNoticeOnce()
    {
        StartIn(110);
        // Each house takes damage equal to its current hit points, clearing the chapter's last
        // section.
        foreach (var house in Houses(1)) house.autoAttackCb(house.getCurHp());
        GameRun.Frames(15);
        Assert.True(Player.GetInstance().getGold() > 0);

        GameRun.Run("click switch_chapter");
        GameRun.Frames(1);
        var player = Player.GetInstance();
        Assert.Equal(201, player.getCurSectionId());
        Assert.Equal(0.0, player.getGold());
        // After the switch, every property entry must belong to chapter 2, and gold must restart
        // at 0.
        Assert.All(loadConfig.GetInstance().propertyConfig, p => Assert.Equal(2, p.SectionId));
        var prizes = loadConfig.GetInstance().amondPrizeConfig.Select(p => p.PrizeNum).ToArray();
        loadConfig.GetInstance().changeChapterAmondPrizeConfig(2);
        // Loading chapter 2's prizes again must change nothing, since the switch already loaded
        // them.
        Assert.Equal(loadConfig.GetInstance().amondPrizeConfig.Select(p => p.PrizeNum), prizes);
        Assert.NotNull(GameRun.Find("houses_2(Clone)"));

        var notice = Notices().Single();
        Assert.Equal(2, notice.contentPane.GetController("c1").selectedIndex);
        GameRun.Run("click buttonCenter");
        GameRun.Frames(1);
        // Posting the section switch to chapter 2 a second time must not bring the notice back.
        NotificationManager.Instance.PostNotification(Notification.SWITCH_SECTION, Notification.Create(2));
        GameRun.Frames(1);
        Assert.Empty(Notices());
    }

    static IEnumerable<UnlockChapterCoinAlertBox> Notices()
    {
        // Only GRoot's direct children are searched for the notice.
        return Enumerable.Range(0, GRoot.inst.numChildren).Select(GRoot.inst.GetChildAt).OfType<UnlockChapterCoinAlertBox>();
    }
}

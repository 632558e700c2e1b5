/*
 * Checks loadConfig's disaster and property lookups against the loaded tables, and each test
 * begins with GameRun.Fresh so that state left by earlier tests is cleared. Disaster progress is
 * the share of the current tier span that a level has covered. Resources below the first tier are
 * the defaults, and reaching the first tier adds the first DisasterResArr entry to them.
 */
using System.Linq;
using Xunit;

public class ConfigTests
{
    [Fact]
    public void DisasterTiersGiveProgressAndResources()
    {
        GameRun.Fresh();
        var config = loadConfig.GetInstance();
        int[] tiers = config.getDisasterConfigItem(1).DisasterLevelArr;

        Assert.Equal(0f, config.getCurLevelDisasterProgress(1, 1));
        Assert.Equal(0.5f, config.getCurLevelDisasterProgress(1, 2));
        // This is a level two steps into the first span. With tiers 10 and 20, level 12 gives (12
        // - 10) / (20 - 10) = 0.2.
        int inside = tiers[0] + 2;
        Assert.Equal((inside - tiers[0]) / (float)(tiers[1] - tiers[0]), config.getCurLevelDisasterProgress(1, inside));

        var item = config.getDisasterConfigItem(1);
        Assert.Equal(item.DisasterDefaultResArr, config.getCurLevelDisasterResConfig(1, tiers[0] - 1));
        Assert.Equal(item.DisasterDefaultResArr.Concat(item.DisasterResArr.Take(1)), config.getCurLevelDisasterResConfig(1, tiers[0]));
    }

    [Fact]
    public void PropertyLevelPastTheTableUsesItsLastRow()
    {
        GameRun.Fresh();
        var config = loadConfig.GetInstance();
        var last = config.propertyConfig.Last(p => p.SectionId == 1 && p.PropertyId == 1);
        // A level 50 past the last row still resolves to that same row object, not to a copy or to
        // null.
        Assert.Same(last, config.getPropertyConfigItem(1, 1, last.PropertyLevel + 50));
    }
}

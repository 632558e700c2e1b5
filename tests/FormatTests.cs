/*
 * Checks the money and countdown string formats. The assembly attribute turns off parallel test
 * runs for the whole test assembly, since GameRun resets shared statics and PlayerPrefs.
 */
using Scripts.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FormatTests
{
    [Fact]
    public void MoneyKeepsOneDecimalOfTheLargestUnit()
    {
        // Values under a thousand are cut to whole units, so 999.9 gives 999 and is not rounded up
        // to 1K.
        Assert.Equal("999", StringFormat.FormatMoney(999.9));
        Assert.Equal("1.5K", StringFormat.FormatMoney(1500));
        Assert.Equal("2K", StringFormat.FormatMoney(2000));
        Assert.Equal("2.5M", StringFormat.FormatMoney(2500000));
        Assert.Equal("3B", StringFormat.FormatMoney(3000000000));
    }

    [Fact]
    public void CountdownDropsTheHourUnderAnHour()
    {
        Assert.Equal("02:05", StringFormat.TransformCountdown(125));
        Assert.Equal("01:02:05", StringFormat.TransformCountdown(3725));
    }
}

using NotificationCenter;
using Scripts.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FormatTests
{
    [Fact]
    public void MoneyKeepsOneDecimalOfTheLargestUnit()
    {
        Assert.Equal("999", 999.9.FormatMoney());
        Assert.Equal("1.5K", 1500.FormatMoney());
        Assert.Equal("2K", 2000f.FormatMoney());
        Assert.Equal("2.5M", StringFormat.FormatMoney(2500000));
        Assert.Equal("3B", StringFormat.FormatMoney(3000000000));
    }

    [Fact]
    public void CountdownDropsTheHourUnderAnHour()
    {
        Assert.Equal("02:05", StringFormat.TransformCountdown(125));
        Assert.Equal("01:02:05", StringFormat.TransformCountdown(3725));
    }

    [Fact]
    public void ObserversGetThePostedNotificationAndMayUnsubscribeInside()
    {
        var manager = new NotificationManager();
        var got = new System.Collections.Generic.List<object>();
        OnNotificationDelegate once = null;
        once = n => { got.Add(n); manager.RemoveObserver(once, "e"); };
        manager.AddObserver(once, "e");
        manager.AddObserver("e", n => got.Add(n == null ? "null" : n.Body));

        var sent = new Notification("body", "sender");
        manager.PostNotification("e", sent, null);
        manager.PostNotification("e");

        Assert.Equal(new object[] { sent, "body", "null" }, got.ToArray());
        Assert.Equal("sender", sent.Sender);
        manager.PostNotification("e", sent, "other");
        Assert.Equal("other", sent.Sender);
    }
}

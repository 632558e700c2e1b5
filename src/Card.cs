using FairyGUI;
using FairyGUI.Utils;
using NotificationCenter;

/// <summary>
/// A turn card of ui://dafanpai/CardComponent: the back is "n0", the front "icon" and the prize in
/// "title" show only while it is open.
/// Turning flips it open in 0.8 s, grants the prize (type 0 is gold, 1 is diamond, as in
/// PrizeAlert) and posts "card_opened".
/// </summary>
public class Card : GButton
{
    private GObject _back;
    private GObject _front;
    private bool _opened;
    private bool _turning;
    private int _prizeType;
    private int _prizeCount;

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        _back = GetChild("n0");
        _front = GetChild("icon");
    }

    public bool opened
    {
        get
        {
            return _opened;
        }
        set
        {
            GTween.Kill(this);
            _turning = false;
            _opened = value;
            _front.visible = GetChild("title").visible = value;
            _back.visible = !value;
        }
    }

    public void SetPrize(int type, int count)
    {
        _prizeType = type;
        _prizeCount = count;
        text = count.ToString();
    }

    /// <summary>
    /// Returns false while the card is flipping or already open.
    /// </summary>
    public bool Turn()
    {
        if (_turning || _opened)
        {
            return false;
        }
        _turning = true;
        GTween.To(0, 1, 0.8f).SetTarget(this).OnComplete(() => {
            opened = true;
            if (_prizeType == PrizeAlert.PrizeType.GOLD)
            {
                Player.GetInstance().updateGold(_prizeCount);
            }
            else
            {
                Player.GetInstance().updateDiamond(_prizeCount);
            }
            Player.GetInstance().Achievement.Validate(AchievementCondition.TurnCard);
            NotificationManager.Instance.PostNotification("card_opened");
        });
        return true;
    }
}

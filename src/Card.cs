using FairyGUI;
using NotificationCenter;

/// <summary>
/// A card of the turn-card round (ui://dafanpai/CardComponent). Face down it shows its "back"; open, its "face" and
/// the prize count as its title. Turning takes 0.8 s, then grants the prize (type 0 is gold, 1 is diamond, as in
/// PrizeAlert) and posts "card_opened".
/// </summary>
public class Card : GButton
{
    private GTweener _turning;
    private bool _opened;
    private int _prizeType;
    private int _prizeCount;

    public bool opened
    {
        get
        {
            return _opened;
        }
        set
        {
            // Setting it stops a turn under way, so a card dealt again never pays the last round.
            _turning?.Kill();
            _turning = null;
            _opened = value;
            GetChild("face").visible = GetChild("title").visible = value;
            GetChild("back").visible = !value;
        }
    }

    public void SetPrize(int type, int count)
    {
        _prizeType = type;
        _prizeCount = count;
        text = count.ToString();
    }

    /// <summary>
    /// Returns false while the card is turning or already open.
    /// </summary>
    public bool Turn()
    {
        if (_turning != null || _opened)
        {
            return false;
        }
        _turning = GTween.To(0, 1, 0.8f).OnComplete(() => {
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

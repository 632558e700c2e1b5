/*
 * Runs a card-flip game unlocked by a rewarded video: the three cards are shown face up with gold
 * prizes 15, 20 and 25, turned face down after one second, shuffled eight times at 0.2 s intervals
 * and then made touchable. Touching a card calls its Turn, and if that succeeds all cards stop
 * responding. A card_opened notification, observed only while on stage, posts the refresh
 * notification, clears the turning flag and hides the panel. Closing is ignored while the flag is
 * set.
 */
using UnityEngine;
using FairyGUI;
using Random = UnityEngine.Random;
using Newtonsoft.Json;
using System;
using Scripts.Utils;
using System.Collections.Generic;
using NotificationCenter;
using Debug = UnityEngine.Debug;

public class TurnCardPanel : BaseAnimationWindow
{
    private Card[] _cardList;
    private float[] _cardOriginX;
    private List<int> _prizeList;
    private bool _isCardTurning;

    public TurnCardPanel() : base("dafanpai", "main")
    {
        _cardList = new Card[3];
        _cardOriginX = new float[3];
        _prizeList = new List<int>{15, 20, 25 };
        UIObjectFactory.SetPackageItemExtension("ui://dafanpai/CardComponent", typeof(Card));
    }

    protected override void OnInit()
    {
        base.OnInit();
        
        sdkManager.Instance.reportCustomGameEvent(YYEventId.VideoAdShow);
        for (int i = 0; i < 3; i++)
        {
            var card = (Card)contentPane.GetChild("c" + (i + 1));
            card.opened = false;
            // Cards stay untouchable until start has finished showing and shuffling them.
            card.touchable = false;
            card.onClick.Add(onTouchCard);
            _cardOriginX[i] = card.position.x;
            _cardList[i] = card;
        }

        contentPane.GetChild("button_start").onClick.Add(() => { 
            sdkManager.Instance.showVideoAd("poker_prize",()=>{
                start();
                contentPane.GetChild("button_start").visible = false;    
            });
        });
    }

    protected override void closeEventHandler(EventContext context)
    {
        // Closing is blocked from the moment start runs until a card_opened notification arrives.
        if (_isCardTurning)
        {
            return;
        }
        base.closeEventHandler(context);
    }

    private void start()
    {
        Player.GetInstance().Achievement.Validate(AchievementCondition.PlayTurntableOrTurnCard);
        _isCardTurning = true;
        for (int i = 0; i < 3; i++)
        {
            var card = _cardList[i];
            card.opened = true;
            card.touchable = false;
            card.SetPrize(PrizeAlert.PrizeType.GOLD, _prizeList[i]);
        }
        
        Timers.inst.Add(1f, 1, param => {
            foreach (var card in _cardList)
            {
                card.opened = false;
            }
            Timers.inst.Add(0.2f, 8, (p) => {
                shuffleCard();
            });

        });

        // The 2.6 s delay equals 1 s plus eight 0.2 s shuffle steps, so touching is enabled as the
        // last shuffle step begins.
        Timers.inst.Add(2.6f, 1, p => {
            enableCardTurn(true);
        });
        // Stores the start time as a JSON date string.
        PlayerPrefs.SetString("last_turn_card_time", JsonConvert.SerializeObject(DateTime.Now));
    }

    protected override void AddedToStage(EventContext context)
    {
        base.AddedToStage(context);
        NotificationManager.Instance.AddObserver(onCardOpened, "card_opened");
    }

    protected override void RemovedFromStage(EventContext context)
    {
        base.RemovedFromStage(context);
        NotificationManager.Instance.RemoveObserver(onCardOpened, "card_opened");
    }

    private void onCardOpened(Notification notification)
    {
        NotificationCenter.NotificationManager.Instance.PostNotification(Notification.REFRESH_TURN_CARD_STATE);
        _isCardTurning = false;
        Hide();
    }

    private void enableCardTurn(bool enabled)
    {
        foreach (var card in _cardList)
        {
            card.touchable = enabled;
        }
    }

    /// <summary>
    /// Moves each card in turn to the first shuffled x that differs from its own and removes that
    /// x, so no two cards are sent to the same x in one step.
    /// </summary>
    private void shuffleCard()
    {
        var posList = getShufflePositionX();
        foreach (var card in _cardList)
        {
            for (int i = 0; i < posList.Count; i++)
            {
                if (card.position.x != posList[i])
                {
                    card.TweenMoveX(posList[i], 0.2f).OnComplete(() => {
                        Debug.Log("on tween complete => card:" + card.name);
                    });
                    posList.RemoveAt(i);
                    break;
                }
            }
        }
    }

    private List<float> getShufflePositionX()
    {
        // Shuffles a copy of the original x positions with a random comparer, leaving _cardOriginX
        // untouched.
        var posList = new List<float>(_cardOriginX);
        posList.Sort((a, b) => {
            return Random.Range(0f, 1f) < 0.5 ? 1 : 0;
        });
        return posList;
    }

    private void onTouchCard(EventContext context)
    {
        var card = (Card)context.sender;
        // Only a successful Turn locks the other cards.
        if (card.Turn())
        {
            enableCardTurn(false);
        }

    }

}

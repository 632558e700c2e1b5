/*
 * Manages timed prizes. It rotates a loop prize, schedules floating gold and exp pickups, keeps
 * coin icons in step with the current disaster, and opens prize dialogs. The constructor restores
 * the last loop prize and refresh time from PlayerPrefs, then delays startTimer to register every
 * timer. In each refresh cycle a prize is drawn, announced through REFRESH_PRIZE and saved with a
 * timestamp. The refresh countdown is then paused until the duration timer resumes it. The
 * RESTART_TIMER and SWITCH_SECTION notifications re-enter this flow from outside.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FairyGUI;
using System.Linq;
using Newtonsoft.Json;
using NotificationCenter;

public class PrizeManager
{
    /// <summary>
    /// A drawn loop prize lasts this many seconds before the refresh countdown resumes, so one full
    /// cycle is 60 s of waiting plus 30 s of prize.
    /// </summary>
    public static int LOOP_PRIZE_DURATION = 30; //s

    /// <summary>
    /// Refresh countdown length, which is also the age at which a saved last-refresh time is
    /// treated as stale on start.
    /// </summary>
    public static int LOOP_PRIZE_REFRESH_CD = 60; //s

    /// <summary>
    /// ShowPrizeAlertBox returns without showing the offline prize while getOutlinePrizeTime is
    /// below this value.
    /// </summary>
    public static int OFFLINE_PRIZE_CD = 900;

    public static int OFFLINE_PRIZE_MAX_LIMIT = 60;

    public static int DOUBLE_GOLD_BY_WATCH_AD_MAX_TIMES = 3;

    /// <summary>
    /// PlayerPrefs key for the float gold schedule's start time; startTimer writes it only when the
    /// key is absent, so the elapsed offset keeps growing from that first record.
    /// </summary>
    public static string TODAY_FLOAT_PRIZE_LAST_TIMESTAMP = "today_float_prize_last_timestamp";

    private static PrizeManager _instance;

    private Timer _timerRefreshPrize;
    private Timer _timerPrizeDuration;
    private bool IsPauseRefreshPrize = false;

    /// <summary>
    /// Prize pool drawn without replacement; startTimer works on a copy, so this list keeps all
    /// three entries.
    /// </summary>
    private List<PrizeType> _loopPrize = new List<PrizeType>()
    {
        PrizeType.DoubleExp,
        PrizeType.DoubleOutput,
        PrizeType.GiveGold
    };

    private FloatPrizeController _floatPrizeController = new FloatPrizeController(); //漂浮
    private List<GLoader> chapterCoinLoaders = new List<GLoader>(); //章节金币loader
    private List<GLoader> transitionChapterCoinLoaders = new List<GLoader>(); //转场章节金币loader

    public PrizeManager()
    {
        // An unset key reads as 0, and that 0 is cast to PrizeType.
        this.CurrentLoopPrizeType = (PrizeType)PlayerPrefs.GetInt("current_loop_prize_type");
        var offsetTime = 0;
        string lastRefreshTimestamp = PlayerPrefs.GetString("last_refresh_prize_time");
        if (!string.IsNullOrEmpty(lastRefreshTimestamp))
        {
            // The DateTime is stored as JSON text. Example: a refresh 20 s ago gives offsetTime
            // 20, so the prize type is kept and the timers start 20 s from now; a refresh 75 s ago
            // reaches the 60 s limit, so the prize is cleared and offsetTime becomes 0.
            offsetTime = (int)(DateTime.Now - JsonConvert.DeserializeObject<DateTime>(lastRefreshTimestamp)).TotalSeconds;
            if (offsetTime >= PrizeManager.LOOP_PRIZE_REFRESH_CD)
            {
                offsetTime = 0;
                this.CurrentLoopPrizeType = PrizeType.None;
            }
        }

        // A zero offset means the record was missing, stale or under a second old, so the refresh
        // time restarts from now.
        if (offsetTime == 0)
        {
            PlayerPrefs.SetString("last_refresh_prize_time", JsonConvert.SerializeObject(DateTime.Now));
        }

        Debug.Log($"PrizeManager => offsetTime:{offsetTime}");
        // Waits the elapsed seconds, not the remaining ones, before any prize or float timer
        // exists.
        Timer.Register(offsetTime, () =>
        {
            this.startTimer();
        }, null, false, true);

        NotificationManager.Instance.AddObserver(this.onRestartTimer, Notification.RESTART_TIMER);
        NotificationManager.Instance.AddObserver(this.onSwitchSection, Notification.SWITCH_SECTION);
        Debug.Log($"PrizeTypeList:{Enum.GetNames(typeof(PrizeType))}");
    }

    private void onSwitchSection(NotificationCenter.Notification notification)
    {
        string itemUrlString = loadConfig.GetInstance().GetDisasterCoinIcon(Player.GetInstance().GetCurrentDisasterId());
        string itemUrl = UIPackage.GetItemURL("common", itemUrlString);
        // Disposed loaders are dropped first so that only live objects get the new icon.
        chapterCoinLoaders.RemoveAll(item => item.isDisposed);
        foreach (GObject item in chapterCoinLoaders)
        {
            if (item is GButton)
            {
                (item as GButton).icon = itemUrl;
            }
            else if (item is GLoader)
            {
                (item as GLoader).icon = itemUrl;
            }
        }

        //转场灾难货币
        itemUrlString = loadConfig.GetInstance().GetTransitionDisasterCoinIcon(Player.GetInstance().GetCurrentDisasterId());
        itemUrl = UIPackage.GetItemURL("common", itemUrlString);
        Debug.LogFormat("disaster coin => {0} {1}", itemUrlString, itemUrl);
        transitionChapterCoinLoaders.RemoveAll(item => item.isDisposed);
        foreach (var item in transitionChapterCoinLoaders)
        {
            item.icon = itemUrl;
        }
    }

    public void RegisterChapterCoinLoader(GLoader item)
    {
        // Matches by reference, so registering the same loader twice does nothing.
        foreach (var loader in chapterCoinLoaders)
        {
            if (loader == item) return;
        }

        // The loader unregisters itself when it leaves the stage, which keeps the list from
        // holding removed objects.
        item.onRemovedFromStage.Add(context =>
            chapterCoinLoaders.Remove(context.sender as GLoader)
        );

        string itemUrlString = loadConfig.GetInstance().GetDisasterCoinIcon(Player.GetInstance().GetCurrentDisasterId());
        // Sets the current disaster's icon at once instead of waiting for the next section switch.
        item.icon = UIPackage.GetItemURL("common", itemUrlString);
        chapterCoinLoaders.Add(item);
    }

    public void RegisterTransitionChapterCoinLoader(GLoader item)
    {
        // Unlike the chapter list there is no duplicate check, so a loader registered twice
        // appears twice.
        item.onRemovedFromStage.Add(context =>
        transitionChapterCoinLoaders.Remove(context.sender as GLoader)
        );

        string itemUrlString = loadConfig.GetInstance().GetTransitionDisasterCoinIcon(Player.GetInstance().GetCurrentDisasterId());
        item.icon = UIPackage.GetItemURL("common", itemUrlString);
        transitionChapterCoinLoaders.Add(item);
    }

    private void onRestartTimer(NotificationCenter.Notification notification)
    {
        this.CurrentLoopPrizeType = PrizeType.None;
        startTimer();
    }

    public static PrizeManager Instance
    {
        get
        {
            return PrizeManager._instance ?? (PrizeManager._instance = new PrizeManager());
        }
    }

    public PrizeType CurrentLoopPrizeType { get; private set; }

    public void PauseTimer(bool isPause)
    {
        // The flag is stored even before the refresh timer exists, so the duration callback still
        // sees it once timers start.
        this.IsPauseRefreshPrize = isPause;
        if (_timerRefreshPrize == null)
        {
            return;
        }
        if (isPause)
        {
            _timerRefreshPrize.Pause();
        }
        else
        {
            _timerRefreshPrize.Resume();
        }
    }

    private void startTimer()
    {
        Debug.Log($"PrizeManager => startTimer");

        // Working copy of the pool, captured by the refresh callback across its repeats.
        List<PrizeType> _copyLoopPrize = new List<PrizeType>(_loopPrize.ToList());
        _timerRefreshPrize = Timer.Register(PrizeManager.LOOP_PRIZE_REFRESH_CD, () =>
        {
            // The upper bound is exclusive. Example: from [DoubleExp, DoubleOutput, GiveGold],
            // drawing index 1 leaves [DoubleExp, GiveGold]; after the third draw the empty list is
            // refilled, so each prize appears once per three refreshes.
            int index = UnityEngine.Random.Range(0, _copyLoopPrize.Count);
            this.CurrentLoopPrizeType = _copyLoopPrize[index];
            _copyLoopPrize.RemoveAt(index);
            if (_copyLoopPrize.Count == 0)
            {
                _copyLoopPrize = new List<PrizeType>(_loopPrize.ToList());
            }
            // The countdown is halted while the drawn prize is active and is restarted by the
            // duration timer.
            _timerRefreshPrize.Pause();
            // The duration timer is created on the first draw and then reused, paused and resumed
            // on later draws.
            if (_timerPrizeDuration == null)
            {
                _timerPrizeDuration = Timer.Register(PrizeManager.LOOP_PRIZE_DURATION, () =>
                {
                    _timerPrizeDuration.Pause();
                    Debug.Log($"on LOOP_PRIZE_DURATION complete => IsPauseRefreshPrize:{IsPauseRefreshPrize}");
                    // While PauseTimer(true) is in effect, the countdown stays halted after the
                    // prize ends, so no new prize is drawn.
                    if (IsPauseRefreshPrize)
                    {
                        return;
                    }
                    _timerRefreshPrize.Resume();
                }, null, true);
            }
            if (_timerPrizeDuration.isPaused)
            {
                _timerPrizeDuration.Resume();
            }
            Debug.Log($"PrizeManager => Refresh Prize -> currentLoopPrize:{this.CurrentLoopPrizeType}");
            NotificationManager.Instance.PostNotification(Notification.REFRESH_PRIZE, Notification.Create(this.CurrentLoopPrizeType));
            // Saving the refresh time lets the next constructor run work out how stale the current
            // prize is.
            PlayerPrefs.SetString("last_refresh_prize_time", JsonConvert.SerializeObject(DateTime.Now));
        }, (float elapse) =>
        {
        }, true);

        //漂浮
        Timer.Register(90, () =>
        {
            // Every 90 s either floating exp or floating gold plays, each with even odds.
            PrizeType type = UnityEngine.Random.Range(0.0f, 1.0f) < 0.5 ? PrizeType.FloatExp : PrizeType.FloatGold;
            _floatPrizeController.StartPlay(type);
        }, null, true);

        int offsetTime = 0;
        string lastTimestamp = PlayerPrefs.GetString(PrizeManager.TODAY_FLOAT_PRIZE_LAST_TIMESTAMP);
        if (!string.IsNullOrEmpty(lastTimestamp))
        {
            // offsetTime is measured once, when startTimer runs, and the nested callbacks below
            // read that fixed value.
            offsetTime = (int)(DateTime.Now - JsonConvert.DeserializeObject<DateTime>(lastTimestamp)).TotalSeconds;
        }
        else
        {
            PlayerPrefs.SetString(PrizeManager.TODAY_FLOAT_PRIZE_LAST_TIMESTAMP, JsonConvert.SerializeObject(DateTime.Now));
        }

        Debug.Log($"PrizeManager => TODAY_FLOAT_PRIZE_LAST_TIMESTAMP => offset:{offsetTime}");
        // The milestones at 60, 180 and 900 s each subtract the same offset, and each delay starts
        // when the previous timer fires. Example: an offset of 100 fires the first timer at once
        // and skips it (100 > 60), plays 80 s later (100 ≤ 180), plays again 800 s after that, and
        // then every 900 s. An offset of 0 gives waits of 60, 180 and 900 s.
        Timer.Register(offsetTime >= 60 ? 0 : (60 - offsetTime), () =>
        {
            if (offsetTime <= 60)
                _floatPrizeController.StartPlay(PrizeType.FloatGold);
            Timer.Register(offsetTime >= 180 ? 0 : (180 - offsetTime), () =>
            {
                if (offsetTime <= 180)
                    _floatPrizeController.StartPlay(PrizeType.FloatGold);
                float delay = offsetTime >= 900 ? 0 : (900 - offsetTime);
                Debug.Log($"start countdown float gold prize after -> {delay}");
                Timer.Register(delay, () =>
                {
                    if (offsetTime <= 900)
                        _floatPrizeController.StartPlay(PrizeType.FloatGold);
                    Debug.Log($"start countdown float gold prize");
                    Timer.Register(900, () =>
                    {
                        Debug.Log($"float gold prize with 900 seconds loop");
                        _floatPrizeController.StartPlay(PrizeType.FloatGold);
                    }, null, true, true);
                }, null, false, false);

            }, null, false, true);
        }, null, false, true);

        // Polls every second. The reset fires on the first tick of a new day.
        DateTime lastDay = DateTime.Now.Date;
        Timer.Register(1, () =>
        {
            DateTime dateTime = DateTime.Now;
            if (dateTime.Date != lastDay)
            {
                lastDay = dateTime.Date;
                //重置今日
                Player.GetInstance().DailyReset();
                // Both the Player reset and the notification run once per date change that the
                // one-second poll detects.
                NotificationManager.Instance.PostNotification(Notification.DAILY_RESET);
            }
        }, null, true);
    }

    public void ShowPrizeAlertBox(PrizeType prizeId, Action onGained = null)
    {
        if (prizeId == PrizeType.Offline)
        {
            // Only the offline prize is gated, and onGained is not called when the time is too
            // short.
            if (Player.GetInstance().getOutlinePrizeTime() < PrizeManager.OFFLINE_PRIZE_CD)
            {
                Debug.Log(string.Format("offline time:{0}", Player.GetInstance().getOutlinePrizeTime()));
                return;
            }
        }
        // The same callback is passed for all four outcomes, so any way of closing the box runs
        // onGained.
        PrizeAlertBox prizeAlertBox = new PrizeAlertBox("", "", "", onGained, onGained, onGained, onGained, (int)prizeId);
        prizeAlertBox.Show();
    }

    public void ShowFloatPrize(PrizeType prizeType)
    {
        _floatPrizeController.StartPlay(prizeType);
    }

    public void GainLoopPrize(Action onGained)
    {
        // Only the first callback stores the current loop prize in PlayerPrefs. The next two only
        // call onGained, and the fourth outcome has no callback.
        var prizeAlertBox = new PrizeAlertBox("", "", "", () =>
        {
            PlayerPrefs.SetInt("current_loop_prize_type", (int)this.CurrentLoopPrizeType);
            onGained();
        }, onGained, onGained, null, (int)this.CurrentLoopPrizeType);
        prizeAlertBox.Show();
    }

    public int GetWatchDoubleGoldVideoAdPrizeId(bool isNext = true)
    {
        int prizeId = 0;
        // Counts today's watches and adds one when asking about the next watch.
        int times = Player.GetInstance().getTodayWatchDoubleOutputVideoAdTimes();
        if (isNext) times++;
        Debug.Log($"PrizeManager => WatchDoubleGoldVideoAdPrizeId:{times}");
        // Wraps after the third watch. Example: with 3 watched and isNext, times becomes 4, which
        // exceeds 3, resets to 1 and gives prize 4.
        if (times > PrizeManager.DOUBLE_GOLD_BY_WATCH_AD_MAX_TIMES)
        {
            times = 1;
        }
        // Maps 1, 2 and 3 to prize ids 4, 5 and 6. A count of 0, reached with isNext false and no
        // watches today, keeps the default 0.
        switch (times)
        {
            case 1:
                prizeId = 4;
                break;
            case 2:
                prizeId = 5;
                break;
            case 3:
                prizeId = 6;
                break;
        }
        return prizeId;
    }

    public bool IsWatchDoubleGoldVideoAdPrizeBuff(int buffId)
    {
        // Also accepts 7, which GetWatchDoubleGoldVideoAdPrizeId never returns.
        return buffId == 4 || buffId == 5 || buffId == 6 || buffId == 7;
    }
}

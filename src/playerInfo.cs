/*
 * Holds the player's save data: progress through chapters and sections, level and experience,
 * currencies, timestamps and daily counters. initPlayerInfo sets new-player defaults. DailyReset
 * restores the daily counters when lastOutlineTime is not today. getUserId creates a GUID the
 * first time it is asked for.
 */
using System;
using DoozyUI;
using Scripts.Utils;
using UnityEngine;
public class playerInfo
{
    public string userId;
    public int curChapterId;
    public int curSectionId;
    public int maxChapterId;
    public int maxSectionId;
    public int level;
    public int curExp;
    public int levelPrize;
    public double gold;
    public int diamond;
    public DateTime lastOutlineTime;
    public DateTime newPlayerTime;
    public DateTime lastDoubleGoldTime;
    public DateTime lastRotateTurntableTime;
    public int todayRemainRotateTurntableTimes;
    public int todayWatchDoubleOutputVideoAdCount;
    public DateTime lastWatchDoubleOutputVideoAdTime;
    public int attackCount;

    public void initPlayerInfo()
	{
        curChapterId = 1;
		curSectionId = 101;
        maxChapterId = 1;
        maxSectionId = 101;
		level = 1;
        curExp = 0;
        levelPrize = -1;
		gold = 0;
		diamond = 0;
        // The three timestamps below are set to now. lastRotateTurntableTime and
        // lastWatchDoubleOutputVideoAdTime are left at DateTime.MinValue.
        lastOutlineTime = DateTime.Now;
        newPlayerTime = DateTime.Now;
        lastDoubleGoldTime = DateTime.Now;
        todayRemainRotateTurntableTimes = TurntablePanel.DAILY_MAX_TURN_COUNT;
        todayWatchDoubleOutputVideoAdCount = 0;
        attackCount = 0;
    }

    public void DailyReset()
    {
        //从掉线日期（掉线时间一)到今天（打开游戏，获得奖励日期二）
        if (Util.IsToday(this.lastOutlineTime))
        {
            // 掉线时间一：今天
            return;
        }

        // Only lastOutlineTime decides the reset. This method does not update it, so each call
        // resets again until that time is today.
        this.todayRemainRotateTurntableTimes = TurntablePanel.DAILY_MAX_TURN_COUNT;
        this.todayWatchDoubleOutputVideoAdCount = 0;

        // Deleting the key clears the stored timestamp for the floating prize, so it starts fresh
        // for the new day.
        PlayerPrefs.DeleteKey(PrizeManager.TODAY_FLOAT_PRIZE_LAST_TIMESTAMP);
    }

    //重生ID
    public string getUserId()
    {
        // A null or empty id is replaced by a new GUID and kept, so later calls return the same
        // id.
        if (String.IsNullOrEmpty(userId))
        {
            userId = Guid.NewGuid().ToString();
        }
        return userId;
    }
}

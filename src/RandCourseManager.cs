/*
 * Runs random events on a clock. Each check first removes an expired gold house or hero. Then,
 * unless the current chapter is destroyed, it starts a new hero or gold house once
 * RandomCourseTime seconds have passed. initRandCourseMananger must run before checkRandCourse,
 * because the check reads the controller it stores and the clock it starts.
 */
using System;
using Scripts.Utils;
using UnityEngine;

public class RandCourseManager
{
    private static RandCourseManager _instance;
    private DateTime _lastRandTime;
    private mainController _houseArrObj;
    private DateTime lastHeroTime;
    private DateTime lastGoldHouseTime;

    public static RandCourseManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new RandCourseManager();
        }
        return _instance;
    }

    public void initRandCourseMananger(mainController houseArrObj)
    {
        _houseArrObj = houseArrObj;
        _lastRandTime = DateTime.Now;
    }

    public void checkRandCourse()
    {
        // The expiry checks come before the destroyed-chapter return, so existing events still
        // expire after the chapter falls.
        if (_houseArrObj.goldHouse != null)
        {
            if ((DateTime.Now - lastGoldHouseTime).TotalSeconds >= Common.commonNum.GoldHouseStandTime)
            {
                _houseArrObj.goldHouse.removeSelfCb();
            }
        }
        if (_houseArrObj.heroObj != null)
        {
            if ((DateTime.Now - lastHeroTime).TotalSeconds >= Common.commonNum.HeroStandTime)
            {
                _houseArrObj.heroObj.removeDefendCb();
                // Resetting the hero clock means removeDefendCb runs at most once per
                // HeroStandTime.
                lastHeroTime = DateTime.Now;
            }
        }
        if (Player.GetInstance().getChapterDestroyStatus(Player.GetInstance().getCurSectionId()))
        {
            return;
        }
        if ((DateTime.Now - _lastRandTime).TotalSeconds >= Common.commonNum.RandomCourseTime)
        {
            selectRandCourse();
            return;
        }
    }

    void selectRandCourse()
    {
        // The clock is reset before the event is added, so the next event waits a full
        // RandomCourseTime.
        _lastRandTime = DateTime.Now;
        // The upper bound is exclusive, so course is 1 or 2 with even odds.
        int course = UnityEngine.Random.Range(1, 3);
        if (course == 1)
        {
            addSuperManCb();
        }
        else if (course == 2)
        {
            addGoldHouseCb();
        }
    }

    void addSuperManCb()
    {
        lastHeroTime = DateTime.Now;
        _houseArrObj.addSuperMan();
    }

    void addGoldHouseCb()
    {
        lastGoldHouseTime = DateTime.Now;
        _houseArrObj.addGoldHouse();
    }
}

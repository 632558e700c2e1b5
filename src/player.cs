/*
 * Keeps a single, lazily created player state: profile and currencies (infoObj), achievements,
 * per-chapter property levels and per-section house damage, each stored as a JSON string under its
 * own PlayerPrefs key. Section ids encode the chapter as chapterId * 100 + index, so 304 is the
 * fourth section of chapter 3, and the navigation and HP methods rely on this. Every section
 * change goes through changeSection, which updates the current and maximum ids and then reloads
 * chapter config, the cached property values and the cached house arrays, in that order. Setters
 * write through to infoObj and usually post a NotificationCenter message, check achievements or
 * report an SDK event. Gold and diamond changes save player info at once, while saveLocalData
 * writes all four objects, throttled unless forced.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Scripts.UI.Views;
using Scripts.Utils;
using Debug = UnityEngine.Debug;

//玩家类
public class Player
{

    /// <summary>
    /// Lazily created by GetInstance; building it loads or creates the save data and may change
    /// section, so the first call has these side effects.
    /// </summary>
    static Player _instance = null;

    //parameter1
    private int parameter1Level;
    /// <summary>
    /// Six level, cost and value triples cache the config row of each chapter property for the
    /// current chapter; updateParameterCb refills them and the getParameter lookups read them, so
    /// they reflect the chapter only after it runs.
    /// </summary>
    private int parameter1Consume;
    private float parameter1Value;

    private int parameter2Level;
    private int parameter2Consume;
    private float parameter2Value;

    private int parameter3Level;
    private int parameter3Consume;
    private float parameter3Value;

    private int parameter4Level;
    private int parameter4Consume;
    private float parameter4Value;

    private int parameter5Level;
    private int parameter5Consume;
    private float parameter5Value;

    private int parameter6Level;
    private int parameter6Consume;
    private float parameter6Value;

    /// <summary>
    /// Length of the doubled-gold period, chosen by updateDoubleGoldCb from the account age; it
    /// lives only in memory and is recomputed on construction and on each setLastDoubleGoldTime.
    /// </summary>
    private int doubleGoldTimeDuration;

    //上次点击屏幕时间
    private DateTime lastClickTime;

    //房屋血量数组
    private float[] houseHpArr;
    //装饰血量数组
    private float[] adornHpArr;
    //装饰摧毁数组
    private bool[] adornDestructArr;

    //保存的间隔时间
    private System.DateTime lastSaveTime;

    //玩家信息对象
    private playerInfo infoObj;

    //玩家成就对象
    private PlayerAchievement achievementObj;

    //玩家章节对象
    private playerChapter chapterObj;
        
    //玩家房屋对象
    private playerHouse houseObj;

    //构造函数
    private Player()
    {
      
        //从本地获取保存数据
        if (!getLocalData())
        {
            //如果获取数据失败
            Debug.Log("new");
            //第一次进入游戏
            infoObj = new playerInfo();
            achievementObj = new PlayerAchievement();
            chapterObj = new playerChapter();
            houseObj = new playerHouse();
            infoObj.initPlayerInfo();
            chapterObj.initPlayerChapter();
            houseObj.initPlayerHouse();
            // lastSaveTime still holds its default DateTime.MinValue here, so this call is not
            // throttled and writes all four keys immediately.
            saveLocalData(false);

            //对该章节下的属性配置和该章节下的奖励配置转化
            loadConfig.GetInstance().changeChapterPropertyConfig(getCurChapterId());
            // Both config conversions are done directly here because this branch never calls
            // changeSection, which would otherwise do them.
            loadConfig.GetInstance().changeChapterAmondPrizeConfig(getCurChapterId());
            // A new save reports true with level 0; the loaded branch reports false with the
            // stored level.
            SDKWrapper.Instance.ReportPlayerData(true, 0);
        }
        else
        {
            Debug.Log("player data:" + Scripts.Utils.Debug.ParseJson(this.infoObj));
            // If the saved current section is already destroyed the player moves on: to the next
            // section within the chapter, to the same section at chapter 5 or later, or to the
            // next chapter with gold reset to 0. Example: destroyed 110 is the last of chapter 1,
            // so chapter 2 is entered at 201 if it was never reached.
            if (getChapterDestroyStatus(getCurSectionId()))
            {
                if (getCurChapterMaxSectioId(getCurChapterId()) > getCurSectionId())
                {
                    changeSection(getCurSectionId() + 1);
                }
                else if(getCurChapterId() >= 5)
                {
                    changeSection(getCurSectionId());
                }
                else
                {
                    changeChapter(getCurChapterId() + 1);
                    this.setGold(0);
                }
            }
            else
            {
                // An undestroyed section is re-entered through changeSection so that configs,
                // cached properties and house arrays are loaded for it.
                changeSection(getCurSectionId());
            }
            SDKWrapper.Instance.ReportPlayerData(false, getLevel());
        }
        Debug.Log("当前章节  => " +getCurChapterId());

        //设置保存的间隔时间
        lastSaveTime = System.DateTime.Now;
  
        updateClickTime();
        updateDoubleGoldCb();
        // These refreshes run in both branches; on the first-run branch they are the only place
        // the property and house caches are filled.
        updateParameterCb();
        updateHouseStatus();


        // Runs on every construction; what gets reset is decided by playerInfo.
        DailyReset();

    }

    /// <summary>
    /// Creates the instance on the first call, with no locking.
    /// </summary>
    public static Player GetInstance()
    {
        if (_instance == null)
        {
            _instance = new Player();
        }
        return _instance;
    }

    public void DailyReset()
    {
        infoObj.DailyReset();
    }
    //更上次点击屏幕时间
    public void updateClickTime()
    {
        lastClickTime = System.DateTime.Now;
    }

    //获取下一章节是否开启
    public bool getNextChapterStatus()
    {
        // No chapter exists past 5, so the next chapter is open only while the current one is
        // below 5.
        if (this.getCurChapterId()>=5)
        {
            return false;
        }
        else{
            return true;
        }
    }
    //跳过下一章节
    public void skipNextChapter()
    {
       
        // At or past the chapter's last section: move forward one chapter only when on the
        // furthest chapter reached and a next chapter exists, otherwise jump to the furthest
        // chapter reached; gold is then zeroed and achievements reset. Otherwise just advance one
        // section, e.g. 304 to 305.
        if (getCurChapterMaxSectioId(this.getCurChapterId()) <= getCurSectionId())
        {
            if (getCurChapterId() == getMaxChapterId() && getNextChapterStatus())
            {
                changeChapter(getCurChapterId() + 1);
            }
            else
            {
                changeChapter(getMaxChapterId());
            }
            setGold(0);
            Achievement.Reset();
        }
        else
        {
            changeSection(getCurSectionId() + 1);
        }

    }

    public void changeChapter(int chapterId)
    {
        // Posted before changeSection, so its payload is the chapter being left; ENTER_CHAPTER
        // below carries the new one.
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.SWITCH_CHAPTER, NotificationCenter.Notification.Create(getCurChapterId(), null));
        
        // A chapter not yet reached starts at its first section, e.g. 4 gives 401. A reached
        // chapter resumes at its last section, capped by the furthest section reached: with max
        // section 304, chapter 3 gives min(310, 304) = 304 and chapter 2 gives 210.
        int sectionId = chapterId * 100 + 1;
        if (chapterId <= getMaxChapterId())
        {
            sectionId = getCurChapterMaxSectioId(chapterId);
            sectionId = sectionId > getMaxSectionId() ? getMaxSectionId() : sectionId;
        }
        changeSection(sectionId);
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.ENTER_CHAPTER, NotificationCenter.Notification.Create(getCurChapterId(), null));
    }

    public void changeSection(int sectionId)
    {
        // Integer division already drops the section part, e.g. 407 / 100 = 4.
        setCurChapterId((int)Mathf.Floor(sectionId / 100));
        setCurSectionId(sectionId);
        // Raises the stored maximum chapter and section if the new ones are higher; it never
        // lowers them.
        checkMaxSection();
        // Entering a destroyed section stamps its reset time now, which getChapterIsCanEnter
        // compares by calendar day.
        if(getChapterDestroyStatus(getCurSectionId()) == true){
            updateHouseLastResetTime(getCurSectionId());
        }
        changeChapterSection();
    }

    public void changeChapterSection()
    {
        Debug.Log("选中章节" + getCurChapterId());
        Debug.Log("选中关卡" + getCurSectionId());
        //对该章节下的属性配置和该章节下的奖励配置转化
        loadConfig.GetInstance().changeChapterPropertyConfig(getCurChapterId());
        loadConfig.GetInstance().changeChapterAmondPrizeConfig(getCurChapterId());
        // Must run after the chapter config conversion above, since it reads property rows for the
        // new chapter; updateHouseStatus likewise reads the new section's config.
        updateParameterCb();

        //更改当前章节的房屋血量，装饰品血量等信息
        updateHouseStatus();
    }
    
    //获取当前节的收益
    public float getSectionOutput()
    {
        // Divides the per-attack prize by 8 minus 0.15 per property-2 level above 1, multiplies by
        // the property-3 level and rounds. Example: prize 10, property-2 level 11, property-3
        // level 2 gives round(10 / 6.5 * 2) = 3.
        return Mathf.Round(getAttackPrizeGold() /((float)(8-(getParameterLevel(2)-1)*0.15))* getParameterLevel(3));
    }


    //获取当前节的每次奖励
    public float getAttackPrizeGold()
    {
        // Property-1 value scaled up by 1% per level above 1 of properties 4 and 5 each. Example:
        // levels 3 and 2 with value 50 give (1 + 0.02 + 0.01) * 50 = 51.5.
        return (float)(1 + (getParameterLevel(4) - 1) * 0.01 + (getParameterLevel(5)-1) * 0.01) * getParameterValue(1);
    }

    //保存本地数据
    public void saveLocalData(bool force=false)
    {
        // Unless forced, writes are skipped when lastSaveTime is under 5 minutes ago; it is set
        // only in the constructor, so the five minutes count from startup, and an unset MinValue
        // never throttles.
        if(!force && !lastSaveTime.Equals(System.DateTime.MinValue))
        {
            if((System.DateTime.Now - lastSaveTime).TotalSeconds < 5 * 60)
            {
                return;
            }
        }
        Debug.Log("保存信息");
        savePlayerInfo();
        savePlayerAchievement();
        savePlayerChapter();
        savePlayerHouse();
    }

    /// <summary>
    /// Loads the four keys in order and stops at the first that is missing; any false sends the
    /// constructor down its first-run branch, which replaces all four objects.
    /// </summary>
    private bool getLocalData()
    {
        if (!getPlayerInfo())
        {
            return false;
        }

        if (!getPlayerAchievement())
        {
            return false;
        }
        
        if (!getPlayerChapter())
        {
            return false;
        }
        
        if (!getPlayerHouse())
        {
            return false;
        }

        return true;
    }

    //获取该节数在章节中的进度
    public float getSectionProgressInChapter(int sectionId)
    {
        // Fraction of the chapter covered by this section's index: 305 in chapter 3 (last 310)
        // gives 5 / 10 = 0.5, and 501 in chapter 5 gives 1.
        int maxSectionId = getCurChapterMaxSectioId((int)Mathf.Floor(sectionId / 100));
        return (sectionId % 100 * 1.0f / (maxSectionId % 100));
    }
    //是否在章节开启首节
    public bool isFirstSection(int sectionId)
    {
        // True for index 1 of any chapter, e.g. 201.
        return sectionId % 100 == 1;
    }
    //获取章节的总节数
    public int getChapterTotalSectionCount(int chapterId)
    {
        // Chapters 1 to 4 have 10 sections and chapter 5 has 1; any other id gives -1, so the
        // loops that use this count run zero times.
        if (chapterId == 1)
        {
            return 10;
        }
        else if (chapterId == 2)
        {
            return 10;
        }
        else if (chapterId == 3)
        {
            return 10;
        }
        else if (chapterId == 4)
        {
            return 10;
        }
        else if (chapterId == 5)
        {
            return 1;
        }
        return -1;
    }
    //获取章节的最大节数
    private int getCurChapterMaxSectioId(int chapterId)
    {
        // Last section id per chapter, matching the counts above as chapterId * 100 + count, e.g.
        // 310 for chapter 3 and 501 for chapter 5; -1 for other ids.
        if (chapterId == 1)
        {
            return 110;
        }
        else if (chapterId == 2)
        {
            return 210;
        }
        else if (chapterId == 3)
        {
            return 310;
        }
        else if (chapterId == 4)
        {
            return 410;
        }
        else if (chapterId == 5)
        {
            return 501;
        }
        return -1;
    }

    //保存玩家数据到本地
    private void savePlayerInfo()
    {
        
        // Serializes the whole playerInfo and overwrites the key; gold and diamond setters call
        // this directly, outside the saveLocalData throttle.
        string resultStr = JsonConvert.SerializeObject(infoObj);
        PlayerPrefs.SetString("infoStr", resultStr);

    }

    //从本地获取玩家信息
    private bool getPlayerInfo()
    {
      
        string resultStr = PlayerPrefs.GetString("infoStr");
        // PlayerPrefs returns an empty string for a missing key, which counts as no save.
        if (resultStr != "")
        {
            Debug.Log(resultStr);
            this.infoObj = JsonConvert.DeserializeObject<playerInfo>(resultStr);
            // Saves whose maximum ids are zero take the current chapter and section as the
            // furthest reached.
            if(this.infoObj.maxChapterId == 0 || this.infoObj.maxSectionId == 0)
            {
                this.infoObj.maxChapterId = this.infoObj.curChapterId;
                this.infoObj.maxSectionId = this.infoObj.curSectionId;
            }
        }
        else
        {
            return false;
        }
        return true;

    }

    public int getCurChapterId()
    {
        return this.infoObj.curChapterId;
    }

    /// <summary>
    /// Setting the current ids directly skips checkMaxSection and the config reloads that
    /// changeSection performs.
    /// </summary>
    public void setCurChapterId(int value)
    {
        this.infoObj.curChapterId = value;

    }
    public int getCurSectionId()
    {
        return this.infoObj.curSectionId;
    }
    public void setCurSectionId(int value){
        
        this.infoObj.curSectionId = value;
    }
    public int getMaxSectionId()
    {
        return this.infoObj.maxSectionId;
    }
    public int getMaxChapterId()
    {
        return this.infoObj.maxChapterId;
    }
    public void checkMaxSection()
    {
        if (this.infoObj.curChapterId > this.infoObj.maxChapterId)
        {
            this.infoObj.maxChapterId = this.infoObj.curChapterId;
        }
        if (this.infoObj.curSectionId > this.infoObj.maxSectionId)
        {
            this.infoObj.maxSectionId = this.infoObj.curSectionId;
        }
    }

    public long getRegisterTime()
    {
        return Util.GetUtcTick(infoObj.newPlayerTime);
    }
    public string getUserId()
    {
        return infoObj.getUserId();
    }
    //获取关卡等级
    public int getLevel()
    {
        return this.infoObj.level;
    }
    //设置关卡等级
    public void setLevel(int value)
    {
        this.infoObj.level =value;
        // Each level change posts UPDATE_LEVEL, checks both level achievements and reports
        // level_up and the custom event with the new level.
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.UPDATE_LEVEL);
        
        Achievement.Validate(AchievementCondition.PlayerLevelUp);
        Achievement.Validate(AchievementCondition.PlayerLevelUpCount);
        Dictionary<string, object> baseParam = new Dictionary<string, object>();
        baseParam.Add("curLevel", value);
        sdkManager.Instance.reportGameEvent("level_up", baseParam);
        sdkManager.Instance.reportCustomGameEvent(YYEventId.PlayerLevelUp, value);
    }
    //获取当前经验
    public int getCurExp()
    {
        return this.infoObj.curExp;
    }
    //设置当前经验
    public void setCurExp(int value)
    {
        // While a level prize is pending (levelPrize not -1) experience is frozen and the new
        // value is dropped.
        if (getLevelPrize() != -1)
        {
           
            Debug.LogFormat("{0}等级奖励没有领取", getLevelPrize());
            return;
        }
         levelItem levelConfigItem = loadConfig.GetInstance().getLevelConfigItem(getLevel());
        // Reaching the level's ExpNum only marks the current level's prize as pending; the level
        // rises later in removeLevelPrize. The value is stored in full, so any excess is kept.
        if (value >= levelConfigItem.ExpNum)
        {
            addLevelPrize(getLevel());
            NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.CAN_UPDATE_LEVEL);
        }
        this.infoObj.curExp = value;
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.UPDATE_EXP);
    }

    public float levelProgress
    {
        get
        {
            levelItem levelConfigItem = loadConfig.GetInstance().getLevelConfigItem(getLevel());
            // Percent of the level's ExpNum, e.g. 30 of 120 exp gives 25.
            return this.infoObj.curExp * 1.0f / levelConfigItem.ExpNum * 100;
        }
    }
    //增加等级奖励
    public void addLevelPrize(int level)
    {
        this.infoObj.levelPrize = level;
    }
    //移除等级奖励
    public void removeLevelPrize(int level)
    {
        // Clearing the pending prize then spends one level's ExpNum and raises the level once:
        // level 3 with ExpNum 100 and 130 exp becomes level 4 with 30 exp.
        this.infoObj.levelPrize = -1;
        levelItem levelConfigItem = loadConfig.GetInstance().getLevelConfigItem(getLevel());
        if (infoObj.curExp >= levelConfigItem.ExpNum)
        {
            infoObj.curExp -= levelConfigItem.ExpNum;
            setLevel(getLevel()+1);

        }
    }
    public int getLevelPrize()
    {
        return this.infoObj.levelPrize;
    }

    public double getGold()
    {
        return this.infoObj.gold;
    }

    public void setGold(double value)
    {
        if (value == 0.0f)
        {
            Debug.Log("clear gold");
        }
        // realGoldCb clamps and saves; the UPDATE_GOLD posted here carries no payload, unlike the
        // one from updateGold.
        realGoldCb(value);

        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.UPDATE_GOLD);
    }

    public void realGoldCb(double value)
    {
        this.infoObj.gold = value;
        // Negative gold is clamped to 0, but the OwnGoldAmount check receives the value passed in.
        if (this.infoObj.gold < 0)
        {
            this.infoObj.gold = 0;
        }
        Achievement.Validate(AchievementCondition.OwnGoldAmount, value);
        savePlayerInfo();
    }

    public void updateGold(double value, bool showPrizeAlert = true, Action callback = null)
    {
        // Zero changes nothing and posts nothing.
        if (value == 0)
            return;

        // Spending is recorded as a positive ConsumeCoin amount and is always applied at once,
        // without an alert.
        if (value < 0)
        {
            // 扣除
            showPrizeAlert = false;
            Achievement.Validate(AchievementCondition.ConsumeCoin, -value);
        }

        // Applied at once; the notification carries the signed change.
        if (!showPrizeAlert)
        {
            // 不显示奖励
            realGoldCb(this.infoObj.gold + value);
            NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.UPDATE_GOLD, NotificationCenter.Notification.Create(value, null));
            return;
        }

        if (value < 0)
        {
            // 显示奖励只用与增加
            return;
        }

        // On this path the method itself does not change the stored gold; it shows the gold
        // PrizeAlert with the callback and posts DELAY_UPDATE_GOLD with the amount.
        new PrizeAlert(PrizeAlert.PrizeType.GOLD, value, callback).Show();
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.DELAY_UPDATE_GOLD, NotificationCenter.Notification.Create(value, null));
    }

    public int getDiamond()
    {
        return this.infoObj.diamond;
    }

    public void setDiamond(int value)
    {
        realDiamondCb(value);
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.UPDATE_DIAMOND);
    }
    public void realDiamondCb(int value)
    {
        // Same clamping as gold; every change is saved and reported as diamond_count with the
        // clamped total.
        this.infoObj.diamond = value;
        if (this.infoObj.diamond < 0)
        {
            this.infoObj.diamond = 0;
        }
        savePlayerInfo();
        Dictionary<string, object> baseParam = new Dictionary<string, object>();
        baseParam.Add("diamondNum", infoObj.diamond);
        sdkManager.Instance.reportGameEvent("diamond_count",baseParam);
        
    }
    //重置上次离线时间
    public void resetLastOutlineTime()
    {
        infoObj.lastOutlineTime = System.DateTime.Now;
        savePlayerInfo();
        Debug.Log("saveouttime  "+infoObj.lastOutlineTime);
    }
    //获取离线奖励时间
    public int getOutlinePrizeTime()
    {
        Debug.Log("saveouttime  "+infoObj.lastOutlineTime);
        // Whole seconds since resetLastOutlineTime last ran, truncated by the int cast; both times
        // come from the local clock.
        return ((int)(System.DateTime.Now - infoObj.lastOutlineTime).TotalSeconds);
    }
    //获取上次看视频双倍时间
    public System.DateTime getLastDoubleGoldTime()
    {
        return infoObj.lastDoubleGoldTime;
    }
    //获取上次转盘时间
    public System.DateTime getLastRotateTurntableTime()
    {
        return infoObj.lastRotateTurntableTime;
    }
    //设置本次转盘时间
    public System.DateTime setLastRotateTurntableTime()
    {
        // Stamps the current time and also returns it.
        return infoObj.lastRotateTurntableTime = System.DateTime.Now;
    }
    //获取今天剩余旋转转盘次数
    public int getTodayRemainRotateTurntableTimes()
    {
        return infoObj.todayRemainRotateTurntableTimes;
    }
    //设置今天剩余旋转转盘次数
    public void setTodayRemainRotateTurntableTimes(int times)
    {
        infoObj.todayRemainRotateTurntableTimes = times;
        // Both turntable red-point refreshes fire on every call, even when the count is unchanged.
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.REFRESH_RED_POINT_TURNTABLE);
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.REFRESH_RED_POINT, NotificationCenter.Notification.Create(RedPointCustomTag.TURNTABLE));
    }
    //获取今天看双倍产出视频次数
    public int getTodayWatchDoubleOutputVideoAdTimes()
    {
        return infoObj.todayWatchDoubleOutputVideoAdCount;
    }
    //设置今天看双倍产出视频次数
    public void setTodayWatchDoubleOutputVideoAdTimes(int times)
    {
        infoObj.todayWatchDoubleOutputVideoAdCount = times;
    }
    //设置本次看视频双倍时间
    public void setLastDoubleGoldTime()
    {
        infoObj.lastDoubleGoldTime = System.DateTime.Now;
        // Recomputes the duration, since the account age may have crossed the first-period
        // threshold.
        updateDoubleGoldCb();
    }
    public int getDoubleGoldTimeDuration()
    {
        return doubleGoldTimeDuration;
    }
    //更新钻石数量
    public void updateDiamond(int value, bool showPrizeAlert = true, Action callback = null)
    {
        // Mirrors updateGold: zero is ignored, negative amounts skip the alert and apply at once,
        // and only positive amounts go through the DIAMOND PrizeAlert.
        if (value == 0)
        {
            return;
        }
        if (value < 0)
        {
            showPrizeAlert = false;
        }
        if (!showPrizeAlert)
        {
            //不弹出提示框
            realDiamondCb(this.infoObj.diamond + value);
            NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.UPDATE_DIAMOND, NotificationCenter.Notification.Create(value));
            return;
        }
        if (value < 0)
        {
            //显示弹出先必须为加操作
            return;
        }

        new PrizeAlert(PrizeAlert.PrizeType.DIAMOND, value, callback).Show();
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.DELAY_UPDATE_DIAMOND, NotificationCenter.Notification.Create(value));
    }
    //消费钻石
    public bool consumeDiamond(int need)
    {
        // Too few diamonds shows DiamondAlertBox with an empty callback and leaves the balance
        // untouched; otherwise the cost is taken through updateDiamond as a negative change, so no
        // alert appears.
        if (getDiamond() < need)
        {
            new DiamondAlertBox(() => { }).Show();
            return false;
        }

        updateDiamond(-need);
        return true;
    }
    //获取上次点击时间
    public DateTime getLastClickTime()
    {
        // lastClickTime is kept only in memory and starts at construction time.
        return lastClickTime;
    }
    //更新双倍回调
    private void updateDoubleGoldCb()
    {
        // Accounts older than firstDoubleGoldTime seconds get the other duration; newer ones get
        // the first-period duration.
        if ((System.DateTime.Now - infoObj.newPlayerTime).TotalSeconds > Common.commonNum.firstDoubleGoldTime)
        {
            doubleGoldTimeDuration = Common.commonNum.otherDoubleGoldTimeDuration;
        }
        else
        {
            doubleGoldTimeDuration = Common.commonNum.firstDoubleGoldTimeDuration;
        }
    }

    public int getChapterCurSectionId(int chapterId)
    {
        // Example with max chapter 3 and max section 304: chapter 4 gives 401, chapter 3 gives
        // 304, chapter 2 gives 210.
        if (chapterId > getMaxChapterId())
        {
            // 该章节未开启,返回该章节首节
            return chapterId * 100 + 1;
        }
        else if (chapterId == getMaxChapterId())
        {
            // 该章节为已到达的最大章节，返回已到达的最大节
            return getMaxSectionId();
        }

        // 该章节已打过,返回章节最后一节
        return getCurChapterMaxSectioId(chapterId);
    }

    //保存玩家成就到本地
    private void savePlayerAchievement()
    {
        // Save runs on the achievement object before serialization, so anything it updates is
        // written into the JSON.
        achievementObj.Save();
        
        string resultStr = JsonConvert.SerializeObject(achievementObj);
        Debug.Log("save player achievement data =>:" + resultStr);
        PlayerPrefs.SetString("achievementStr", resultStr);

    }

    //从本地获取玩家成就
    private bool getPlayerAchievement()
    {

        string resultStr = PlayerPrefs.GetString("achievementStr");
        if (!string.IsNullOrEmpty(resultStr))
        {
            Debug.Log("load player achievement data =>:" + resultStr);
            achievementObj = JsonConvert.DeserializeObject<PlayerAchievement>(resultStr);
            // A deserialized null is replaced by a fresh object and written back; the method still
            // reports success, so the other objects keep their saved data.
            if(achievementObj == null)
            {
                // 加载损坏
                achievementObj = new PlayerAchievement();
                savePlayerAchievement();
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    public PlayerAchievement Achievement
    { get { return achievementObj; } }

    //保存章节信息到本地
    private void savePlayerChapter()
    {
        string resultStr = JsonConvert.SerializeObject(chapterObj);
        PlayerPrefs.SetString("chapterStr", resultStr);
    }

    //从本地获取玩家章节信息
    private bool getPlayerChapter()
    {

        string resultStr = PlayerPrefs.GetString("chapterStr");
        // Same empty-string rule as the other keys; the deserialized object is used as is.
        if (resultStr != "")
        {
            Debug.Log(resultStr);
            this.chapterObj = JsonConvert.DeserializeObject<playerChapter>(resultStr);
        }
        else
        {
            return false;
        }
        return true;
    }

    //获取章节参数对象
    public parameterObj getChapterObj(int chapterId)
    {
        return chapterObj.getChapterObj(chapterId);
    }

    //获取当前章节灾难等级
    public int getChapterDisasterLevel(int chapterId)
    {
        // The local shadows the chapterObj field; a chapter with no property object reports level
        // 0, otherwise parameter3Num is returned.
        parameterObj chapterObj = getChapterObj(chapterId);
        if (chapterObj == null)
        {
            return 0;
        }
        return chapterObj.parameter3Num;
    }

    public int GetCurrentDisasterId()
    {
        int secionId = getCurSectionId();
        // Reads the DisasterId from the current section's config row.
        return loadConfig.GetInstance().getSectionConfigItem(secionId).DisasterId;
    }

    //升级章节中某个等级
    public bool upPropertyLevel(int chapterId, int propertyId)
    {
        // The cost is read before the level rises and taken only once the chapter object confirms
        // the upgrade, so a refused upgrade keeps the gold.
        int consume = getParameterComsume(propertyId);
        if (getGold() < consume)
        {
            return false;
        }

        if (chapterObj.upPropertyLevel(chapterId, propertyId))
        {
            // Gold is taken through updateGold with a negative value, which also records
            // ConsumeCoin; the cost was cached for the current chapter by updateParameterCb,
            // whatever chapterId is passed.
            updateGold(-consume);
            updateParameterCb();
            savePlayerChapter();
            NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.UPGRADE_PROPERTY_LEVEL, NotificationCenter.Notification.Create(propertyId));
            // The property id is cast directly to AchievementCondition, so the enum's numeric
            // values decide which condition this checks; the Count conditions are chosen
            // explicitly below.
            Achievement.Validate((AchievementCondition)propertyId);
            if (propertyId == 1)
                Achievement.Validate(AchievementCondition.UpgradeProperty1Count);
            else if(propertyId == 2)
                Achievement.Validate(AchievementCondition.UpgradeProperty2Count);
            else if (propertyId == 3)
                Achievement.Validate(AchievementCondition.UpgradeProperty3Count);
            else if (propertyId == 4)
                Achievement.Validate(AchievementCondition.UpgradeProperty4Count);
            else if (propertyId == 5)
                Achievement.Validate(AchievementCondition.UpgradeProperty5Count);
            else if (propertyId == 6)
                Achievement.Validate(AchievementCondition.UpgradeProperty6Count);

            Dictionary<string, object> baseParam = new Dictionary<string, object>();
            // The event key embeds the property id, e.g. propertyId_2, with its new level from the
            // refreshed cache.
            baseParam.Add("propertyId_" + propertyId.ToString(), getParameterLevel(propertyId));
            sdkManager.Instance.reportGameEvent("property_up",baseParam);
            return true;
        }
        return false;
    }
    //刷新属性相关信息
    void updateParameterCb()
    {
        // A chapter with no saved property object gets one added first; the local variable shadows
        // the field, hence this.chapterObj.
        int chapterId = getCurChapterId();
        parameterObj chapterObj = getChapterObj(chapterId);
        if (chapterObj == null)
        {
            this.chapterObj.addChapterObj(chapterId);
            chapterObj = getChapterObj(chapterId);
        }
        // Each property's stored level number selects its config row, whose level, cost and value
        // are cached; the same steps repeat for properties 1 to 6.
        propertyItem item1 = loadConfig.GetInstance().getPropertyConfigItem(chapterId, 1, chapterObj.parameter1Num);
        parameter1Level = item1.PropertyLevel;
        parameter1Consume = item1.PropertyConsume;
        parameter1Value = item1.PropertyValue;

        propertyItem item2 = loadConfig.GetInstance().getPropertyConfigItem(chapterId, 2, chapterObj.parameter2Num);
        parameter2Level = item2.PropertyLevel;
        parameter2Consume = item2.PropertyConsume;
        parameter2Value = item2.PropertyValue;


        propertyItem item3 = loadConfig.GetInstance().getPropertyConfigItem(chapterId, 3, chapterObj.parameter3Num);
        parameter3Level = item3.PropertyLevel;
        parameter3Consume = item3.PropertyConsume;
        parameter3Value = item3.PropertyValue;


       

        propertyItem item4 = loadConfig.GetInstance().getPropertyConfigItem(chapterId, 4, chapterObj.parameter4Num);
        parameter4Level = item4.PropertyLevel;
        parameter4Consume = item4.PropertyConsume;
        parameter4Value = item4.PropertyValue;

        
        propertyItem item5 = loadConfig.GetInstance().getPropertyConfigItem(chapterId, 5, chapterObj.parameter5Num);
        parameter5Level = item5.PropertyLevel;
        parameter5Consume = item5.PropertyConsume;
        parameter5Value = item5.PropertyValue;



        propertyItem item6 = loadConfig.GetInstance().getPropertyConfigItem(chapterId, 6, chapterObj.parameter6Num);
        parameter6Level = item6.PropertyLevel;
        parameter6Consume = item6.PropertyConsume;
        parameter6Value = item6.PropertyValue;
        // Posted after all six are cached, carrying the chapter's property object.
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.UPDATE_PROPERTY, NotificationCenter.Notification.Create(chapterObj));
    }

    public int getParameterLevel(int propertyId)
    {
        // Ids 1 to 6 map to the cached triples; any other id gives 0, here and in the cost and
        // value lookups below.
        if (propertyId == 1)
        {
            return parameter1Level;
        }
        else if (propertyId == 2)
        {
            return parameter2Level;
        }
        else if (propertyId == 3)
        {
            return parameter3Level;
        }
        else if (propertyId == 4)
        {
            return parameter4Level;
        }
        else if (propertyId == 5)
        {
            return parameter5Level;
        }
        else if (propertyId == 6)
        {
            return parameter6Level;
        }
        return 0;
    }
    public int getParameterComsume(int propertyId)
    {
        if (propertyId == 1)
        {
            return parameter1Consume;
        }
        else if (propertyId == 2)
        {
            return parameter2Consume;
        }
        else if (propertyId == 3)
        {
            return parameter3Consume;
        }
        else if (propertyId == 4)
        {
            return parameter4Consume;
        }
        else if (propertyId == 5)
        {
            return parameter5Consume;
        }
        else if (propertyId == 6)
        {
            return parameter6Consume;
        }
        return 0;
    }
    public float getParameterValue(int propertyId)
    {
        if (propertyId == 1)
        {
            return parameter1Value;
        }
        else if (propertyId == 2)
        {
            return parameter2Value;
        }
        else if (propertyId == 3)
        {
            return parameter3Value;
        }
        else if (propertyId == 4)
        {
            return parameter4Value;
        }
        else if (propertyId == 5)
        {
            return parameter5Value;
        }
        else if (propertyId == 6)
        {
            return parameter6Value;
        }
        return 0;
    }
    //保存房屋信息到本地
    private void savePlayerHouse()
    {
        string resultStr = JsonConvert.SerializeObject(houseObj);
        PlayerPrefs.SetString("houseStr", resultStr);
    }

    //从本地获取玩家房屋信息
    private bool getPlayerHouse()
    {

        string resultStr = PlayerPrefs.GetString("houseStr");
        if (resultStr != "")
        {
            Debug.Log(resultStr);
            this.houseObj = JsonConvert.DeserializeObject<playerHouse>(resultStr);
        }
        else
        {
            return false;
        }
        return true;
    }

    //添加房屋对象
    public bool addHouseObj(int houseSecionId, float[] houseHpArr, float[] adornHpArr, bool[] adornDestructArr)
    {
        // Caches are refreshed and the houses saved only when playerHouse accepts the record.
        if (houseObj.addHouseObj(houseSecionId, houseHpArr, adornHpArr, adornDestructArr))
        {
            updateHouseStatus();
            savePlayerHouse();
            return true;
        }
        return false;
    }

    public parameterHouse getHouse(int houseSecionId)
    {
        return houseObj.getHouseObj(houseSecionId);
    }

    //当前章节是否被摧毁
    public bool isCurrentChapterDestroyed()
    {
        return isChapterDestroyed(getCurChapterId());
    }

    // 该章节是否被毁灭
    public bool isChapterDestroyed(int chapterId)
    {
        // A chapter counts as destroyed only when every one of its sections has current HP of 0 or
        // less; a section without a record reports its full config HP.
        int chapterCount = getChapterTotalSectionCount(chapterId);
        for(int i = 0;i< chapterCount; ++i)
        {
            if (getSectionCurHp(chapterId * 100 + i + 1) > 0)
            {
                return false;
            }
        }
        return true;
    }

    public bool isCurrentSectionDestroyed()
    {
        return getSectionCurHp(getCurSectionId()) <= 0;
    }

    public float getChapterCurHp(int houseChapterId)
    {
        // Sums current HP over sections chapterId * 100 + 1 through + count, e.g. 301 to 310.
        float totalHp = 0.0f;
        int chapterCount = getChapterTotalSectionCount(houseChapterId);
        for (int i = 0; i < chapterCount; ++i)
        {
            totalHp += getSectionCurHp(houseChapterId * 100 + i + 1);
        }

        return totalHp;
    }

    public float getChapterTotalHp(int chapterId)
    {
        float chapterTotalHp = 0.0f;
        int chapterCount = getChapterTotalSectionCount(chapterId);
        for (int i = 0; i < chapterCount; ++i)
        {
            chapterTotalHp += getSectionTotalHp(chapterId * 100 + i + 1);
        }
        return chapterTotalHp;
    }

    public float getSectionCurHp(int houseSecionId)
    {
        // No house record means the section was never damaged, so its full config TotalHp is
        // returned; otherwise the stored per-house HP values are summed.
        parameterHouse h = getHouse(houseSecionId);
        if(h == null)
        {
            return getSectionTotalHp(houseSecionId);
        }

        float sectionCurHp = 0.0f;

        foreach( float f in h.houseHpArr)
        {
            sectionCurHp += f;
        }
        return sectionCurHp;
    }

    public float getSectionTotalHp(int sectionId)
    {
        return loadConfig.GetInstance().getSectionConfigItem(sectionId).TotalHp;
    }
    //根据当前关卡Id更新房屋状态
    public void updateHouseStatus()
    {
        // Array fields are assigned by reference, so the cached HP arrays are the house record's
        // own arrays.
        parameterHouse h = getHouse(getCurSectionId());
        if (h != null)
        {
            houseHpArr = h.houseHpArr;
            adornHpArr = h.adornHpArr;
            sectionItem sectionConfigItem = loadConfig.GetInstance().getSectionConfigItem(getCurSectionId());
            adornItem adornConfigItem = loadConfig.GetInstance().getAdornConfigItem(sectionConfigItem.AdornResId);

            List<bool> destructArr = new List<bool>();
            int maxLength = 0;
            for(int i = 0; i < h.adornDestructArr.Length; ++i)
            {
                destructArr.Add(h.adornDestructArr[i]);
                maxLength += 1;
               
            }
          
            // Destruction flags are padded with false up to the config's adornment count: 2 stored
            // flags and 4 adornments give [a, b, false, false]; longer stored arrays are kept
            // whole.
            for (int i = maxLength; i < adornConfigItem.AdornHpArr.Length; ++i)
            {
                destructArr.Add(false);
            }

            adornDestructArr = destructArr.ToArray();       
            NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.REFRESH_RED_POINT, NotificationCenter.Notification.Create(RedPointCustomTag.ADORNMENT));
        }
        else
        {
            // Without a record all three caches are null, so callers such as
            // getAdornDestructStatus need a record for the current section.
            houseHpArr = null;
            adornHpArr = null;
            adornDestructArr = null;
        }
    }

    public float[] getHouseHpArr()
    {
        return houseHpArr;
    }
    //获取当期关卡房屋血量进度
    public float getSectionHpProgress(int sectionId)
    {
        float curHp = getSectionCurHp(sectionId);
        float totalHp = getSectionTotalHp(sectionId);
        // Fraction of config HP left, e.g. 300 of 1200 gives 0.25; a section without a record
        // gives 1.
        return curHp / totalHp;
    }

    public bool updateHouseHpArr(int houseSecionId, float[] houseHpArr)
    {
        float originalProgress = getSectionHpProgress(houseSecionId);
        if (houseObj.updateHouseHpArr(houseSecionId, houseHpArr))
        {
            float currentProgress = getSectionHpProgress(houseSecionId);
            // The progress event fires only on a drop of at least one percentage point: 0.50 to
            // 0.48 reports, 0.500 to 0.495 does not.
            if((originalProgress - currentProgress) * 100 >= 1)
            {
                Dictionary<string, object> baseParam = new Dictionary<string, object>();
                baseParam.Add("chapterId_" + houseSecionId.ToString(), currentProgress);
                sdkManager.Instance.reportGameEvent("chapter_progres", baseParam);
            }
            updateHouseStatus();
            savePlayerHouse();
            // Runs after the save and checks the current section, not houseSecionId.
            checkTotalHpDestroyStatus();
            NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.UPDATE_HOUSEHP);
            return true;
        }
        return false;
    }

    public float[] getAdornHpArr()
    {
        return adornHpArr;
    }
    /// <summary>
    /// houseChapterId is passed to playerHouse as the record key; success refreshes caches and
    /// saves, but no destruction check runs here.
    /// </summary>
    public bool updateAdornHpArr(int houseChapterId, float[] adornHpArr)
    {
        if (houseObj.updateAdornHpArr(houseChapterId, adornHpArr))
        {
            updateHouseStatus();
            savePlayerHouse();
            return true;
        }
        
        return false;
    }
    //检测当前节房屋总血量是否为0
    void checkTotalHpDestroyStatus()
    {
        Debug.Log("状态改变");
        int sectionId = getCurSectionId();
        // At 0 HP or less the section is marked destroyed, PassSection is checked with its id and
        // CHAPTER_DESTROYED is posted with it.
        if (getSectionCurHp(sectionId)<=0)
        {
            Debug.Log("毁灭状态");
            updateHouseDestroyStatus(sectionId);
            Achievement.Validate(AchievementCondition.PassSection, sectionId);
            NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.CHAPTER_DESTROYED, NotificationCenter.Notification.Create(sectionId));
        }
    }

    public bool[] getAdornDestructArr()
    {
        return adornDestructArr;
    }
    public bool updateAdornDestructArr(int houseChapterId, bool[] adornDestructArr)
    {
        if (houseObj.updateAdornDestructArr(houseChapterId, adornDestructArr))
        {
            updateHouseStatus();
            savePlayerHouse();
            return true;
        }
        return false;
    }
    //根据装饰栏位置查看该装饰栏摧毁状态
    public bool getAdornDestructStatus(int index)
    {
        // Indexing throws when the cache is null (no house record) or the index is past the padded
        // array.
        return adornDestructArr[index];
    }

    //更新房屋摧毁状态
    public void updateHouseDestroyStatus(int houseSectionId)
    {
        // The flag is only ever set to true from this class.
        houseObj.updateDestroyStatus(houseSectionId, true);
    }

    //更新房屋时间
    public void updateHouseLastResetTime(int houseSectionId)
    {
        houseObj.updateLastResetTime(houseSectionId);
    }

    public bool getChapterDestroyStatus(int houseSecionId)
    {
        parameterHouse h = getHouse(houseSecionId);
        // Sections without a record count as not destroyed.
        return h != null && h.destroyStatus;
    }

    public System.DateTime getHouseLastResetTime(int houseSecionId)
    {
        parameterHouse h = getHouse(houseSecionId);
        if(h!= null)
        {
            return h.lastResetTime;
        }
        // default(DateTime) equals DateTime.MinValue, which getChapterIsCanEnter treats as never
        // reset.
        return default(System.DateTime);
    }

    //章节是未过24点
    public bool getChapterIsCanEnter(int houseSecionId)
    {
        if (getChapterDestroyStatus(houseSecionId) == false)
        {
            return false;
        }

        System.DateTime lastResetTime = getHouseLastResetTime(houseSecionId);
        // True for a destroyed section whose reset time is unset or falls on a different calendar
        // date: reset at 23:50 and checked at 00:10 the next day gives true, checked at 23:59 the
        // same day gives false.
        if ((lastResetTime.Equals(System.DateTime.MinValue) == true) || ((System.DateTime.Now.Year != lastResetTime.Year) || (System.DateTime.Now.Month != lastResetTime.Month) || (System.DateTime.Now.Day != lastResetTime.Day)))
        {
            return true;
        }
        return false;
    }
}

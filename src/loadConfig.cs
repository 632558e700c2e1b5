/*
 * A lazily created singleton that reads each game table from JSON text assets under Resources/Data
 * with Newtonsoft.Json and serves lookups. Every table loads in the constructor on the first
 * GetInstance call. The property and amond prize tables are per chapter: they start at chapter 1
 * and are replaced wholesale by the changeChapter methods. Lookups scan arrays linearly and return
 * the first match, or the item type's default when none matches. That default is null for a class
 * and a zeroed value for a struct.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class loadConfig
{
    private static loadConfig _instance;
    public levelItem[] levelConfig;
    public sectionItem[] sectionConfig;
    public houseItem[] houseConfig;

    public propertyItem[] propertyConfig;

    public disasterItem[] disasterConfig;

    public adornItem[] adornConfig;

    public BuffConfigItem[] buffConfig;

    public PrizeConfigItem[] prizeConfig;

    public AmondPrizeConfigItem[] amondPrizeConfig;

    public AchievementConfigItem[] achievementConfig;
    
    public AchievementConfigItem[] achievementConfig2;
    /// <summary>
    /// Private, so the only instance comes from GetInstance. Loading achievements also sets
    /// PlayerAchievement.MAX_ACHIEVEMENT_COUNT as a side effect.
    /// </summary>
    private loadConfig()
    {
        this.initLevelConfig();
        this.initSectionConfig();
        this.initHouseConfig();
        this.initPropertyConfig();
        this.initDisasterConfig();
        this.initAdornConfig();
        this.initBuffConfig();
        this.initPrizeConfig();
        initAmondPrizeConfig();
        initAchievementConfig();
    }

    public static loadConfig GetInstance()
    {
        if (_instance == null)
        {
            // If any table fails to load, the constructor throws, _instance stays null, and the
            // next call retries every load.
            _instance = new loadConfig();
        }

        return _instance;
    }

    private void initLevelConfig()
    {
        // Resources.Load returns null for a missing asset, and reading .text then throws; the same
        // holds for every loader below.
        TextAsset textAsset = Resources.Load<TextAsset>("Data/levelConfig");
        this.levelConfig = JsonConvert.DeserializeObject<List<levelItem>>(textAsset.text).ToArray();
    }

    public levelItem[] getLevelConfig()
    {
        return this.levelConfig;
    }

    public levelItem getLevelConfigItem(int level)
    {
        foreach (var item in this.levelConfig)
        {
            if (item.LevelId == level)
            {
                return item;
            }
        }

        return default;
    }

    public int getLevelUpPrize()
    {
        foreach (var item in this.levelConfig)
        {
            // Uses the player's current level, and gives 0 when no row has that LevelId.
            if (item.LevelId == Player.GetInstance().getLevel())
            {
                return item.RewardsNum;
            }
        }

        return 0;
    }

    private void initSectionConfig()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Data/sectionConfig");
        this.sectionConfig = JsonConvert.DeserializeObject<List<sectionItem>>(textAsset.text).ToArray();
    }

    public sectionItem[] getSectionConfig()
    {
        return this.sectionConfig;
    }

    public sectionItem getSectionConfigItem(int sectionId)
    {
        foreach (var item in this.sectionConfig)
        {
            if (item.SectionId == sectionId)
            {
                return item;
            }
        }
        // Only this lookup logs a miss; the caller still receives the default value.
        Debug.LogError("section config not found:"+sectionId);
        return default;
    }

    public Vector3 getSectionCameraPosition(int sectionId)
    {
        var item = this.getSectionConfigItem(sectionId);
        // CameraPos, and CameraRotate below, must hold at least three values, or indexing throws.
        return new Vector3(item.CameraPos[0], item.CameraPos[1], item.CameraPos[2]);
    }

    public Vector3 getSectionCameraRotation(int sectionId)
    {
        var item = this.getSectionConfigItem(sectionId);
        return new Vector3(item.CameraRotate[0], item.CameraRotate[1], item.CameraRotate[2]);
    }

    private void initHouseConfig()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Data/houseConfig");
        this.houseConfig = JsonConvert.DeserializeObject<List<houseItem>>(textAsset.text).ToArray();
    }

    public houseItem getHouseConfigItem(int houseId)
    {
        foreach (var item in this.houseConfig)
        {
            if (item.HouseId == houseId)
            {
                return item;
            }
        }

        return default;
    }

    public void changeChapterPropertyConfig(int chapterId)
    {
        this.initPropertyConfig(chapterId);
    }

    private void initPropertyConfig(int chapterId = 1)
    {
        Debug.Log("调整能力配置表  "+chapterId);
        // The chapter number is appended to the asset name, so chapter 3 reads
        // Data/propertyConfig3 and replaces the whole previous table.
        TextAsset textAsset = Resources.Load<TextAsset>("Data/propertyConfig"+chapterId);
        this.propertyConfig = JsonConvert.DeserializeObject<List<propertyItem>>(textAsset.text).ToArray();
    }

    /// <summary>
    /// Returns the row matching chapter, property and level exactly. Failing that, it returns the
    /// last row in file order for that chapter and property. With rows for levels 1 to 10 in order,
    /// a request for level 12 gets the level 10 row. It returns default only when the pair is
    /// absent.
    /// </summary>
    public propertyItem getPropertyConfigItem(int chapterId, int propertyId, int propertyLevel)
    {
        propertyItem lastMatch = default;
        bool found = false;
        foreach (var item in this.propertyConfig)
        {
            if (item.SectionId == chapterId && item.PropertyId == propertyId)
            {
                lastMatch = item;
                found = true;
                if (item.PropertyLevel == propertyLevel)
                {
                    return item;
                }
            }
        }
        if(found)
        {
            return lastMatch;
        }
        return default;
    }

    private void initDisasterConfig()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Data/disasterConfig");
        this.disasterConfig = JsonConvert.DeserializeObject<List<disasterItem>>(textAsset.text).ToArray();
    }

    public disasterItem getDisasterConfigItem(int disasterId)
    {
        foreach (var item in this.disasterConfig)
        {
            if (item.DisasterId == disasterId)
            {
                return item;
            }
        }

        return default;
    }

    public string[] getCurLevelDisasterResConfig(int disasterId, int level)
    {
        var item = this.getDisasterConfigItem(disasterId);
        // Default resources are always included, plus DisasterResArr[i] for each threshold at or
        // below level. With thresholds [3, 6, 9] at level 7, the first two are added.
        // DisasterResArr must be at least as long as DisasterLevelArr.
        List<string> returnArr = new List<string>(item.DisasterDefaultResArr);
        for (int i = 0; i < item.DisasterLevelArr.Length; i++)
        {
            if (item.DisasterLevelArr[i] <= level)
            {
                returnArr.Add(item.DisasterResArr[i]);
            }
        }

        return returnArr.ToArray();
    }

    public float getCurLevelDisasterProgress(int disasterId, int level)
    {
        var item = this.getDisasterConfigItem(disasterId);
        for (int i = 0; i < item.DisasterLevelArr.Length; i++)
        {
            // Picks the first threshold at or above level and measures level between the previous
            // threshold (0 for the first) and it. With [5, 10] and level 7: (7 - 5) / (10 - 5) =
            // 0.4. Level 10 gives 1, and levels past the last threshold fall through to 0.
            if (level <= item.DisasterLevelArr[i])
            {
                int valueHead = 0;
                if (i != 0)
                {
                    valueHead = item.DisasterLevelArr[i - 1];
                }

                // Levels 1 and 2 bypass the formula and return fixed values whenever some
                // threshold is at or above them.
                if (level == 1)
                {
                    return 0;
                }
                else if (level == 2)
                {
                    return 0.5f;
                }
                return ((level - valueHead) / (float) (item.DisasterLevelArr[i] - valueHead));
            }
        }

        return 0f;
    }

    public string getCurLevelDisasterNextRes(int disasterId, int level)
    {
        var item = this.getDisasterConfigItem(disasterId);
        for (int i = 0; i < item.DisasterLevelArr.Length; i++)
        {
            // Returns the icon of the first threshold at or above level, or null past the last
            // threshold.
            if (level <= item.DisasterLevelArr[i])
            {
                return item.DisasterIconArr[i];
            }
        }

        return null;
    }

    public string[] getCurDisasterIconRes(int disasterId)
    {
        var item = this.getDisasterConfigItem(disasterId);
        return item.DisasterIconRes;
    }

    private void initAdornConfig()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Data/adornConfig");
        this.adornConfig = JsonConvert.DeserializeObject<List<adornItem>>(textAsset.text).ToArray();
    }

    public adornItem getAdornConfigItem(int adornId)
    {
        foreach (var item in this.adornConfig)
        {
            if (item.AdornId == adornId)
            {
                return item;
            }
        }

        return default;
    }

    private void initBuffConfig()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Data/buffConfig");
        this.buffConfig = JsonConvert.DeserializeObject<List<BuffConfigItem>>(textAsset.text).ToArray();
    }

    public BuffConfigItem GetBuffConfigItem(int buffId)
    {
        foreach (var item in this.buffConfig)
        {
            if (item.BuffId == buffId)
            {
                return item;
            }
        }

        return default;
    }


    private void initPrizeConfig()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Data/prizeConfig");
        this.prizeConfig = JsonConvert.DeserializeObject<List<PrizeConfigItem>>(textAsset.text).ToArray();
    }

    public PrizeConfigItem GetPrizeConfigItem(int prizeId)
    {
        foreach (var item in this.prizeConfig)
        {
            if (item.PrizeId == prizeId)
            {
                return item;
            }
        }

        return default;
    }


    public void changeChapterAmondPrizeConfig(int chapterId)
    {
        this.initAmondPrizeConfig(chapterId);
    }
    private void initAmondPrizeConfig(int chapterId = 1)
    {
        // Same per-chapter naming as the property table, for example Data/amondPrizeConfig2.
        TextAsset textAsset = Resources.Load<TextAsset>("Data/amondPrizeConfig"+chapterId);
        this.amondPrizeConfig = JsonConvert.DeserializeObject<List<AmondPrizeConfigItem>>(textAsset.text).ToArray();
    }

    public AmondPrizeConfigItem GetAmondPrizeConfigItem(int level)
    {
        foreach (var item in this.amondPrizeConfig)
        {
            if (item.Level == level)
            {
                return item;
            }
        }

        return default;
    }

    private void initAchievementConfig()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Data/achievementConfig");
        this.achievementConfig = JsonConvert.DeserializeObject<List<AchievementConfigItem>>(textAsset.text).ToArray();
        
        textAsset = Resources.Load<TextAsset>("Data/achievementConfig2");
        this.achievementConfig2 = JsonConvert.DeserializeObject<List<AchievementConfigItem>>(textAsset.text).ToArray();

        // The count comes from the first achievement table only, even though
        // GetAchievementConfigItem serves achievementConfig2 outside chapter 1.
        PlayerAchievement.MAX_ACHIEVEMENT_COUNT = this.achievementConfig.Length;
    }

    public AchievementConfigItem GetAchievementConfigItem(int id)
    {
        AchievementConfigItem[] list;
        // Chapter 1 uses the first achievement table, and every other chapter uses the second.
        if (Player.GetInstance().getCurChapterId() == 1)
        {
            list = this.achievementConfig;
        }
        else
        {
            list = this.achievementConfig2;
        }
        
        foreach (var item in list)
        {
            if (item.AchievementId == id)
            {
                return item;
            }
        }

        return default;
    }
    
    public int GetPassChapterPrize(int chapter)
    {
        // Chapter rewards are fixed here rather than read from a table; unknown chapters get 0.
        switch (chapter)
        {
            case 1:
                return 5000;
            case 2:
                return 10000;
            case 3:
                return 20000;
            case 4:
                return 50000;
            default:
                return 0;
        }
    }

    public string GetDisasterCoinIcon(int disasterId)
    {
        // These four getters each read a fixed slot of DisasterIconRes, 0 through 3, so that array
        // needs at least four entries.
        var item = this.getDisasterConfigItem(disasterId);
        return item.DisasterIconRes[0];
    }
    
    public string GetTransitionDisasterCoinIcon(int disasterId)
    {
        var item = this.getDisasterConfigItem(disasterId);
        return item.DisasterIconRes[1];
    }
    
    public string GetDisasterCoinPrefab(int disasterId)
    {
        var item = this.getDisasterConfigItem(disasterId);
        return item.DisasterIconRes[2];
    }
    
    public string GetDisasterCoinEffectPrefab(int disasterId)
    {
        var item = this.getDisasterConfigItem(disasterId);
        return item.DisasterIconRes[3];
    }
}

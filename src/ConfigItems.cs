/// <summary>
/// Rows of the config tables in Resources/Data, read by loadConfig with Newtonsoft; the field
/// names are the JSON keys.
/// </summary>
public class levelItem
{
    /// <summary>
    /// With Newtonsoft's default settings, a key that a row lacks leaves its field at 0, null or
    /// false, and a key with no matching field is ignored, so renaming a field stops it being
    /// filled.
    /// </summary>
    public int LevelId;
    public int ExpNum;
    public int RewardsNum;
}

public class sectionItem
{
    public int SectionId;
    public int ChapterId;
    /// <summary>
    /// The values line up with E_ATTACKTYPE and DisasterTypeEnum, which define 1 to 4 and 6 but not
    /// 5.
    /// </summary>
    public int DisasterId;
    public int AdornResId;
    public string SectionResId;
    public string HouseResId;
    public string OpenAnimation;
    public string GoldHouseRes;
    public int GoldPrizeTime;
    public float HeroHp;
    public string DefendRes;
    public float TotalHp;
    public float[] CameraPos;
    public float[] CameraRotate;
}

public class houseItem
{
    public int HouseId;
    public float[] HouseHpArr;
    public float[] HouseHpScaleArr;
    public string[] HouseStatusArr;
    public string[] HouseFireResArr;
    public int[][] HousePersonArr;
}

/// <summary>
/// SectionId holds the chapter id.
/// </summary>
public class propertyItem
{
    public int SectionId;
    /// <summary>
    /// Ids 1 to 3 match PropertyItem and 4 to 6 the Attribute constants;
    /// AchievementCondition.UpgradeProperty1 to 6 use the same numbers.
    /// </summary>
    public int PropertyId;
    public int PropertyLevel;
    public int PropertyConsume;
    public float PropertyValue;
}

public class disasterItem
{
    public int DisasterId;
    public string DisasterName;
    public string[] DisasterDefaultResArr;
    public int[] DisasterLevelArr;
    public string[] DisasterResArr;
    public string[] DisasterIconArr;
    public string[] DisasterIconRes;
}

public class adornItem
{
    public int AdornId;
    public string AdornRes;
    public string[] AdornTagArr;
    public int[] AdornIdArr;
    public int[][] AdornSortArr;
    public float[] AdornHpArr;
    public float[] AdornPriceArr;
    public string[] AdornIconArr;
    public string[] AdornNameArr;
}

public class BuffConfigItem
{
    public int BuffId;
    /// <summary>
    /// BuffType gives these values names; for example, 2 is Accelerate.
    /// </summary>
    public int Type;
    public float Modulus;
    public int Duration;
    public bool IsModulusAddable;
    public bool IsDurationAddable;
    public string Icon;
}

public class PrizeConfigItem
{
    /// <summary>
    /// PrizeType gives these ids names: 0 means no prize and, for example, 8 is GiveGold.
    /// </summary>
    public int PrizeId;
    public int BuffId;
    public float PrizeGold;
    public int PrizeDiamond;
    public int NeedDiamond;
    public string Ad;
    public string AlertBoxTitle;
    public string AlertBoxContent;
    public string AlertBoxIcon;
    public string AlertBoxButtonCenter;
    public string AlertBoxButtonLeft;
    public string AlertBoxButtonRight;
    public float AlertBoxButtonLeftParameter;
    public float AlertBoxButtonRightParameter;
    public bool IsCloseWithPrize;
}

public class AmondPrizeConfigItem
{
    public int Level;
    public float PrizeNum;
    public float[] OffsetArr;
}

public class AchievementConfigItem
{
    public int AchievementId;
    public int AchievementType;
    /// <summary>
    /// AchievementCondition numbers its members after UpgradeProperty6 implicitly, so 7 is
    /// PlayerLevelUp and 17 is TurnCard, the condition Card.Turn validates; inserting a member
    /// there shifts every later value off the table's numbers.
    /// </summary>
    public int Condition;
    public int ConditionValue;
    public string Description;
    public float PrizeGold;
    public int PrizeDiamond;
}

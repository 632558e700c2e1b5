/// <summary>
/// Guide steps; the value is saved as GuideItem.id in "new_guide". The main guide is the first four.
/// </summary>
public enum GuideType
{
    TouchOutput = 1,
    UpgradeProperty = 2,
    ActivateDoubleGoldBuff = 3,
    PlayerLevelUp = 4,
    DestroyGoldHouse = 5,
    DefeatSuperHero = 6,
    ChangeCamera = 7,
    PlayerLevelUp2 = 8,
    TouchDestroyChapter = 9
}

public enum GuideCondition
{
    TouchOutput = 1,
    UpgradeProperty = 2,
    ActivateDoubleGoldBuff = 3,
    DestroyGoldHouse = 4,
    DefeatSuperHero = 5,
    PlayerLevelUp = 6,
    ChangeCamera = 7
}

/// <summary>
/// The value is buffConfig's Type.
/// </summary>
public enum BuffType
{
    Output = 1,
    Accelerate = 2,
    Exp = 3,
    SuperDisaster = 4
}

public enum DropPrizeType
{
    GOLD = 1,
    DIAMOND = 2
}

/// <summary>
/// The value is a prizeConfig PrizeId; 0 is no prize.
/// </summary>
public enum PrizeType
{
    None = 0,
    DoubleExp = 1,
    DoubleOutput = 2,
    SuperDisaster = 3,
    GiveGold = 8,
    FloatGold = 9,
    FloatExp = 10,
    FloatGold2 = 11,
    FloatDiamond = 12,
    Offline = 13,
    LevelUp = 14
}

public enum CountdownType
{
    TurnCardHide,
    TurnCardShow,
    SuperDisasterVisibleInterval,
    SuperDisasterDuration,
    DisasterPreviewVisibleInterval,
    DisasterPreviewDuration
}

public enum RedPointCustomTag
{
    NONE = 0,
    TURNTABLE,
    ACHIEVEMENT,
    ADORNMENT
}

public enum RedPointAttention
{
    NONE = 0,
    GOLD,
    DIAMOND,
    PROPERTY
}

/// <summary>
/// The value is achievementConfig's Condition; UpgradeProperty1..6 are the property ids.
/// </summary>
public enum AchievementCondition
{
    UpgradeProperty1 = 1,
    UpgradeProperty2 = 2,
    UpgradeProperty3 = 3,
    UpgradeProperty4 = 4,
    UpgradeProperty5 = 5,
    UpgradeProperty6 = 6,
    PlayerLevelUp,
    ActivateDoubleGoldBuff,
    PlayTurntableOrTurnCard,
    DestroyHeroDefend,
    DestroyAdornment,
    OwnGoldAmount,
    PassSection,
    ConsumeCoin,
    DestroyGoldHouseOrHeroDefend,
    TouchOutput,
    TurnCard,
    FloatGold,
    SuperDisaster,
    UpgradeProperty1Count,
    UpgradeProperty2Count,
    UpgradeProperty3Count,
    UpgradeProperty4Count,
    UpgradeProperty5Count,
    UpgradeProperty6Count,
    TouchScenePerson,
    GainShopItemCount,
    PlayerLevelUpCount
}

/// <summary>
/// The value is achievementConfig's AchievementType.
/// </summary>
public enum AchievementType
{
}

/// <summary>
/// The three ability buttons button_p1..p3; the value is the property id.
/// </summary>
public enum PropertyItem
{
    Gold = 1,
    Flood = 2,
    Epplus = 3
}

public enum YYEventId
{
    EnterGame = 1,
    Online = 2,
    Section = 3,
    Guide = 4,
    VideoAdShow = 5,
    VideoAdPlay = 6,
    VideoAdPlayComplete = 7,
    PlayerLevelUp = 8
}

public enum SwitcherState
{
    CLOSE = 0,
    OPEN = 1
}

/// <summary>
/// The value is sectionConfig's DisasterId.
/// </summary>
public enum E_ATTACKTYPE
{
    LIGHTNING = 1,
    VOLCANO = 2,
    WIND = 3,
    METEORITE = 4,
    SURF = 6
}

public enum DisasterTypeEnum
{
    LIGHTNING = 1,
    MAGMA = 2,
    WIND = 3,
    METEORITE = 4,
    SURF = 6
}

public delegate bool AttentionValidator();

public delegate bool GuideValidator();

/// <summary>
/// The totem properties 4..6.
/// </summary>
public static class Attribute
{
    public const int CHAPTER_HERITAGE_ARMORER_PARAM = 4;
    public const int CHAPTER_HERITAGE_SOUL_STONE_COMBINER_PARAM = 5;
    public const int CHAPTER_HERITAGE_WEAPON_MASTER_PARAM = 6;
}

/// <summary>
/// Report sent to the server; the field names are the JSON keys.
/// </summary>
public struct ReportData
{
    public int gameId;
    public string reportId;
    public int level;
    public long registerTime;
    public string userId;
}

namespace Scripts.Game
{
    public enum Parameter
    {
        kPointGainGold = 1
    }
}

namespace Scripts.UI.Views
{
}

namespace Scripts.SoundUnit
{
}

namespace Data
{
}

namespace ScriptsNew.NewHand
{
    /// <summary>
    /// A message from the native side, e.g. {"FunctionName":"onVideoAdClose"}.
    /// </summary>
    public class MessageContent
    {
        public string FunctionName;
    }
}

namespace Scripts.Dafanpai
{
    public class BatchDropPrize
    {
        public DropPrizeType type;
        public long batchId;
    }
}

namespace Scripts.Dafanpai.Config
{
}

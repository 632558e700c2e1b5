/*
 * Holds one achievement's configuration and progress: the condition it tracks, the target value,
 * the running progress as a double, and flags for completion and prize collection.
 */
using Scripts.Utils;
using UnityEngine;

public class AchievementItem
{
    public int id;
    public AchievementType type;
    public AchievementCondition condition;
    public int conditionValue;
    public double currentConditionValue;
    public bool isComplete;
    public bool isPrizeGained;
    
    /// <summary>
    /// Returns true for the nine conditions listed below and false for every other condition.
    /// </summary>
    public bool IsAutoRefresh()
    {
        switch(condition)
        {
            case AchievementCondition.PlayerLevelUp:
            case AchievementCondition.OwnGoldAmount:
            case AchievementCondition.PassSection:
            case AchievementCondition.ConsumeCoin:
            case AchievementCondition.UpgradeProperty1:
            case AchievementCondition.UpgradeProperty2:
            case AchievementCondition.UpgradeProperty3:
            case AchievementCondition.UpgradeProperty4:
            case AchievementCondition.UpgradeProperty5:
                return true;
            default:
                return false;
        }
    }
}

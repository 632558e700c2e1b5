/*
 * Turns a scene tap into a click attack on the main object, then reports it to the guide,
 * achievement and vibration systems.
 */
using Common;
using UnityEngine;

public class layoutController : MonoBehaviour
{
    private GameObject mainObj;

    public void initLayout(GameObject mainObj)
    {
        this.mainObj = mainObj;
    }
    public void onClickCb()
    {
        Debug.Log("点击场景");
        // Taps do nothing before initLayout has supplied mainObj, or while commonNum reports
        // clicks disabled.
        if (commonNum.getClickStatus() && this.mainObj != null)
        {
            this.mainObj.GetComponent<mainController>().clickAttackCb();

            // guide
            GuideManager.Instance.CheckCondition(GuideCondition.TouchOutput, 0, false);

            // achievement
            Player.GetInstance().Achievement.Validate(AchievementCondition.TouchOutput);
            
            // vibration
            VibrationManager.TriggerLightImpact();
        }
    }
}

/*
 * Base for super attacks: after playSuperDisasterCb sets damage and owner, each frame it calls
 * harmAllHouse once per superAttackTime and, after superAttackLiftTime, clears the disaster flag
 * and returns itself to the pool.
 */
using UnityEngine;

public class superAttackBaseController : attackBaseController
{
    private float totalTime;

    [HideInInspector]
    public mainController houseArrObj;

    private float attackTime;

    public void playSuperDisasterCb(mainController houseArrObj, float harm)
    {
        playSpeedUp();
        setHarmNum(harm);
        totalTime = 0;
        attackTime = 0;
        this.houseArrObj = houseArrObj;
    }

    void Update()
    {
        updateAttackStatus();
    }

    public void updateAttackStatus()
    {
        attackTime += Time.deltaTime;
        if (attackTime >= Common.commonNum.superAttackTime)
        {
            // Subtracting keeps the overshoot: a period of 1.0 and a frame ending at 1.03 leaves
            // 0.03, so later hits stay on schedule.
            attackTime -= Common.commonNum.superAttackTime;
            houseArrObj.harmAllHouse();
        }

        totalTime += Time.deltaTime;
        if (totalTime >= Common.commonNum.superAttackLiftTime)
        {
            houseArrObj.disasterStatus = false;
            PoolManager.GetInstance().removePoolObject(gameObject);
        }

    }

}

/*
 * Lava pool that, after playVolcanoLiquidCb sets damage and owner, calls harmSelectHouse once per
 * volcanoLiquidAttackTime and after volcanoLiquidLifeTime clears the disaster flag and destroys
 * itself.
 */
using UnityEngine;

public class volcanoLiquidController : attackBaseController
{
    private float totalTime;
    private mainController houseArrObj;
    private void Awake()
    {
        // The first hit waits a full period from Awake: with a period of 2 and Awake at 10, it
        // comes on the first frame after 12.
        attackTime = Time.time;
    }

    private float attackTime;

    public void playVolcanoLiquidCb(mainController houseArrObj, float harm)
    {
        playSpeedUp();
        setHarmNum(harm);
        this.houseArrObj = houseArrObj;
    }

    void Update()
    {
        if(Time.time>attackTime+ Common.commonNum.volcanoLiquidAttackTime)
        {
            // The check adds the period, so the next hit comes one period after this one.
            attackTime = Time.time;
            houseArrObj.harmSelectHouse();
        }

        totalTime += Time.deltaTime;
        if (totalTime >= Common.commonNum.volcanoLiquidLifeTime)
        {
            houseArrObj.disasterStatus = false;
            Destroy(gameObject);
        }
    }




}

/*
 * Surf attack: play sets damage and animation speed; the surfDown event, if the component is
 * active and enabled, returns it to the pool.
 */
using UnityEngine;

public class surfController : attackBaseController
{
    public void surfDown()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        Debug.Log("海啸落下");
        PoolManager.GetInstance().removePoolObject(gameObject);
    }

    public void playSurfCb(Vector3 downPoint,float harmNum)
    {
        playSpeedUp();
        setHarmNum(harmNum);
    }



}

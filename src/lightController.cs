/*
 * Lightning strike whose position is jittered around the target, with animation events that log
 * the hit and return the object to the pool.
 */
using UnityEngine;

public class lightController : attackBaseController
{
    public void playLightCb(Vector3 downPoint, float harmNum)
    {
        playSpeedUp();
        setHarmNum(harmNum);
        // The x and z offsets are each within 0.3 of the target; y is kept.
        Vector3 targerPoint = new Vector3(downPoint.x + Random.Range(-0.3f, 0.3f), downPoint.y, downPoint.z + Random.Range(-0.3f, 0.3f));
        gameObject.transform.position = targerPoint;
    }


    public void lightningDown()
    {
        // Both events do nothing while the component is inactive or disabled.
        if (!isActiveAndEnabled)
        {
            return;
        }
        Debug.Log("雷暴落下");
    }

    public void playOverCb()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        Debug.Log("移除雷击");
        PoolManager.GetInstance().removePoolObject(gameObject);
    }
}

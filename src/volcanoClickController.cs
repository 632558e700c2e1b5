/*
 * Places a clicked volcano strike at a point with damage set and harm flag on; its down event logs
 * and returns it to the pool.
 */
using UnityEngine;

public class volcanoClickController : attackBaseController
{
    public void volcanoClickDown()
    {
        Debug.Log("点击火山落下");
        PoolManager.GetInstance().removePoolObject(gameObject);
    }

    public void playVolcanoCb(Vector3 pos, float harmNum)
    {
        this.transform.position = pos;
        setHarmNum(harmNum);
        setHarmStatus(true);
    }
}

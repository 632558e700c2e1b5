/*
 * Places a clicked meteorite at a point with its damage set and harm flag on; the end event
 * returns it to the pool and the down event only logs.
 */
using UnityEngine;

public class meteoroliteClickController : attackBaseController
{
    public void meteoroliteClickDown()
    {
        Debug.Log("点击陨石落下");
    }

    public void playMeteoroliteCb(Vector3 pos, float harmNum)
    {
        this.transform.position = pos;
        setHarmNum(harmNum);
        setHarmStatus(true);
    }

    public void playOverCb()
    {
        Debug.Log("移除陨石点击");
        PoolManager.GetInstance().removePoolObject(gameObject);
    }
}

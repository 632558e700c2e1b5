/*
 * Places a clicked lightning strike at a point with its damage set and harm flag on; the end event
 * returns it to the pool and the down event only logs.
 */
using UnityEngine;

public class lightClickController : attackBaseController
{
    public void lightClickDown()
    {
        Debug.Log("点击雷击落下");
    }


    public void playLightCb(Vector3 pos,float harmNum)
    {
        this.transform.position = pos;
        setHarmNum(harmNum);
        setHarmStatus(true);
    }

    public void playOverCb()
    {
        Debug.Log("移除雷击点击");
        PoolManager.GetInstance().removePoolObject(gameObject);
    }

}

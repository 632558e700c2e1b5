/*
 * Places a clicked wind strike at a point with damage set, harm flag on and defend flag cleared;
 * setDefendStatus marks it defended until the next playWindCb, and the end event pools it.
 */
using UnityEngine;

public class windClickController : attackBaseController
{
    private bool isDefend;

    public void setDefendStatus()
    {
        isDefend = true;
    }

    public bool getDefendStatus()
    {
        return isDefend;
    }


    public void windClickDown()
    {
        Debug.Log("点击龙卷风落下");
    }

    public void playWindCb(Vector3 pos,float harmNum)
    {
        isDefend = false;
        this.transform.position = pos;
        setHarmNum(harmNum);
        setHarmStatus(true);
    }

    public void playOverCb()
    {
        Debug.Log("移除龙卷风点击");
        PoolManager.GetInstance().removePoolObject(gameObject);
    }

}

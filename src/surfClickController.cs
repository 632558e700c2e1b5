/*
 * Places a clicked surf strike at a point with damage set, harm flag on and defend flag cleared;
 * setDefendStatus marks it defended until the next playSurfCb, and the end event pools it.
 */
using UnityEngine;

public class surfClickController : attackBaseController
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



    public void surfClickDown()
    {
        Debug.Log("点击海啸落下");
    }

    public void playSurfCb(Vector3 pos,float harmNum)
    {
        isDefend = false;
        this.transform.position = pos;
        setHarmNum(harmNum);
        setHarmStatus(true);
    }

    public void playOverCb()
    {
        Debug.Log("移除海啸点击");
        PoolManager.GetInstance().removePoolObject(gameObject);
    }



}

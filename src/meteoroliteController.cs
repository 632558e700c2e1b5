/*
 * Meteorite that stays hidden from Awake until a playMeteoroliteCb overload sets its damage, shows
 * it and moves it to the landing point; its animation events log the impact and return it to the
 * pool.
 */
using UnityEngine;

public class meteoroliteController : attackBaseController
{
    void Awake()
    {
        this.gameObject.SetActive(false);
    }

    public void meteoroliteDown()
    {
        // Events are ignored while the component is inactive or disabled.
        if (!isActiveAndEnabled)
        {
            return;
        }
        Debug.Log("陨石落下");
    }

    public void playOverCb()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        Debug.Log("移除陨石");
        PoolManager.GetInstance().removePoolObject(gameObject);
    }


    public void playMeteoroliteCb(Vector3 downPoint,float statusSacle,float harmNum)
    {
        playSpeedUp();
        setHarmNum(harmNum);
        this.gameObject.SetActive(true);
        this.gameObject.transform.position = downPoint;
    }

    public void playMeteoroliteCb(Vector3 downPoint,float harmNum)
    {
        playSpeedUp();
        setHarmNum(harmNum);
        this.gameObject.SetActive(true);
        this.gameObject.transform.position = downPoint;
    }





}

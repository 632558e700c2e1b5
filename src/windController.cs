/*
 * Drives a wind that starts on the edge of a caller-given rectangle behind a target point and
 * crosses it in a straight line, returning itself to the pool when it passes the far x or z edge
 * or, once defended, after a 3-second countdown. Removal also drops a landing person at a random
 * spot, and addPersonAnim can attach a spinning person or car. playWindCb must run before the
 * first Update, which reads maxRect each frame.
 */
using UnityEngine;

public class windController : attackBaseController
{
    /// <summary>
    /// Index 0 holds the maximum and index 1 the minimum, as playWindCb fills them.
    /// </summary>
    private float[] rectX;
    private float[] rectZ;
    private float speed = Common.commonNum.windSpeed;   //移动速度
    private float[] maxRect;
    private Vector3 directVec3;
    /// <summary>
    /// Speed multiplier: 1 after playWindCb, 0.4 after setDefendStatus.
    /// </summary>
    private float speedNum = 3;
    /// <summary>
    /// -999 means no countdown; any other value is the seconds left before removal.
    /// </summary>
    private float existTime = -999;
    /// <summary>
    /// Defending zeroes the damage, slows the wind to 0.4 of its speed and removes it after 3
    /// seconds.
    /// </summary>
    public void setDefendStatus()
    {
        setHarmNum(0);
        speedNum = 0.4f;
        existTime = 3;
    }

    public void playWindCb(Vector3 downPoint, float harmNum,float minX,float maxX,float minZ,float maxZ)
    {
        speedNum = 1;
        existTime = -999;

        rectX = new float[]{ maxX, minX };
        rectZ = new float[] { maxZ, minZ };
        playSpeedUp();
        setHarmNum(harmNum);

        Vector3 createPoint = new Vector3();
        Vector3 direct = new Vector3(0, 0, 1);
        float directAngle = Random.Range(-180f, 180f);
        direct = Quaternion.Euler(0, directAngle, 0) * direct;
        if (directAngle < 0 && directAngle >= -90)
        {
            // maxRect is the corner the wind heads toward, opposite the edges used for the start
            // point; Update removes the wind once it passes either coordinate.
            maxRect = new float[] { rectX[0], rectZ[1] };
            float tempMaxX = rectX[1];
            float tempX = (tempMaxX - downPoint.x) / direct.x * direct.z + downPoint.z;
            float tempMaxZ = rectZ[0];
            float tempZ = (tempMaxZ - downPoint.z) / direct.z * direct.x + downPoint.x;
            createPoint = Vector3.Distance(new Vector3(tempMaxX, downPoint.y, tempX), downPoint) < Vector3.Distance(new Vector3(tempZ, downPoint.y, tempMaxZ), downPoint) ? new Vector3(tempMaxX, downPoint.y, tempX) : new Vector3(tempZ, downPoint.y, tempMaxZ);
        }
        else if (directAngle < -90 && directAngle >= -180)
        {
            maxRect = new float[] { rectX[0], rectZ[0] };
            float tempMaxX = rectX[1];
            float tempX = (tempMaxX - downPoint.x) / direct.x * direct.z + downPoint.z;
            float tempMaxZ = rectZ[1];
            float tempZ = (tempMaxZ - downPoint.z) / direct.z * direct.x + downPoint.x;

            createPoint = Vector3.Distance(new Vector3(tempMaxX, downPoint.y, tempX), downPoint) < Vector3.Distance(new Vector3(tempZ, downPoint.y, tempMaxZ), downPoint) ? new Vector3(tempMaxX, downPoint.y, tempX) : new Vector3(tempZ, downPoint.y, tempMaxZ);
        }
        else if (directAngle >= 0 && directAngle < 90)
        {
            maxRect = new float[] { rectX[1], rectZ[1] };
            float tempMaxX = rectX[0];
            float tempX = (tempMaxX - downPoint.x) / direct.x * direct.z + downPoint.z;
            float tempMaxZ = rectZ[0];
            float tempZ = (tempMaxZ - downPoint.z) / direct.z * direct.x + downPoint.x;

            createPoint = Vector3.Distance(new Vector3(tempMaxX, downPoint.y, tempX), downPoint) < Vector3.Distance(new Vector3(tempZ, downPoint.y, tempMaxZ), downPoint) ? new Vector3(tempMaxX, downPoint.y, tempX) : new Vector3(tempZ, downPoint.y, tempMaxZ);
        }
        else if (directAngle >= 90 && directAngle <= 180)
        {
            // Example with x and z from -7 to 3, a = 135 and downPoint (0,0,-2): direct is
            // (0.707,0,-0.707), the x edge gives (3,0,-5) at 4.24 and the z edge (5,0,-7) at 7.07,
            // so the wind starts at (3,0,-5), heads along (-0.707,0,0.707) and is removed at x <=
            // -7 or z >= 3.
            maxRect = new float[] { rectX[1], rectZ[0] };
            float tempMaxX = rectX[0];
            float tempX = (tempMaxX - downPoint.x) / direct.x * direct.z + downPoint.z;
            float tempMaxZ = rectZ[1];
            float tempZ = (tempMaxZ - downPoint.z) / direct.z * direct.x + downPoint.x;

            createPoint = Vector3.Distance(new Vector3(tempMaxX, downPoint.y, tempX), downPoint) < Vector3.Distance(new Vector3(tempZ, downPoint.y, tempMaxZ), downPoint) ? new Vector3(tempMaxX, downPoint.y, tempX) : new Vector3(tempZ, downPoint.y, tempMaxZ);
        }

        this.gameObject.transform.position = createPoint;
        directVec3 = direct * -1;
    }

    void Update()
    {
        transform.Translate(directVec3 * speed * Time.deltaTime * speedNum, Space.World);

        // The countdown runs before the edge tests, so a defended wind can be removed by time
        // while still inside the rectangle.
        if (existTime != -999)
        {
            existTime -= Time.deltaTime;
            if (existTime <= 0)
            {
                removeSelfCb();
                return;
            }
        }

        //最大值大于0说明X坐标大于最大值   或 最大值小于0说明X坐标小于最大值
        if (maxRect[0] > 0 && transform.position.x >= maxRect[0] || maxRect[0] < 0 && transform.position.x <= maxRect[0])
        {
            removeSelfCb();
            return;
        }

        if (maxRect[1] > 0 && transform.position.z >= maxRect[1] || maxRect[1] < 0 && transform.position.z <= maxRect[1])
        {
            removeSelfCb();
            return;
        }
    }


    public void addPersonAnim()
    {
        // The integer roll is 1 to 100, so going on when it is at most showUpNum gives showUpNum
        // percent; the next roll picks people when below showRotatePerson, so 50 gives 49%.
        if (Random.Range(1, 101) > Common.commonNum.showUpNum)
        {
            return;
        }
        string[] prefabPaths;
        if (Random.Range(1, 101) < Common.commonNum.showRotatePerson)
        {
            prefabPaths = new string[] { "Prefab/Person/xuanzhuanxiaoren", "Prefab/Person/xuanzhuanxiaoren02" };
        }
        else
        {
            prefabPaths = new string[] { "Prefab/Person/xuanzhuanqiche01", "Prefab/Person/xuanzhuanqiche02", "Prefab/Person/xuanzhuanqiche03" };
        }
        // worldPositionStays false keeps the prefab's own local placement under the moving wind.
        PoolManager.GetInstance().getPoolObject(prefabPaths[Random.Range(0, prefabPaths.Length)]).transform.SetParent(transform, false);
    }

    /// <summary>
    /// All of Update's removals go through here, so the landing animation is spawned before the
    /// wind is pooled.
    /// </summary>
    public void removeSelfCb()
    {
        showDownPersonAnim();
        PoolManager.GetInstance().removePoolObject(gameObject);
    }

    private void showDownPersonAnim()
    {
        if (Random.Range(1, 101) > 101)
        {
            return;
        }
        string[] prefabPaths;
        if (Random.Range(1, 101) < 101)
        {
            prefabPaths = new string[] { "Prefab/Person/luodi01", "Prefab/Person/luodi02" };
        }
        else
        {
            prefabPaths = new string[] { "Prefab/Person/qichediaoluo01", "Prefab/Person/qichediaoluo02", "Prefab/Person/qichediaoluo03" };
        }
        GameObject landingObj = PoolManager.GetInstance().getPoolObject(prefabPaths[Random.Range(0, prefabPaths.Length)]);
        landingObj.transform.SetParent(Common.commonNum.dynamicLayer.transform, false);
        // The landing spot is random within personRectX and personRectZ at the wind's current
        // height, set in world space after parenting.
        Vector3 movePos = new Vector3(Random.Range(Common.commonNum.personRectX[0], Common.commonNum.personRectX[1]), transform.position.y, Random.Range(Common.commonNum.personRectZ[0], Common.commonNum.personRectZ[1]));
        landingObj.transform.position = movePos;
    }
}

/*
 * Drives a ball of lightning that starts on the edge of the square x, z from -7 to 3, travels to a
 * chosen point, then hops between houses picked by mainController until its lifetime has run out
 * or no house is returned; it then clears the disaster flag and destroys itself.
 * playLightningBallCb must run first to set the target and owner, and canHarmCb throttles how
 * often its hits count.
 */
using UnityEngine;

public class lightBallController : attackBaseController
{
    float[] rectX = new float[] { 3, -7 };
    float[] rectZ = new float[] { 3, -7 };
    private float attackTime;
    private float[] maxRect;
    private Vector3 targetPos;
    private Vector3 directVec;
    private mainController houseArrObj;
    private float nextFireTime;


    /// <summary>
    /// Read once when the component is created, so later changes to moveSpeed do not reach an
    /// existing ball.
    /// </summary>
    private float speed = Common.commonNum.moveSpeed;

    public void playLightningBallCb(Vector3 downPoint, mainController houseArrObj,float harmNum)
    {
        playSpeedUp();
        setHarmNum(harmNum);
        this.targetPos = downPoint;
        this.houseArrObj = houseArrObj;

        Vector3 createPoint =new Vector3();
        Vector3 direct = new Vector3(0, 0, 1);
        // Turning (0,0,1) about Y gives direct = (sin a, 0, cos a); the four branches split the
        // range by quadrant, each choosing the x edge and z edge that the ray from downPoint along
        // direct reaches.
        float directAngle = Random.Range(-180f, 180f);
        direct = Quaternion.Euler(0, directAngle, 0) * direct;
        if (directAngle < 0 && directAngle >= -90)
        {
            maxRect = new float[] { rectX[0], rectZ[1] };
            float tempMaxX = rectX[1];
            // tempX is the z where the ray meets the x edge and tempZ the x where it meets the z
            // edge; the nearer point is where the ray leaves the square. Example: a = -45 and
            // downPoint at the origin give (-7,0,7) at 9.9 away and (-3,0,3) at 4.24, so the ball
            // starts at (-3,0,3).
            float tempX = (tempMaxX - downPoint.x) / direct.x * direct.z + downPoint.z;
            float tempMaxZ = rectZ[0];
            float tempZ = (tempMaxZ - downPoint.z) / direct.z * direct.x + downPoint.x;
            
            createPoint = Vector3.Distance(new Vector3(tempMaxX, downPoint.y, tempX), downPoint) < Vector3.Distance(new Vector3(tempZ, downPoint.y,  tempMaxZ), downPoint) ? new Vector3(tempMaxX, downPoint.y, tempX) : new Vector3(tempZ, downPoint.y, tempMaxZ);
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
            maxRect = new float[] { rectX[1], rectZ[0] };
            float tempMaxX = rectX[0];
            float tempX = (tempMaxX - downPoint.x) / direct.x * direct.z + downPoint.z;
            float tempMaxZ = rectZ[1];
            float tempZ = (tempMaxZ - downPoint.z) / direct.z * direct.x + downPoint.x;

            createPoint = Vector3.Distance(new Vector3(tempMaxX, downPoint.y, tempX), downPoint) < Vector3.Distance(new Vector3(tempZ, downPoint.y, tempMaxZ), downPoint) ? new Vector3(tempMaxX, downPoint.y, tempX) : new Vector3(tempZ, downPoint.y, tempMaxZ);
        }

        this.gameObject.transform.position = createPoint;


        // Reversing direct sends the ball from the edge back toward downPoint; the vector is unit
        // length, so speed is in units per second.
        directVec = direct * -1;
        attackTime = 0;
    }


    /// <summary>
    /// Asks the owner for a random house and aims at it; returns false when none comes back, which
    /// ends the ball in Update.
    /// </summary>
    private bool getNextTargetPos()
    {
        GameObject obj = houseArrObj.randomHouseCb();
        if (obj == null)
        {
            return false;
        }
        targetPos = obj.transform.position;
        directVec = Vector3.Normalize(targetPos - transform.position);
        return true;
    }

    void Update()
    {
        attackTime += Time.deltaTime;

        transform.Translate(directVec * speed * Time.deltaTime, Space.World);

        // Arrival compares only x and z within 0.05, and the lifetime is checked only on arrival,
        // so the ball finishes its current leg before it is removed.
        if (Mathf.Abs(targetPos.x - transform.position.x) <= 0.05f && Mathf.Abs(targetPos.z - transform.position.z) <= 0.05f)
        {
            if (attackTime >= Common.commonNum.lightningBallLifeTime || !getNextTargetPos())
            {
                houseArrObj.disasterStatus = false;
                Destroy(gameObject);
            }
        }
    }


    public bool canHarmCb()
    {
        // Lets at most one hit through per lightningBallAttackTime: with a period of 0.5, a call
        // at 1.0 returns true and sets the next time to 1.5, a call at 1.2 returns false, and one
        // at 1.6 returns true.
        if (Time.time > nextFireTime)
        {
            nextFireTime = Time.time + Common.commonNum.lightningBallAttackTime;
            return true;
        }

        return false;
    }


}

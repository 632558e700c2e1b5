/*
 * Each frame runs the inherited updateAttackStatus, so damage and lifetime follow
 * superAttackBaseController; its fields are read from Common.commonNum when created.
 */
using UnityEngine;

public class windSuperController : superAttackBaseController
{
    float[] rectX = Common.commonNum.rectX;
    float[] rectZ = Common.commonNum.rectZ;
    private float[] maxRect;
    private Vector3 targetPos;
    private Vector3 directVec;
    private float speed = Common.commonNum.windSuperSpeed;

    void Update()
    {
        updateAttackStatus();
    }
}

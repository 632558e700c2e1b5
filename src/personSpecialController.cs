/*
 * Makes a person wander inside an X/Z rectangle, switching between walking and kneeling.
 * initSpecialCb turns off personController and the runfire child and stores the bounds. When
 * continueTime runs out, or a walking person reaches an edge, doNextActionCb chooses the next
 * step. The first call always walks. Later calls kneel for 2 to 5 seconds with a chance of 21 in
 * 100, because Range(0, 100) gives 0 to 99 and 0 to 20 pass. personStatus marks kneeling, which
 * stops both movement and edge checks.
 */
using UnityEngine;

public class personSpecialController : MonoBehaviour
{
    //初始方向
    Vector3 lastDirect = new Vector3(0, 0, 1);
    //移动速度
    float speed = 2;
    //范围
    float[] rectX;
    /// <summary>
    /// rectX and rectZ hold [min, max], and Update reads them from its first frame. A position
    /// equal to a bound counts as outside, and walking positions are clamped to the bounds.
    /// </summary>
    float[] rectZ;
    //移动时间
    float continueTime;
    //人物状态
    [HideInInspector]
    public bool personStatus;
    //初始化状态
    bool initStatus = true;

    //初始化
    public void initSpecialCb(float minX, float maxX, float minZ, float maxZ)
    {
        //打印范围
        print("范围  "+ minX + " " + maxX + " " + minZ + " " + maxZ);
        //禁用父级控制器
        GetComponent<personController>().enabled = false;
        //禁用火焰
        transform.Find("runfire").gameObject.SetActive(false);
        //使用范围
        rectX = new float[] { minX, maxX };
        // GetComponent and transform.Find above must both find their targets, or the call throws
        // before the bounds are set.
        rectZ = new float[] { minZ, maxZ };
    }
    //执行下一个动作
    private void doNextActionCb()
    {
        //补充
        if (!initStatus && UnityEngine.Random.Range(0, 100) <= 20)
        {
            //随机时间
            continueTime = UnityEngine.Random.Range(2f, 5f);
            //是否播放中
            if (!personStatus)
            {
                //设置状态
                personStatus = true;
                //获取组件
                Animator animObj = GetComponentInChildren<Animator>();
                //播放下蹲动画
                animObj.CrossFade("kneel", 0);
                //重置
                animObj.SetFloat("SingSpeed", 1);
            }
        }
        else
        {
            // When walking, the yaw is ±150 to 179 degrees at an edge and -180 to 180 elsewhere,
            // applied for 1 to 2 seconds. A person leaving a kneel replays kneel with SingSpeed
            // -1. A kneel roll while already kneeling only renews the timer.
            Vector3 turnAngles;
            //范围变更方向
            if (transform.position.x <= rectX[0]
                || transform.position.x >= rectX[1]
                || transform.position.z <= rectZ[0]
                || transform.position.z >= rectZ[1])
            {
                //方向
                float direct = (UnityEngine.Random.Range(1,3) == 1 ?1:-1);
                //使用中间值
                turnAngles = new Vector3(0, direct * UnityEngine.Random.Range(150,180), 0);
            }
            else
            {
                //根据 直接乘现有位置
                turnAngles = new Vector3(0, UnityEngine.Random.Range(-180f, 180f), 0);
            }
            //角度
            lastDirect = Quaternion.Euler(turnAngles) * lastDirect;
            //时间
            continueTime = UnityEngine.Random.Range(1f, 2f);

            //执行旋转
            transform.Rotate(turnAngles, Space.World);

            //是否播放中
            if (personStatus)
            {
                //设置状态
                personStatus = false;
                //获取组件
                Animator animObj = GetComponentInChildren<Animator>();
                //播放下蹲动画
                animObj.CrossFade("kneel", 0);
                //反向播放
                animObj.SetFloat("SingSpeed", -1);
            }
        }
        //初始化状态
        initStatus = false;
    }
    //更新
    void Update()
    {
        //触发下一步
        if (continueTime <= 0
            || (!personStatus 
                && (transform.position.x <= rectX[0]
                    || transform.position.x >= rectX[1]
                    || transform.position.z <= rectZ[0]
                    || transform.position.z >= rectZ[1]))
            )
        {
            //移动后执行动作
            doNextActionCb();
        }
        //播放动作移动中
        if (!personStatus)
        {
            //移动自身
            float curX = transform.position.x + lastDirect.x * Time.deltaTime * speed;
            // lastDirect only ever turns about Y here, so its Y part stays 0 and height is kept.
            float curY = transform.position.y + lastDirect.y * Time.deltaTime * speed;
            // X and Z step 2 × 0.02 = 0.04 units per frame and are clamped. continueTime still
            // falls while kneeling, which is what ends a kneel.
            float curZ = transform.position.z + lastDirect.z * Time.deltaTime * speed;
            //处于边界时
            if (curX < rectX[0])
            {
                //赋值边界值
                curX = rectX[0];
            }
            else if (curX > rectX[1])
            {
                //赋值边界值
                curX = rectX[1];
            }
            //处于边界时
            if (curZ < rectZ[0])
            {
                //赋值边界值
                curZ = rectZ[0];
            }
            else if (curZ > rectZ[1])
            {
                //赋值边界值
                curZ = rectZ[1];
            }
            //赋值
            transform.position = new Vector3(curX, curY, curZ);
        }
        //移动时间
        continueTime -= Time.deltaTime;
    }
    //播放上升
    public void playUpCb()
    {
        //播放动作移动中
        if (!personStatus)
        {
            //播放上升动画
            GetComponentInChildren<Animator>().CrossFade("Take 001", 0);
        }
    }
    //播放下降
    public void playDownCb()
    {
        
    }
}

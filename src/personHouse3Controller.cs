/*
 * Drives a clickable house-scene person through animation states and, once its startled run
 * starts, a random walk inside an X/Z rectangle. initPersonHouse must run first: it stores the
 * rectangle, turns the start direction by the spawn rotation and finds the child Animator. The
 * play methods switch states, and the two ...AnimOver callbacks mark the clip finished so
 * checkCurStatus can chain to the next state. Update counts down timers and floats an emote
 * bubble. It walks the person only while personStatus is set and stopStatus is clear. A click then
 * may pay 20 gold, posts DESTROY_PERSON and destroys the person.
 */
using NotificationCenter;
using System;
using UnityEngine;

/// <summary>
/// animStatus codes are 1 idle, 2 startled, 3 startled run, 4 run and 5 afraid. After a clip ends,
/// checkCurStatus moves 2 to idle and moves both 3 and 5 to run. Each play method returns early
/// when its code is already current or the mustTimes lock is still positive, so a request in that
/// window is dropped, not queued.
/// </summary>
public class personHouse3Controller : MonoBehaviour
{
    //初始方向
    Vector3 lastDirect = new Vector3(0, 0, 1);
    //移动速度
    float speed = 2;
    //是否完成相关动画
    [HideInInspector]
    public bool animOver;
    //动画状态
    int animStatus;
    //状态说明  1:待机  2:惊险  3:惊险跑  4:跑路  5:害怕
    //人物状态(跑碰到就死亡)
    bool personStatus;
    //范围
    float[] rectX;
    /// <summary>
    /// rectX and rectZ each hold [min, max] from initPersonHouse. Update reads them only after
    /// personStatus turns true, and only playScareRunAnim sets it.
    /// </summary>
    float[] rectZ;
    //移动时间
    float continueTime;
    //额外状态(不跑)
    bool stopStatus;
    //强制动作
    float mustTimes;
    //雷击动画
    GameObject strikeAnim;
    //动画组件
    Animator animObj;
    //原始位置 主要给成就是否触发使用
    Vector3 originPos;
    //冒气泡时间  10秒最多一次
    DateTime emissionTime;
    //冒的气泡
    GameObject emissionObj;

    //初始化
    public void initPersonHouse(float minX, float maxX, float minZ, float maxZ)
    {
        //初始动画状态
        animStatus = 1;
        //动画结束
        animOver = false;
        //使用范围
        rectX = new float[] { minX, maxX };
        // A position equal to a bound counts as outside in Update and doNextActionCb, so a person
        // clamped onto an edge turns on the next frame.
        rectZ = new float[] { minZ, maxZ };
        //出生位置影响的方向看向
        lastDirect = Quaternion.Euler(transform.rotation.eulerAngles) * lastDirect;
        //获取组件
        animObj = GetComponentInChildren<Animator>();
        //气泡
        emissionObj = null;
        // The default DateTime marks that no bubble roll has run yet, so updateEmission rolls on
        // the first frame and then at most once per 10 wall-clock seconds. Range(1, 101) gives 1
        // to 100, so with showRandom 30 a bubble plays about 30% of the time. The pooled bubble
        // object is fetched once and reused, gets a random texture index from 1 to 14, and follows
        // the person 0.4 above it.
        emissionTime = new DateTime();
        //原始位置
        originPos = transform.position;
    }
    //检测动作
    public void checkCurStatus()
    {
        //动作结束后自动播放
        if (animOver)
        {
            //惊险
            if (animStatus == 2)
            {
                //随机动作01
                playIdleAnim();
                //返回
                return;
            }
            //惊险跑
            if (animStatus == 3)
            {
                //随机动作01
                playRunAnim();
                //返回
                return;
            }
            //害怕
            if (animStatus == 5)
            {
                //随机动作01
                playRunAnim();
                //返回
                return;
            }
        }
    }
    //播放空闲动画
    public void playIdleAnim()
    {
        //跟上一次一样直接退出
        if (animStatus == 1 || mustTimes > 0)
        {
            //返回
            return;
        }
        //设置为待机
        animStatus = 1;
        //未完成动画
        animOver = false;
        //强制停留时间
        mustTimes = 0;
        //播放动画
        animObj.CrossFade("idle", 0);
        //打印震惊
        Debug.Log("动画空闲");
    }
    //播放惊讶动画
    public void playScareAnim()
    {
        //跟上一次一样直接退出
        if (animStatus == 2 || mustTimes > 0)
        {
            //返回
            return;
        }
        //设置为惊讶
        animStatus = 2;
        //未完成动画
        animOver = false;
        //强制停留时间
        mustTimes = 0.2f;
        //播放动画
        animObj.CrossFade("stardled_01", 0);
        //打印震惊
        Debug.Log("动画惊险");
    }
    //惊险动画播放完成
    public void scareAnimOver()
    {
        //动作执行结束
        animOver = true;
        //打印震惊
        Debug.Log("动画结束");
        //检测动作
        checkCurStatus();
    }
    //播放惊险跑动画
    public void playScareRunAnim()
    {
        //跟上一次一样直接退出
        if (animStatus == 3 || mustTimes > 0)
        {
            //返回
            return;
        }
        //设置为惊险跑
        animStatus = 3;
        //未完成动画
        animOver = false;
        //开启移动
        personStatus = true;
        //强制停留时间
        mustTimes = 0.2f;
        //播放动画
        animObj.CrossFade("stardled_02", 0);
        //打印震惊
        Debug.Log("动画惊吓跑");
    }
    //惊险跑动画播放完成
    public void scareRunAnimOver()
    {
        //动作执行结束
        animOver = true;
        //检测动作
        checkCurStatus();
    }
    //播放跑动画
    public void playRunAnim()
    {
        //跟上一次一样直接退出
        if (animStatus == 4 || mustTimes > 0)
        {
            //返回
            return;
        }
        //设置为跑路
        animStatus = 4;
        //未完成动画
        animOver = false;
        //开启移动(走)
        stopStatus = false;
        //强制停留时间
        mustTimes = 0.2f;
        //播放动画
        animObj.CrossFade("run", 0);
        //打印震惊
        Debug.Log("动画跑路");
    }
    //播放害怕动画
    public void playAfraidAnim()
    {
        //跟上一次一样直接退出
        if (animStatus == 5 || mustTimes > 0)
        {
            //返回
            return;
        }
        //设置为害怕
        animStatus = 5;
        //未完成动画
        animOver = false;
        //开启害怕
        stopStatus = true;
        //强制停留时间
        mustTimes = 0.2f;
        //播放动画
        animObj.CrossFade("stardled_02", 0);
        //打印震惊
        Debug.Log("动画害怕");
    }
    //获取人物状态
    public bool getPersonStatus()
    {
        //返回
        return personStatus;
    }
    //鼠标按下
    void OnMouseDown()
    {
        //打印点击
        Debug.Log("click3");
        //开启状态
        if (!getPersonStatus())
        {
            //返回
            return;
        }
        //获得金币
        playGoldCb();
        //开启本章时所有场景人物都有触发
        Player.GetInstance().Achievement.Validate(AchievementCondition.TouchScenePerson);
        //本章时删除所有场景中的人物
        NotificationManager.Instance.PostNotification(Notification.DESTROY_PERSON, Notification.Create(gameObject.name, originPos), null);
        //是否在生成气泡中
        if (emissionObj != null)
        {
            //删除气泡
            PoolManager.GetInstance().removePoolObject(emissionObj);
        }
        //删除自身
        Destroy(gameObject);
    }
    //执行下一个动作
    public void doNextActionCb()
    {
        // At the rectangle's edge the turn is a near reversal. Range(1, 3) yields 1 or 2, which
        // gives a sign of +1 or -1, and the integer Range(150, 180) yields 150 to 179, so a turn
        // could be -165 degrees. Inside the rectangle any yaw from -180 to 180 is used. The same
        // turn rotates both lastDirect and the transform, which keeps movement and facing aligned,
        // and the next turn comes after 1 to 2 seconds.
        Vector3 turnAngles;
        //范围变更方向
        if (transform.position.x <= rectX[0]
            || transform.position.x >= rectX[1]
            || transform.position.z <= rectZ[0]
            || transform.position.z >= rectZ[1])
        {
            //方向
            float direct = (UnityEngine.Random.Range(1, 3) == 1 ? 1 : -1);
            //使用中间值
            turnAngles = new Vector3(0, direct * UnityEngine.Random.Range(150, 180), 0);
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
    }
    //更新
    void Update()
    {
        // mustTimes falls every frame, even before moving, so the 0.2 s lock set by a play method
        // ends about 0.2 s later. It keeps going negative after that, which leaves the guards
        // open.
        mustTimes -= Time.deltaTime;
        //更新气泡
        updateEmission();
        //人物状态
        if (!getPersonStatus())
        {
            //返回
            return;
        }
        //跑 或者 害怕 之类的
        if (stopStatus)
        {
            //返回
            return;
        }
        //触发下一步
        if (continueTime <= 0
        || transform.position.x <= rectX[0]
            || transform.position.x >= rectX[1]
            || transform.position.z <= rectZ[0]
            || transform.position.z >= rectZ[1])
        {
            //移动后执行动作
            doNextActionCb();
        }
        //移动自身
        float curX = transform.position.x + lastDirect.x * Time.deltaTime * speed;
        // Y also follows lastDirect, which has a Y part only if the spawn rotation tilted it, and
        // Y is never clamped.
        float curY = transform.position.y + lastDirect.y * Time.deltaTime * speed;
        // Each axis moves speed × deltaTime along lastDirect. At 2 units/s and deltaTime 0.02, a
        // person facing +Z moves 0.04 in Z. X and Z are then clamped into the rectangle, so with a
        // max Z of 5 a step from 4.98 stops at 5.0.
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
        //移动时间
        continueTime -= Time.deltaTime;
    }

    //获得金币
    private void playGoldCb()
    {
        //获取全局读取
        Player player = Player.GetInstance();
        //本章是否被破坏 
        if (player.getChapterDestroyStatus(player.getCurSectionId()))
        {
            //返回
            return;
        }
        //加金币
        player.setGold(player.getGold() + 20d);
        //播放金币
        Common.commonNum.playGoldPersonCb(transform.position, 20);
    }
    //更新气泡
    private void updateEmission()
    {
        //显示气泡的话进行移动
        if (emissionObj != null)
        {
            //进行移动位置
            emissionObj.transform.position = new Vector3(transform.position.x, transform.position.y + 0.4f, transform.position.z); ;
        }
        //当前气泡时间  10秒一次
        if (emissionTime != new DateTime())
        {
            //未超过时间
            if ((DateTime.Now - emissionTime).TotalSeconds < 10)
            {
                //没重置
                return;
            }
        }
        //重置时间
        emissionTime = DateTime.Now;
        //范围
        if (UnityEngine.Random.Range(1, 101) > Common.commonNum.showRandom)
        {
            //返回
            return;
        }
        //为空
        if (emissionObj == null)
        {
            //生成气泡
            emissionObj = PoolManager.GetInstance().getPoolObject("Prefab/Expression/BQ_01");
            //上层
            emissionObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
        }
        //随机图片
        int index = UnityEngine.Random.Range(0, 14) + 1;
        //设置图片
        emissionObj.GetComponent<ParticleSystemRenderer>().material.SetTexture("_MainTex", Resources.Load<Texture>("Expression/BQ-" + index));
        //播放气泡
        emissionObj.GetComponent<ParticleSystem>().Play();
    }
}

/*
 * Gold house that pays gold on each hit and shows a collapse prize when fully broken, then removes
 * itself. It starts from the config's first hp entry and reacts only to click effects and mouse
 * clicks. Automatic and click hits both damage it and then reach clickGoldCb through the base
 * clickAttackCb. When the stage ratio reaches 1 it marks itself destroyed, hides its model and
 * starts the countdown that Update uses to call removeSelfCb after GoldHouseDestroyTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class houseGoldController : houseBaseController
{
    private int prizeTimes;                 // 获奖次数
    private bool destroyStatus;             // 销毁状态
    private float destroyTime = -1;
    private mainController houseArrObj;         // 场景管理者
    public void initHouse(mainController houseArrObj, int prizeTimes)
    {
        base.initHouse(-99);
        this.houseArrObj = houseArrObj;
        this.prizeTimes = prizeTimes;
    }

    // 当碰撞触发
    void OnTriggerEnter(Collider other)
    {
        // 点击区域触发
        if (clickGoldTrigger(other))
        {
            return;
        }
    }

    // 当点击触发
    void OnMouseDown()
    {
        Debug.Log("点击金币屋");
        if (Common.commonNum.getClickStatus())
        {
            houseArrObj.clickAttackCb(gameObject);
            GuideManager.Instance.CheckCondition(GuideCondition.TouchOutput, 0, false);
            Player.GetInstance().Achievement.Validate(AchievementCondition.TouchOutput);
            VibrationManager.TriggerLightImpact();
        }
    }

    // 日常技能攻击回调
    public override void autoAttackCb(float harmNum)
    {
        beAttackCb(harmNum);
        base.clickAttackCb();
    }

    // 点击有奖区域攻击回调
    public override void clickAttackCb()
    {
        // Clicks always deal exactly 1 damage.
        beAttackCb(1);
        base.clickAttackCb();
    }

    // 受到攻击
    public override void beAttackCb(float harmNum)
    {
        base.beAttackCb(harmNum);
    }

    // 获取银币屋销毁状态
    public bool getHouseDestroyStatus()
    {
        return destroyStatus;
    }

    // 播放金币出现
    public override void clickGoldCb()
    {
        if (getHouseDestroyStatus())
        {
            Debug.Log("跳过");
            return;
        }
        Player player = Player.GetInstance();

        int gold = 0;
        // Before full breakage, each payout is a tenth of the attack prize, truncated: a prize of
        // 95 gives 9.
        if (getHouseStatusScale() < 1)
        {
            gold = (int)(player.getAttackPrizeGold() / 10);
        }
        else
        {
            // Later calls return early once destroyStatus is set, so this collapse branch runs
            // only once per house.
            destroyStatus = true;
            gold = (int)Common.commonNum.getCurAmondPrize();
            destroyTime = 0;
            transform.Find("GameObject").gameObject.SetActive(false);
            PlatformManager.Instance.Verbrate(true);
            Common.commonNum.playGoldDownCb(transform.position, gold);
            new GoldHouseAlertBox(gold).Show();
            Debug.Log("金币屋崩塌：" + gold);
            GuideManager.Instance.CheckCondition(GuideCondition.DestroyGoldHouse, 0, false);
            Player.GetInstance().Achievement.Validate(AchievementCondition.DestroyGoldHouseOrHeroDefend);

            return;
        }
        player.setGold(player.getGold() + gold);
        Common.commonNum.playGoldDownCb(transform.position, gold);
    }

    void Update()
    {
        // -1 means no countdown is running; the collapse branch sets it to 0 to start timing.
        if (destroyTime == -1)
        {
            return;
        }
        destroyTime += Time.deltaTime;
        if (destroyTime >= Common.commonNum.GoldHouseDestroyTime)
        {
            removeSelfCb();
        }
    }

    // 移除自身
    public void removeSelfCb()
    {
        GuideManager.Instance.CheckCondition(GuideCondition.DestroyGoldHouse, 0, false);
        Destroy(gameObject);
    }
}

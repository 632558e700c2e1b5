/*
 * Ordinary building that pays gold and experience when hit and sometimes releases runners. This
 * initHouse overload, not the base one, stores the mainController that clicks are forwarded to.
 * Collider entries are checked for disaster, skill and click triggers in that order, stopping at
 * the first match.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 游戏中所有建筑物的基类
public class houseBuildController : houseBaseController
{
    private int beAttackCount;                  // 被攻击次数，用于判断小人出没
    private bool personStatus;                  // 当前状态，用于判断小人出没

    private mainController houseArrObj;         // 场景管理者
    private float harmNum;
    public void initHouse(float curHp, mainController houseArrObj)
    {
        base.initHouse(curHp);
        isDestruct = true;
        this.houseArrObj = houseArrObj;
        beAttackCount = 0;
        personStatus = false;
    }

    // 当碰撞触发
    void OnTriggerEnter(Collider other)
    {
        if (autoAttackTrigger(other))
        {
            return;
        }
        if (skillAttackTrigger(other))
        {
            return;
        }
        if (clickGoldTrigger(other))
        {
            return;
        }
    }

    // 当点击触发
    void OnMouseDown()
    {
        Debug.Log("点击房屋");
        Debug.Log(Common.commonNum.getClickStatus());
        Debug.Log(getHouseStatusScale());
        if (Common.commonNum.getClickStatus())
        {
            houseArrObj.clickAttackCb(gameObject);
            GuideManager.Instance.CheckCondition(GuideCondition.TouchOutput, 0, false);
            Player.GetInstance().Achievement.Validate(AchievementCondition.TouchOutput);
            VibrationManager.TriggerLightImpact();
        }
    }

    // 超级技能攻击回调
    public void superAttackCb(float harmNum)
    {
        this.harmNum = harmNum;
        autoAttackCb(harmNum);
    }


    // 日常技能攻击回调
    public override void autoAttackCb(float harmNum)
    {
        // Stored before the base call because playGoldCb, reached through it, pays this value out
        // as gold.
        this.harmNum = harmNum;
        base.autoAttackCb(harmNum);
        Player player = Player.GetInstance();
        // Each automatic hit adds 1 experience scaled by the buff modulus and truncated: a modulus
        // of 0.5 gives 1, and a modulus of 1 gives 2.
        player.setCurExp(player.getCurExp() + (int)(1 * (1 + BuffManager.Instance.CurrentExpModulus())));
    }

    // 点击有奖区域攻击回调
    public override void clickAttackCb()
    {
        // On a destroyed chapter a click deals 1 damage and pays nothing; otherwise it deals 25
        // damage and pays the base 25 gold.
        if (Player.GetInstance().getChapterDestroyStatus(Player.GetInstance().getCurSectionId()))
        {
            beAttackCb(1);
            return;
        }
        beAttackCb(25);
        base.clickGoldCb();
    }


    // 受到攻击
    public override void beAttackCb(float harmNum)
    {
        Debug.Log("伤害   =>  " + harmNum);

        base.beAttackCb(harmNum);

        Debug.Log("生命值  =>  " + getCurHp());
        beAttackCount++;

        // 房屋出现小人
        if (!personStatus)
        {
            // Runners appear on the fifth hit since the last reset, or by chance: Range(0, 100) <=
            // 20 holds for 21 of the 100 possible values. Once they appear, no more appear until
            // the count reaches 5.
            if (beAttackCount >= 5 || UnityEngine.Random.Range(0, 100) <= 20)
            {
                int personNum = UnityEngine.Random.Range(1, 3);
                playPersonRun(personNum);
                personStatus = true;
            }
        }
        // Every fifth hit takes 5 off the count and allows runners again.
        if (beAttackCount >= 5)
        {
            beAttackCount -= 5;
            personStatus = false;
        }
    }

    // 播放金币洒落
    public override void playGoldCb()
    {
        Player player = Player.GetInstance();
        if (player.getChapterDestroyStatus(player.getCurSectionId()))
        {
            return;
        }
        // Gold equals the damage of the latest automatic or super hit, truncated, so 12.7 damage
        // pays 12.
        int gold = (int)harmNum;
        player.setGold(player.getGold() + gold);
        Common.commonNum.playGoldDownCb(transform.position, gold);
    }

    // 获取当前攻击金币奖励
    private int getGoldPrizeCb()
    {
        return (int)Player.GetInstance().getAttackPrizeGold();
    }

}

/*
 * Holds the hit points and breakage stage of a destructible house and turns damage into visual
 * stages. initHouse reads the house config and sets maxHp from the current section, or to 10 once
 * that section's chapter is destroyed, and sets curHp. The trigger methods check a collider's
 * parent for a disaster, skill or click controller and route to the attack callbacks. beAttackCb
 * lowers curHp, and changeHpStatus maps curHp/maxHp onto a stage before breaking off pieces,
 * switching fire effects and spawning runners. Subclasses override the callbacks to add gold and
 * experience, and initStatus suppresses gold and runners during the first stage update after a
 * damaged start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 游戏中所有可破坏物的基类
public class houseBaseController : beattackBaseController
{

    /// <summary>
    /// Stage 0 is intact; stage i+1 means the hp ratio was at or below HouseHpScaleArr[i] for the
    /// last such i.
    /// </summary>
    [HideInInspector]
    public int statusIndex;                     // 当前破坏状态
    [HideInInspector]
    public int lastStatusIndex;                 // 前一个破坏状态
    [HideInInspector]
    public bool isDestruct;                     // 是否已经破坏
    public int houseId;                         // 房屋id，用于读配置
    private float curHp;                        // 当前生命值
    private float maxHp;                        // 最大生命值
    private houseItem houseConfig;              // 房屋配置
    /// <summary>
    /// Ends up true exactly when initHouse leaves curHp below maxHp; changeHpStatus clears it on
    /// every call.
    /// </summary>
    private bool initStatus;                    // 初始状态

    public personHouseController[] personHouseArr;
    public personHouse1Controller[] personHouse1Arr;
    public personHouse3Controller[] personHouse3Arr;

    // 初始化生命值
    public virtual void initHouse(float curHp)
    {
        // 读取配置
        houseConfig = loadConfig.GetInstance().getHouseConfigItem(houseId);
        int curSectionId = Player.GetInstance().getCurSectionId();
        if (Player.GetInstance().getChapterDestroyStatus(curSectionId))
        {
            // Once the chapter of the current section is destroyed, every house is rebuilt with a
            // fixed 10 hp.
            maxHp = 10;
        }
        else
        {
            // The last two digits of the section id give the 1-based index into HouseHpArr:
            // section 310 reads HouseHpArr[9].
            maxHp = houseConfig.HouseHpArr[curSectionId % 100 - 1];
        }

        // -99 is the sentinel for no saved hp, and the first HouseHpArr entry is used instead.
        if (curHp == -99)
        {
            this.curHp = houseConfig.HouseHpArr[0];
            initStatus = false;
        }
        else
        {
            this.curHp = curHp;
        }
        // A house starting at or above maxHp begins in normal state; a house starting damaged
        // keeps initStatus true until its stage is first applied.
        if (this.curHp >= maxHp)
        {
            initStatus = false;
        }
        else
        {
            initStatus = true;
        }
    }

    // 获取是否在初始化时破坏状态
    public bool getInitDestroy()
    {
        if (curHp < maxHp && initStatus)
        {
            return true;
        }
        return false;
    }

    // 获取初始状态
    public bool getInitStatus()
    {
        return initStatus;
    }

    // 获取当前血量
    public float getCurHp()
    {
        return curHp;
    }

    // 是否破坏
    public bool getDestructStatus()
    {
        return isDestruct;
    }


    // 自动攻击触发
    public bool autoAttackTrigger(Collider other)
    {
        // 雷击
        lightController lightScript = other.gameObject.transform.parent.GetComponent<lightController>();
        // Each check reads the collider's parent, so the collider needs one. Disaster hits deal
        // damage only while the stage ratio is below 1, but they still return true so the caller
        // stops checking other trigger types.
        if (lightScript != null)
        {
            Debug.Log("雷击");
            if (getHouseStatusScale() < 1)
            {
                autoAttackCb(lightScript.getHarmNum());
            }
            return true;
        }

        // 龙卷风
        windController windScript = other.gameObject.transform.parent.GetComponent<windController>();
        if (windScript != null)
        {
            Debug.Log("龙卷风2");
            if (getHouseStatusScale() < 1)
            {
                autoAttackCb(windScript.getHarmNum());
            }
            // The tornado's person animation is added even when the house is already fully broken.
            windScript.addPersonAnim();
            return true;
        }

        // 陨石
        meteoroliteController meteoroliteScript = other.gameObject.transform.parent.GetComponent<meteoroliteController>();
        if (meteoroliteScript != null)
        {
            Debug.Log("陨石");
            if (getHouseStatusScale() < 1)
            {
                autoAttackCb(meteoroliteScript.getHarmNum());
            }
            return true;
        }

        // 火山
        volcanoController volcanoScript = other.gameObject.transform.parent.GetComponent<volcanoController>();
        if (volcanoScript != null)
        {
            Debug.Log("火山");
            if (getHouseStatusScale() < 1)
            {
                autoAttackCb(volcanoScript.getHarmNum());
            }
            return true;
        }

        // 海啸
        surfController surfScript = other.gameObject.transform.parent.GetComponent<surfController>();
        if (surfScript != null)
        {
            Debug.Log("海啸");
            if (getHouseStatusScale() < 1)
            {
                autoAttackCb(surfScript.getHarmNum());
            }
            return true;
        }

        return false;
    }

    // 主动攻击触发
    public bool skillAttackTrigger(Collider other)
    {
        // 雷球攻击触发
        lightBallController lightBallScript = other.gameObject.transform.parent.GetComponent<lightBallController>();
        if (lightBallScript != null)
        {
            Debug.Log("雷球1");
            // Unlike the disaster branches, the ball itself decides whether it can harm, and the
            // breakage ratio is not checked.
            if (lightBallScript.canHarmCb())
            {
                Debug.Log("雷球2");
                autoAttackCb(lightBallScript.getHarmNum());
            }
            return true;
        }

        return false;
    }

    // 点击有奖触发
    public bool clickGoldTrigger(Collider other)
    {
        // 闪电攻击触发
        lightClickController lightFlyScript = other.gameObject.transform.parent.GetComponent<lightClickController>();
        if (lightFlyScript != null)
        {
            // An effect whose harm flag is already cleared makes the method return false at once,
            // so the remaining effect types are not checked.
            if (!lightFlyScript.getHarmStatus())
            {
                return false;
            }
            Debug.Log("雷击金币");
            clickAttackCb();
            // Clearing the harm flag means a second overlap with the same effect does nothing
            // until the flag is set again.
            lightFlyScript.setHarmStatus(false);
            return true;
        }

        // 火山攻击触发
        volcanoClickController volcanoFlyScript = other.gameObject.transform.parent.GetComponent<volcanoClickController>();
        if (volcanoFlyScript != null)
        {
            if (!volcanoFlyScript.getHarmStatus())
            {
                return false;
            }
            Debug.Log("火山金币");
            clickAttackCb();
            volcanoFlyScript.setHarmStatus(false);
            return true;
        }

        // 风攻击触发
        windClickController windFlyScript = other.gameObject.transform.parent.GetComponent<windClickController>();
        if (windFlyScript != null)
        {
            if (!windFlyScript.getHarmStatus())
            {
                return false;
            }
            Debug.Log("龙卷风金币");
            // Wind and surf effects with their defend status set use up the harm flag without
            // paying click gold.
            if (!windFlyScript.getDefendStatus())
            {
                clickAttackCb();
            }
            windFlyScript.setHarmStatus(false);
            return true;
        }

        // 陨石攻击触发
        meteoroliteClickController meteoroliteFlyScript = other.gameObject.transform.parent.GetComponent<meteoroliteClickController>();
        if (meteoroliteFlyScript != null)
        {
            if (!meteoroliteFlyScript.getHarmStatus())
            {
                return false;
            }
            Debug.Log("陨石金币");
            clickAttackCb();
            meteoroliteFlyScript.setHarmStatus(false);
            return true;
        }

        // 海啸攻击触发
        surfClickController surfFlyScript = other.gameObject.transform.parent.GetComponent<surfClickController>();
        if (surfFlyScript != null)
        {
            if (!surfFlyScript.getHarmStatus())
            {
                return false;
            }
            Debug.Log("海啸金币");
            if (!surfFlyScript.getDefendStatus())
            {
                clickAttackCb();
            }
            surfFlyScript.setHarmStatus(false);
            return true;
        }

        return false;
    }

    // 获取破坏百分比
    public float getHouseStatusScale()
    {
        // Stage divided by the number of stages: with four HouseHpScaleArr entries, stage 2 gives
        // 0.5, and stage 4 gives 1, which the triggers treat as fully broken.
        return statusIndex * 1.0f / houseConfig.HouseHpScaleArr.Length;
    }


    // 自动攻击回调
    public virtual void autoAttackCb(float harmNum)
    {
        if (!initStatus)
        {
            playGoldCb();
        }
        beAttackCb(harmNum);
    }

    // 点击有奖区域攻击回调
    public virtual void clickAttackCb()
    {
        clickGoldCb();
    }

    // 受到攻击
    public virtual void beAttackCb(float harmNum)
    {
        // Instances of houseZawuController always lose exactly 1 hp per hit, whatever damage comes
        // in.
        if (this is houseZawuController)
        {
            harmNum = 1;
        }
        // Hp is clamped at zero, so the ratio used for staging never goes negative.
        curHp -= harmNum;
        if (curHp <= 0)
        {
            curHp = 0;
        }
        changeHpStatus();
    }

    // 切换阶段
    public void changeHpStatus()
    {
        int status = 0;
        // Checks every threshold and keeps the last one the ratio is at or below. With thresholds
        // in descending order, the last match is the deepest stage: {0.75, 0.5, 0.25, 0} with
        // ratio 0.4 gives status 2, and ratio 0 gives 4.
        float scale = curHp / maxHp;
        for (int i = 0; i < houseConfig.HouseHpScaleArr.Length; i++)
        {
            if (scale <= houseConfig.HouseHpScaleArr[i])
            {
                status = i + 1;
            }
        }
        // Attached persons react before statusIndex is updated, so they compare the new stage with
        // the one still stored.
        attackPersonHouse(status);
        if (statusIndex != status)
        {
            lastStatusIndex = statusIndex;
            statusIndex = status;
            playHouseBreak();
            playFireBurn();
            if (!initStatus)
            {
                playPersonRun();
            }
        }
        // Cleared on every call, so only the first stage update after initialization counts as
        // initial.
        initStatus = false;
    }

    // 播放房屋破坏动画
    public void playHouseBreak()
    {
        // Applies every stage crossed since lastStatusIndex, so a hit jumping from stage 1 to 3
        // breaks off the pieces listed for stages 2 and 3. An empty entry means that stage has no
        // pieces to break.
        for (int i = lastStatusIndex + 1; i <= statusIndex; i++)
        {
            string breakMsg = houseConfig.HouseStatusArr[i - 1];
            if (breakMsg == "")
            {
                continue;
            }
            Debug.Log(breakMsg);
            foreach (Transform phase in transform.Find(breakMsg))
            {
                addPhysicsCb(phase.gameObject);
            }
        }
        if (this is houseBuildController)
        {
            if (!initStatus)
            {
                Player.GetInstance().getChapterDestroyStatus(Player.GetInstance().getCurSectionId());
            }
        }
    }

    // 添加施加力动画相关设置
    public virtual void addPhysicsCb(GameObject obj)
    {
        // Existing colliders and bodies are reused. Only a newly added Rigidbody gets the outward
        // impulse and colliderTest, so a piece that already has a Rigidbody is not pushed again
        // but is still queued.
        MeshCollider meshCollider = (MeshCollider)(obj.GetComponent(typeof(MeshCollider)));
        if (meshCollider == null)
        {
            ((MeshCollider)(obj.AddComponent(typeof(MeshCollider)))).convex = true;
        }
        Rigidbody rigidbody = (Rigidbody)(obj.GetComponent(typeof(Rigidbody)));
        if (rigidbody == null)
        {
            rigidbody = (Rigidbody)(obj.AddComponent(typeof(Rigidbody)));
            // The push points from the house centre to the piece and is scaled by an integer from
            // 2 to 5, so pieces farther from the centre get a stronger push.
            Vector3 force = obj.transform.position - this.transform.position;
            float forceFloat = UnityEngine.Random.Range(2, 6);
            rigidbody.AddForce(force * forceFloat, ForceMode.Impulse);
            obj.AddComponent(typeof(colliderTest));
        }

        // 设置为可破坏物品
        mainController.physicsObjectQueue.Enqueue(obj);
    }

    // 播放燃烧动画
    public void playFireBurn()
    {
        Transform smokeObj = transform.Find("smoke");
        if (smokeObj != null)
        {
            // Smoke shows only while the house is at stage 0 and is hidden from the first breakage
            // stage on.
            if (statusIndex <= 0)
            {
                smokeObj.gameObject.SetActive(true);
            }
            else
            {
                smokeObj.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < houseConfig.HouseFireResArr.Length; i++)
        {
            string fireRes = houseConfig.HouseFireResArr[i];
            if (fireRes == "")
            {
                continue;
            }
            Transform fireObj = transform.Find(fireRes);
            // HouseFireResArr[i] belongs to stage i+1, so only the current stage's fire object is
            // switched on, and none at stage 0.
            if (i + 1 == statusIndex)
            {
                fireObj.gameObject.SetActive(true);
            }
            else
            {
                fireObj.gameObject.SetActive(false);
            }
        }
    }

    // 播放奔跑小人
    public void playPersonRun(int personNum = -1)
    {
        if (personNum == -1)
        {
            // The default count is drawn from the current stage's HousePersonArr row, minimum
            // inclusive and maximum exclusive, which requires statusIndex of at least 1. Example:
            // row {1, 4} gives 1 to 3 runners.
            personNum = UnityEngine.Random.Range(houseConfig.HousePersonArr[statusIndex - 1][0], houseConfig.HousePersonArr[statusIndex - 1][1]);
        }

        for (int i = 0; i < personNum; i++)
        {
            // Picks prefab run001 or run002 with equal chance.
            int runIndex = UnityEngine.Random.Range(0, 2);
            GameObject personObj = PoolManager.GetInstance().getPoolObject("Prefab/Person/run00" + (runIndex + 1).ToString());

            // Runners in section 310 are scaled down to 0.7.
            if (Player.GetInstance().getCurSectionId() == 310)
            {
                personObj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            }

            // Runners in chapter 3 have their fire child hidden; in every other chapter it is
            // shown.
            if (Player.GetInstance().getCurChapterId() == 3)
            {
                personObj.GetComponent<personController>().fireObj.SetActive(false);
            }
            else
            {
                personObj.GetComponent<personController>().fireObj.SetActive(true);
            }

            personObj.GetComponent<personController>().initNormalCb();
            personObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            personObj.transform.position = transform.position;
        }
    }

    // 播放金币洒落
    public virtual void playGoldCb()
    {
        // The base version only logs; houseBuildController overrides it to pay gold.
        Debug.Log("金币洒落");
        return;
    }

    // 播放金币出现
    public virtual void clickGoldCb()
    {
        Player player = Player.GetInstance();
        // Pays nothing once the current section's chapter is destroyed; otherwise adds a flat 25
        // gold and shows it falling at the house.
        if (player.getChapterDestroyStatus(player.getCurSectionId()))
        {
            return;
        }
        Debug.Log("金币点击");
        int gold = 25;
        player.setGold(player.getGold() + gold);
        Debug.Log(gold);
        Common.commonNum.playGoldDownCb(transform.position, gold);
    }

    // 播放房屋小人定点移动
    public void playPersonSpecialRun(int personNum, float minX, float maxX, float minZ, float maxZ)
    {
        for (int i = 0; i < personNum; i++)
        {
            // Unlike playPersonRun, these runners are created from Resources rather than taken
            // from the pool, and personSpecialController is given the bounds.
            GameObject personObj = Instantiate(Resources.Load("Prefab/Person/" + "run00" + UnityEngine.Random.Range(1, 3).ToString())) as GameObject;
            personObj.GetComponent<personSpecialController>().initSpecialCb(minX, maxX, minZ, maxZ);
            personObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            personObj.transform.position = transform.position;
        }
    }

    // 关联小人性质
    public void attackPersonHouse(int nextIndex)
    {
        // Each array is optional; null entries and persons whose status is already set are
        // skipped.
        if (personHouseArr != null)
        {
            foreach (personHouseController item in personHouseArr)
            {
                if (item == null)
                {
                    continue;
                }
                if (item.getPersonStatus() == true)
                {
                    continue;
                }
                Debug.Log("动画关联小人");
                // These persons run when the new stage is at least 2 and differs from the stored
                // one, and play the fear animation otherwise. personHouse1 persons run from stage
                // 1 and do nothing otherwise.
                if (nextIndex >= 2 && statusIndex != nextIndex)
                {
                    item.playScareRunAnim();
                }
                else
                {
                    item.playNormalFearAnim();
                }
            }
        }
        if (personHouse1Arr != null)
        {
            foreach (personHouse1Controller item in personHouse1Arr)
            {
                if (item == null)
                {
                    continue;
                }
                if (item.getPersonStatus() == true)
                {
                    continue;
                }
                Debug.Log("动画关联小人");
                if (nextIndex >= 1 && statusIndex != nextIndex)
                {
                    item.playRunAnim();
                }
            }
        }
        if (personHouse3Arr != null)
        {
            foreach (personHouse3Controller item in personHouse3Arr)
            {
                if(item == null)
                {
                    continue;
                }
                if (item.getPersonStatus() == true)
                {
                    continue;
                }
                Debug.Log("动画关联小人");
                if (nextIndex >= 2 && statusIndex != nextIndex)
                {
                    item.playScareRunAnim();
                }
                else
                {
                    item.playScareAnim();
                }
            }
        }
    }
}

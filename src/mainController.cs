/*
 * Runs a level in which disasters wear down buildings: it rebuilds the section's scene, adorns and
 * houses from config and the player's saved hit points, then drives play frame by frame from
 * Update. Notifications registered in Start trigger the rebuild (resetDate), the unpause
 * (startUpdateCb), super disasters, level completion, gold prompts and queued people. Update first
 * steps through an opening collapse, then respawns queued people and times automatic attack waves;
 * each shot goes through attackHouseCb to a target picked by randomHouseCb. Player taps enter
 * through clickAttackCb. Hit points are written back to Player by saveChapterHouseStatus, and
 * checkDestroyedHouseStatus ends a level whose chapter is flagged destroyed once house hit points
 * sum to zero.
 */
using System.Linq;
using NotificationCenter;
using UnityEngine;
using System.Collections.Generic;
using System;

public class mainController : MonoBehaviour
{

    /// <summary>
    /// Shared across instances, and emptied by resetDate before each rebuild. The callback given
    /// with the limit of 400 receives one object at a time. A live, active GameObject is shrunk to
    /// zero scale by iTween over 2.8 seconds and destroyed after the same 2.8 seconds, so it
    /// disappears just as the shrink ends.
    /// </summary>
    public static Common.ObjectCountLimitQueue physicsObjectQueue = new Common.ObjectCountLimitQueue(400, (o) =>
                                                                    {
                                                                        GameObject go = o as GameObject;
                                                                        // Both checks skip plain nulls and Unity objects
                                                                        // that are already destroyed, because Unity's
                                                                        // overloaded equality reports those as null.
                                                                        if (go == null || go.Equals(null))
                                                                        {
                                                                            return;
                                                                        }

                                                                        // Inactive objects are left alone, so nothing is
                                                                        // destroyed that is currently hidden.
                                                                        if (go.activeSelf)
                                                                        {
                                                                            iTween.ScaleTo(go, Vector3.zero, 2.8f);
                                                                            UnityEngine.Object.Destroy(go, 2.8f);
                                                                        }
                                                                    });

    private GameObject adornObj;                       //装饰物件
    private GameObject seceneObj;                       //关卡主管景物件

    private GameObject houseObj;                        //当前房屋父物体    
    [HideInInspector]
    public GameObject lightObj;                         //路灯物体
    [HideInInspector]
    public List<GameObject> lightObjArr;                //路灯物体数组

    [HideInInspector]
    public List<GameObject> houseObjArr;                //房屋物体数组

    [HideInInspector]
    public List<GameObject> goldHouseArr;               //金币屋物体数组

    [HideInInspector]
    public List<GameObject> adornObjArr;                //装饰物体数组

    /// <summary>
    /// While this is set, randomHouseCb and randomClickHouseCb return it instead of any building,
    /// and harmSelectHouse and harmAllHouse spend their whole hit on it.
    /// </summary>
    [HideInInspector]
    public GameObject defendObj;                //当前防护体

    [HideInInspector]
    public houseGoldController goldHouse;               //当前金币屋

    [HideInInspector]
    public heroBase heroObj;                            //当前超人

    [HideInInspector]
    public sectionItem sectionConfig;                   //关卡配置

    [HideInInspector]
    public int sectionId;                               //当前播放关卡ID

    public GameObject cameraObj;                        //相机对象

    /// <summary>
    /// 0 means the default camera pose and 1 the section's own pose. changeCamera toggles it and
    /// resetDate puts it back to 0.
    /// </summary>
    private int cameraIndex;                            //相机状态

    /// <summary>
    /// Seconds between automatic waves before acceleration. Update divides it by 1 plus the current
    /// accelerate modulus.
    /// </summary>
    private float attackTime;                           //自动攻击间隔

    /// <summary>
    /// Shots left in the current wave. While it is above zero, Update fires shots at short
    /// intervals instead of counting toward the next wave.
    /// </summary>
    private int attackCount;                            //自动攻击波数

    private float onceTime;                             //自动攻击计时  

    private float curTime;                              //计时器

    private string[] disasterResArr;                    //灾害资源名

    /// <summary>
    /// Set only by autoAttackCb. Click attacks and super disasters reuse the last computed value,
    /// and until the first wave runs it keeps the field's default of 0.
    /// </summary>
    private float harmNum;                              //灾害伤害量

    [HideInInspector]
    public bool disasterStatus;                          //超灾状态  true正在超灾  false未超灾

    [HideInInspector]
    public bool breakStatus;                             //崩坏状态  true正在崩坏  false未崩坏

    /// <summary>
    /// Counts houses first and then adorns. A value of houseObjArr.Count + k refers to
    /// adornObjArr[k].
    /// </summary>
    private int breakIndex;                              //崩坏索引

    private float breakTime;                             //崩坏计时

    /// <summary>
    /// Once true, checkDestroyedHouseStatus does nothing and Update stops adding people, until
    /// resetDate clears it.
    /// </summary>
    private bool overDestroy;                           //结束状态  true关卡完成  false未完成

    private DateTime nextShowTime;                      //下一次金币显示的日期

    private Vector3 goldPos;                            //金币显示坐标

    private int goldNum;                                //金币显示数量

    /// <summary>
    /// Filled by getAttackRect from the "attack_rect" children and passed to wind attacks. All four
    /// stay at -999 when that child is missing.
    /// </summary>
    private float minX;                                 //最小攻击点X轴
    private float maxX;                                 //最大攻击点X轴
    private float minZ;                                 //最小攻击点Z轴
    private float maxZ;                                 //最大攻击点Z轴

    /// <summary>
    /// true means the opening step in startUpdateCb is skipped. resetDate sets it to true only for
    /// a freshly created save record.
    /// </summary>
    private bool isStart;                               //首次进关卡

    /// <summary>
    /// Update returns at once while this is true. resetDate sets it and startUpdateCb clears it, so
    /// a rebuilt level stays frozen until it is started.
    /// </summary>
    private bool isPause;                               //游戏暂停

    /// <summary>
    /// This list and personPosArr grow together, so entry i of one pairs with entry i of the other.
    /// </summary>
    private List<string> destroyPersonArr;              //缓冲破坏时的人物

    private List<Vector3> personPosArr;                 //缓冲破坏时的人物坐标

    private DateTime personTime;                        //增加破坏时的人物时间

    // Use this for initialization
    void Start()
    {
        // 初始化SDK
        sdkManager.Instance.initSdk();
        sdkManager.Instance.reportCustomGameEvent(YYEventId.EnterGame);

        // A timeout of -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on. The
        // observers registered next drive the rest of the flow. LOAD_GAME rebuilds the level,
        // START_GAME sets up random courses and unpauses, and SWITCH_SECTION does both.
        Screen.sleepTimeout = -1;

        // 监听触发灾害
        NotificationManager.Instance.AddObserver(onSuperDisaster,
                                                 Notification.ACTIVIATE_SUPER_DISASTER);

        // 监听转换场景
        NotificationManager.Instance.AddObserver(resetScene, Notification.SWITCH_SECTION);

        // 监听关卡破坏
        NotificationManager.Instance.AddObserver(onChapterDestroyed, Notification.CHAPTER_DESTROYED);

        // 监听金币的提示
        NotificationManager.Instance.AddObserver(showGoldPrize, Notification.SHOW_GOLD_PRIZE);

        // 监听开始游戏
        NotificationManager.Instance.AddObserver(startGameCb, Notification.START_GAME);

        // 监听加载游戏
        NotificationManager.Instance.AddObserver(loadGameCb, Notification.LOAD_GAME);

        // 添加游戏中破坏时的人物
        NotificationManager.Instance.AddObserver(addDestroyPerson, Notification.DESTROY_PERSON);
    }

    /// <summary>
    /// Body must hold the person's object name as a string and Sender its world position as a
    /// Vector3. Both are queued until the next 15-second tick of Update calls addHousePerson.
    /// </summary>
    public void addDestroyPerson(Notification notification = null)
    {
        destroyPersonArr.Add((string)notification.Body);
        personPosArr.Add((Vector3)notification.Sender);
    }

    /// <summary>
    /// Rebuilds the level but leaves it paused. A later START_GAME unpauses it through startGameCb.
    /// </summary>
    public void loadGameCb(Notification notification = null)
    {
        resetDate();
    }

    private void startGameCb(Notification notification = null)
    {
        // RandCourseManager receives this controller before startUpdateCb unpauses, because Update
        // calls checkRandCourse on every unpaused frame.
        RandCourseManager.GetInstance().initRandCourseMananger(this);

        startUpdateCb();

    }

    #region 转换场景
    /// <summary>
    /// 初始化场景
    /// </summary>
    private void resetScene(Notification notification = null)
    {
        // Does the same work as loadGameCb followed by the unpause half of startGameCb, without
        // initialising RandCourseManager again.
        resetDate();

        startUpdateCb();

    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    private void resetDate()
    {
        // The queue is emptied before the old scene objects are destroyed below, so it holds no
        // objects from the previous level.
        physicsObjectQueue.Clear();

        // The section is read from Player, so any caller must change Player's section before
        // calling this. changeScene does so.
        sectionId = Player.GetInstance().getCurSectionId();

        // 准备摄像机
        Debug.Log("切换关卡");
        // Puts the camera back to its default pose to match cameraIndex = 0. changeCamera will
        // therefore move to the section view next.
        cameraObj.transform.position = Common.commonNum.cameraDefaultPos;
        cameraObj.transform.rotation = Quaternion.Euler(Common.commonNum.cameraDefaultRotate);
        cameraIndex = 0;

        curTime = 0;
        attackCount = 0;
        onceTime = 0;

        // Keeps Update from running the opening collapse until startUpdateCb decides whether one
        // plays.
        breakStatus = true;
        breakIndex = 0;
        breakTime = 0;

        disasterStatus = false;

        overDestroy = false;

        // Starting the person timer now means the first respawn comes 15 seconds after the
        // rebuild.
        nextShowTime = DateTime.Now;

        destroyPersonArr = new List<string>();
        personPosArr = new List<Vector3>();

        personTime = DateTime.Now;

        Debug.Log(sectionId);

        //根据当前关卡ID获取关卡配置
        sectionConfig = loadConfig.GetInstance().getSectionConfigItem(sectionId);

        // Seconds between automatic waves, before Update applies acceleration.
        attackTime = Player.GetInstance().getParameterValue(2);

        // 清空缓存池
        PoolManager.GetInstance().clearObjectPool();

        //清除动态层
        if (Common.commonNum.dynamicLayer != null)
        {
            // Disaster effects, spawned people and cutscenes are all parented to this layer during
            // play, so destroying it removes them together.
            Destroy(Common.commonNum.dynamicLayer);
        }
        Common.commonNum.dynamicLayer = new GameObject("dynamiclayer");

        // Becomes false when either hit-point list has to be rebuilt instead of read from Player.
        // It decides at the end whether a fresh save record is written.
        bool hasCache = true;
        // 场景
        Destroy(seceneObj);

        // Each prefab path is "Prefab/" followed by a resource id from the section config. The old
        // instance is destroyed first so only one scene is present.
        seceneObj = Instantiate(Resources.Load<GameObject>("Prefab/" + sectionConfig.SectionResId));
        // The layout receives this controller's GameObject as its owner.
        seceneObj.GetComponent<layoutController>().initLayout(gameObject);     //初始化场景


        // 装饰物
        Destroy(adornObj);
        adornItem adornConfig = loadConfig.GetInstance().getAdornConfigItem(sectionConfig.AdornResId);
        // The adorn config is kept in a local because zawu initialisation and the fresh save
        // record below also need it.
        adornObj = Instantiate(Resources.Load<GameObject>("Prefab/" + adornConfig.AdornRes));
        adornObj.GetComponent<adornController>().initAdorn(adornConfig);      //初始化装饰物

        //房屋
        Destroy(houseObj);
        houseObj = Instantiate(Resources.Load<GameObject>("Prefab/" + sectionConfig.HouseResId));
        houseObjArr = new List<GameObject>();

        // The order of this array fixes the index of each house's hit points.
        // saveChapterHouseStatus writes the values back in the same houseObjArr order.
        houseBuildController[] houseArr = houseObj.GetComponentsInChildren<houseBuildController>();
        float[] houseHpArr = Player.GetInstance().getHouseHpArr();
        // With no saved record, every house starts at its configured hit points for this section.
        if (houseHpArr == null)
        {
            hasCache = false;
            List<float> hpList = new List<float>();

            foreach (houseBuildController item in houseArr)
            {
                houseItem houseConfig = loadConfig.GetInstance().getHouseConfigItem(item.houseId);
                // The entry index comes from the last two digits of the section id. For example,
                // section 203 gives 203 % 100 - 1 = 2, the third entry.
                hpList.Add(houseConfig.HouseHpArr[(sectionId % 100) - 1]);
            }

            houseHpArr = hpList.ToArray();
        }
        else if (Player.GetInstance().
                 getChapterDestroyStatus(Player.GetInstance().getCurSectionId()))
        {
            // Once the chapter has been destroyed, every house restarts at 10 hit points, whatever
            // was cached.
            hasCache = false;
            List<float> hpList = new List<float>();

            foreach (houseBuildController item in houseArr)
            {
                hpList.Add(10);
            }

            houseHpArr = hpList.ToArray();
        }

        // Each house's final hit points are capped at its configured value, and any house beyond
        // the end of the cached array uses the configured value.
        for (int i = 0; i < houseArr.Length; i++)
        {
            float hp = 0f;
            float defHp = loadConfig.GetInstance().getHouseConfigItem(houseArr[i].houseId).HouseHpArr[(sectionId % 100) - 1];

            if (i + 1 > houseHpArr.Length)
            {
                hp = defHp;
            }
            else
            {
                // Takes the smaller of the two values. With a configured 500 and a cached 320 the
                // house gets 320, and with a cached 800 it gets 500.
                if (defHp < houseHpArr[i])
                {
                    hp = defHp;
                }
                else
                {
                    hp = houseHpArr[i];
                }
            }

            houseArr[i].initHouse(hp, this);   //初始化房屋
            houseObjArr.Add(houseArr[i].gameObject);
        }

        //装饰物
        adornObjArr = new List<GameObject>();

        // Follows the same rules as houses above, except that cached values are not capped at the
        // configured ones.
        houseZawuController[] zawuArr = houseObj.GetComponentsInChildren<houseZawuController>();
        float[] zawuHpArr = Player.GetInstance().getAdornHpArr();
        if (zawuHpArr == null)
        {
            hasCache = false;
            List<float> hpList = new List<float>();

            foreach (houseZawuController item in zawuArr)
            {
                houseItem houseConfig = loadConfig.GetInstance().getHouseConfigItem(item.houseId);
                hpList.Add(houseConfig.HouseHpArr[(sectionId % 100) - 1]);
            }

            zawuHpArr = hpList.ToArray();
        }
        else if (Player.GetInstance().
                 getChapterDestroyStatus(Player.GetInstance().getCurSectionId()))
        {
            hasCache = false;
            List<float> hpList = new List<float>();

            foreach (houseZawuController item in zawuArr)
            {
                hpList.Add(10);
            }

            zawuHpArr = hpList.ToArray();
        }

        for (int i = 0; i < zawuArr.Length; i++)
        {
            // zawuHpArr is indexed directly, so it must have at least as many entries as zawuArr.
            zawuArr[i].initHouse(zawuHpArr[i], adornConfig);   //初始化装饰物
            adornObjArr.Add(zawuArr[i].gameObject);
        }

        //移动建筑
        houseMoveController[] moveHouseArr = houseObj.GetComponentsInChildren<houseMoveController>();
        for (int i = 0; i < moveHouseArr.Length; i++)
        {
            // Every moving building is initialised with the same argument of 1.
            moveHouseArr[i].initHouse(1);   //初始化移动建筑
        }

        //金币屋
        goldHouseArr = new List<GameObject>();
        // Only direct children whose names contain "jinbiwu" become anchors. addGoldHouse picks
        // one of them at random.
        for (int i = 0; i < houseObj.transform.childCount; i++)
        {
            Transform housePosObj = houseObj.transform.GetChild(i);
            if (housePosObj.name.Contains("jinbiwu"))
            {
                goldHouseArr.Add(housePosObj.gameObject);
            }
        }

        // People are placed only after all houses exist, because their bounds come from the house
        // prefab's "rect" child.
        initPersonHouseArr();

        // The attack bounds must be ready before any wind wave runs.
        getAttackRect();

        isStart = false;
        // The rebuilt level stays frozen until startUpdateCb runs.
        isPause = true;
        Player player = Player.GetInstance();
        // A new record is written only when data had to be built here and the chapter is not
        // destroyed. A destroyed chapter's 10-point values are never saved.
        if (!hasCache)
        {
            if (!player.getChapterDestroyStatus(player.getCurSectionId()))
            {
                List<bool> adornList = new List<bool>();
                // The record gets one false flag for each adorn hit point entry in the config.
                foreach (float adorn in adornConfig.AdornHpArr)
                {
                    adornList.Add(false);
                }
                player.addHouseObj(player.getCurSectionId(), houseHpArr, zawuHpArr, adornList.ToArray());

                // A freshly created record marks the level as already started, so startUpdateCb
                // skips the opening animation and collapse for it.
                isStart = true;
            }
        }
    }

    /// <summary>
    /// Unpauses the level. The opening animation and collapse play only on the first start of a
    /// level that was loaded from a cached record and is not yet destroyed.
    /// </summary>
    private void startUpdateCb()
    {
        Player player = Player.GetInstance();
        if (!isStart)
        {
            //未完成状态
            if (!player.getChapterDestroyStatus(player.getCurSectionId()))
            {
                // Lets Update run the staged collapse of damaged buildings while the opening
                // animation plays.
                breakStatus = false;
                //播放打开动画
                Debug.Log(sectionConfig.OpenAnimation);
                GameObject ani = Instantiate(Resources.Load<GameObject>(sectionConfig.OpenAnimation));
                ani.transform.SetParent(Common.commonNum.dynamicLayer.transform);
                openAnimationController aniCon = ani.GetComponent<openAnimationController>();
                aniCon.initOpenAnimation(this);
                // Moves the animation to the height of the house prefab's "attackOffset" child and
                // keeps its own X and Z.
                Vector3 pos = houseObj.transform.Find("attackOffset").position;
                ani.transform.position = new Vector3(ani.transform.position.x, pos.y, ani.transform.position.z);

                PlatformManager.Instance.Verbrate(true);
            }
            // Set even when the chapter is destroyed, so a later startUpdateCb call does not
            // replay the opening animation.
            isStart = true;
        }

        isPause = false;

        // Runs on every start, including after a rebuild.
        adornObj.GetComponent<adornController>().destructUnlockAdorn();
        // Forces a collection and unloads assets after the prefab swaps in resetDate.
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region 逻辑执行
    /// <summary>
    /// Runs in this order each frame: the pause check, the opening collapse (which blocks
    /// everything else until breakStatus is true), the person respawn, the random-course check, and
    /// then automatic attack timing.
    /// </summary>
    private void Update()
    {
        if (isPause)
        {
            return;
        }

        //首次崩坏
        if (!breakStatus)
        {
            // The first building waits 1 second and each later one 0.2 seconds. With 3 houses and
            // 2 adorns they break at about 1.0, 1.2 and 1.4 seconds (houses) and 1.6 and 1.8
            // seconds (adorns).
            breakTime += Time.deltaTime;
            float breakThreshold = 0.2f;
            if (breakIndex == 0)
            {
                breakThreshold = 1f;
            }
            if (breakTime < breakThreshold)
            {
                return;
            }
            // Subtracting instead of resetting keeps the leftover time, so a long frame does not
            // stretch the schedule.
            breakTime -= breakThreshold;

            // Only buildings that report getInitDestroy get changeHpStatus, but the index advances
            // for every building.
            if (breakIndex < houseObjArr.Count)
            {
                houseBaseController house = houseObjArr[breakIndex].GetComponent<houseBaseController>();
                if (house.getInitDestroy())
                {
                    house.changeHpStatus();
                }

                breakIndex++;
                return;
            }
            // Once every house and adorn has been visited, each frame returns here until
            // breakStatus becomes true.
            if (breakIndex - houseObjArr.Count < adornObjArr.Count)
            {
                houseBaseController zawu = adornObjArr[breakIndex - houseObjArr.Count].GetComponent<houseBaseController>();
                if (zawu.getInitDestroy())
                {
                    zawu.changeHpStatus();
                }

                breakIndex++;
                return;
            }
            return;
        }

        //加人
        if ((DateTime.Now - personTime).TotalSeconds >= 15 && !overDestroy)
        {
            // Uses wall-clock time, so the 15-second interval ignores Time.timeScale. Nothing is
            // added after the level is finished.
            personTime = DateTime.Now;
            addHousePerson();
        }

        // 检查随机走格
        RandCourseManager.GetInstance().checkRandCourse();

        //超灾中或已经破坏或未进行破坏，则不进行自动攻击计时
        if (disasterStatus ||
            Player.GetInstance().getChapterDestroyStatus(Player.GetInstance().getCurSectionId()) ||
            !adornObj.GetComponent<adornController>().getAdornDestruct())
        {
            // Automatic timing runs only when no super disaster is active, the chapter is not yet
            // destroyed, and the adorn controller reports that destruction is allowed.
            return;
        }

        //非超灾中，自动攻击计时
        curTime += Time.deltaTime;

        // During a wave, curTime keeps growing (it is increased just above), so time spent firing
        // counts toward the next wave.
        if (attackCount > 0)
        {
            //发起攻击
            onceTime += Time.deltaTime;
            float diffStand = 0.2f;
            // For volcano and surf waves, the shot after the opening big effect waits 1 second
            // instead of 0.2. At that point attackCount still equals the parameter value, because
            // autoAttackCb added one extra shot.
            if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.VOLCANO || sectionConfig.DisasterId == (int)E_ATTACKTYPE.SURF)
            {
                if (attackCount == (int)Player.GetInstance().getParameterValue(3))
                {
                    diffStand = 1.0f;
                }
            }

            // Acceleration shortens the gap. An accelerate modulus of 1 turns the gap of 0.2 into
            // 0.1 seconds.
            diffStand /= (1 + BuffManager.Instance.CurrentAccelerateModulus());
            if (onceTime > diffStand)
            {
                attackHouseCb();
            }
            return;
        }

        // With attackTime 10 and an accelerate modulus of 1 a wave starts every 5 seconds.
        // Subtracting instead of zeroing keeps any extra time.
        if (curTime >= attackTime / (1 + BuffManager.Instance.CurrentAccelerateModulus()))
        {
            curTime -= attackTime / (1 + BuffManager.Instance.CurrentAccelerateModulus());

            //自动伤害
            autoAttackCb();
        }


    }

    /// <summary>
    /// Starts a wave. It computes the damage per shot, sets the shot count, fires the first shot at
    /// once, then saves hit points and checks for level completion. Update fires the remaining
    /// shots.
    /// </summary>
    public void autoAttackCb()
    {
        Debug.Log("攻击开始");
        // Both factors are truncated to int before they are multiplied. A prize of 150.7 with an
        // output modulus of 0.5 gives 150 * (int)2.5 = 150 * 2 = 300.
        harmNum = ((int)Player.GetInstance().getAttackPrizeGold()) * (int)(2 + BuffManager.Instance.CurrentOutputModulus());
        attackCount = (int)Player.GetInstance().getParameterValue(3);

        //火山及熔火走格在计算值基础上增加一次
        if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.VOLCANO || sectionConfig.DisasterId == (int)E_ATTACKTYPE.SURF)
        {
            // With a parameter value of 3, the wave has 4 shots. The first one decrements the
            // count back to 3, which is the value that selects the big effect in attackHouseCb and
            // the 1-second gap in Update.
            attackCount++;
            Debug.Log("实际次数  " + attackCount);
        }

        Debug.Log(attackCount);

        //发射第一波
        attackHouseCb();

        // Saving right after the first shot records the damage applied directly to buildings, then
        // the completion check runs on the saved state.
        Debug.Log("攻击前保存");

        //保存房屋状态
        saveChapterHouseStatus();

        //检查房屋是否已经破坏
        checkDestroyedHouseStatus();
    }

    /// <summary>
    /// Fires one shot of the current wave. It decrements the shot count, resets the gap timer,
    /// picks a target, and plays the effect for the section's disaster type. The shot counts as
    /// used even when no target exists.
    /// </summary>
    public void attackHouseCb()
    {
        attackCount--;

        onceTime = 0;

        // The last shot of a wave saves hit points before it is fired.
        if (attackCount <= 0)
        {
            saveChapterHouseStatus();
        }

        GameObject attackObj = randomHouseCb();

        // With no target the shot is used up and no people are scared.
        if (attackObj == null)
        {
            return;
        }

        // The effect resources are looked up again for every shot from the disaster id and the
        // level of parameter 3.
        disasterResArr = loadConfig.GetInstance().getCurLevelDisasterResConfig(sectionConfig.DisasterId, Player.GetInstance().getParameterLevel(3));

        Debug.Log("攻击详情");
        Debug.Log("攻击次数  " + attackCount);
        Debug.Log("攻击  " + harmNum);

        // The target reports its own hit point for this disaster type, which is used as the
        // effect's position.
        Vector3 housePos = attackObj.GetComponent<beattackBaseController>().getBeattackPoint(sectionConfig.DisasterId);

        if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.LIGHTNING)
        {
            //闪电
            int index = UnityEngine.Random.Range(0, disasterResArr.Length);
            // Lightning and wind use a random resource from the list. Pooled objects are parented
            // to the dynamic layer so the next rebuild removes them.
            GameObject lightObj = PoolManager.GetInstance().getPoolObject(disasterResArr[index]);
            lightObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            lightObj.GetComponent<lightController>().playLightCb(housePos, harmNum);
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.VOLCANO)
        {
            //火山
            if (attackCount == (int)Player.GetInstance().getParameterValue(3))
            {
                // This is the big effect of the wave's first shot and gets the whole resource
                // list. Every later volcano shot damages its target directly without an effect
                // object.
                GameObject volcanoObj = PoolManager.GetInstance().getPoolObject("Prefab/Volcano/volcanoPrefab");
                volcanoObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
                volcanoObj.GetComponent<volcanoController>().playVolcanoCb(housePos, harmNum, disasterResArr);
            }
            else
            {
                Debug.Log("攻击  " + harmNum);
                // A shield takes damage through defendBase. Any other target takes it through
                // houseBaseController.
                if (attackObj.GetComponent<defendBase>() != null)
                {
                    attackObj.GetComponent<defendBase>().beAttackCb(harmNum);
                }
                else
                {
                    attackObj.GetComponent<houseBaseController>().autoAttackCb(harmNum);
                }
            }
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.WIND)
        {
            //风
            int index = UnityEngine.Random.Range(0, disasterResArr.Length);
            GameObject windObj = PoolManager.GetInstance().getPoolObject(disasterResArr[index]);
            windObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            // Wind gets the attack bounds in addition to the target point.
            windObj.GetComponent<windController>().playWindCb(housePos, harmNum, minX, maxX, minZ, maxZ);
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.METEORITE)
        {
            //陨石
            int index = UnityEngine.Random.Range(0, disasterResArr.Length);
            GameObject meteoroliteObj = PoolManager.GetInstance().getPoolObject(disasterResArr[index]);
            meteoroliteObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            // A shield target has no building scale to pass, so the shorter overload is used.
            if (attackObj.GetComponent<defendBase>() != null)
            {
                meteoroliteObj.GetComponent<meteoroliteController>().playMeteoroliteCb(housePos, harmNum);
            }
            else
            {
                meteoroliteObj.GetComponent<meteoroliteController>().playMeteoroliteCb(housePos, attackObj.GetComponent<houseBaseController>().getHouseStatusScale(), harmNum);
            }
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.SURF)
        {
            //熔火
            if (attackCount == (int)Player.GetInstance().getParameterValue(3))
            {
                // Random.Range(0, 100) returns 0 to 99, so values above 80 (19 of the 100 values)
                // pick one of the other entries at random. The remaining 81% use the last entry.
                int surfIndex = disasterResArr.Length - 1;
                if (UnityEngine.Random.Range(0, 100) > 80)
                {
                    surfIndex = UnityEngine.Random.Range(0, disasterResArr.Length - 1);
                }
                GameObject surfObj = PoolManager.GetInstance().getPoolObject(disasterResArr[surfIndex]);
                surfObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
                // Like the opening animation, the surf effect is moved to the height of
                // "attackOffset".
                Vector3 pos = houseObj.transform.Find("attackOffset").position;
                surfObj.transform.position = new Vector3(surfObj.transform.position.x, pos.y, surfObj.transform.position.z);
                surfObj.GetComponent<surfController>().playSurfCb(housePos, harmNum);
            }
            else
            {
                if (attackObj.GetComponent<defendBase>() != null)
                {
                    attackObj.GetComponent<defendBase>().beAttackCb(harmNum);
                }
                else
                {
                    attackObj.GetComponent<houseBaseController>().autoAttackCb(harmNum);
                }
            }
        }

        // Every shot that has a target gives nearby people a chance to react.
        scarePersonHouseArr();
    }

    /// <summary>
    /// Handles a tap without a chosen building. When no valid target is left, it only checks
    /// whether the level is complete.
    /// </summary>
    public void clickAttackCb()
    {
        GameObject selectHouseObj = randomClickHouseCb();

        if (selectHouseObj == null)
        {
            checkDestroyedHouseStatus();
            return;
        }

        Vector3 housePos = selectHouseObj.GetComponent<beattackBaseController>().getBeattackPoint(sectionConfig.DisasterId);

        Debug.Log("坐标   " + housePos);

        clickAttackHouse(housePos);
    }

    /// <summary>
    /// Handles a tap on a specific building. An already fully broken building (scale 1 or more)
    /// triggers only the completion check.
    /// </summary>
    public void clickAttackCb(GameObject selectHouseObj)
    {
        if (selectHouseObj.GetComponent<houseBaseController>().getHouseStatusScale() >= 1)
        {
            checkDestroyedHouseStatus();
            return;
        }

        // Unlike the other overload, this uses the building's transform position and not its
        // reported hit point.
        Vector3 housePos = selectHouseObj.transform.position;

        clickAttackHouse(housePos);
    }

    private void clickAttackHouse(Vector3 housePos)
    {
        // Taps are ignored during a super disaster.
        if (disasterStatus)
        {
            return;
        }

        // The click time is updated only for taps that actually produce an effect.
        Player.GetInstance().updateClickTime();

        // Each disaster type has one fixed click prefab and uses the damage from the last
        // automatic wave.
        if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.LIGHTNING)
        {
            //闪电
            GameObject lightObj = PoolManager.GetInstance().getPoolObject("Prefab/Lightning/click_lightning");
            lightObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            lightObj.GetComponent<lightClickController>().playLightCb(housePos, harmNum);
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.VOLCANO)
        {
            //火山
            GameObject volcanoObj = PoolManager.GetInstance().getPoolObject("Prefab/Volcano/click_volcanic");
            volcanoObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            volcanoObj.GetComponent<volcanoClickController>().playVolcanoCb(housePos, harmNum);
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.WIND)
        {
            //风
            GameObject windObj = PoolManager.GetInstance().getPoolObject("Prefab/Wind/click_wind");
            windObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            windObj.GetComponent<windClickController>().playWindCb(housePos, harmNum);
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.METEORITE)
        {
            //陨石
            GameObject meteoroliteObj = PoolManager.GetInstance().getPoolObject("Prefab/Meteorolite/click_meteorolite");
            meteoroliteObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            meteoroliteObj.GetComponent<meteoroliteClickController>().playMeteoroliteCb(housePos, harmNum);
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.SURF)
        {
            //熔火
            GameObject surfObj = PoolManager.GetInstance().getPoolObject("Prefab/surf/click_surf");
            surfObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            surfObj.GetComponent<surfClickController>().playSurfCb(housePos, harmNum);
        }
    }

    //自动点击获取建筑物
    public GameObject randomHouseCb()
    {
        // A shield always takes priority over every other target.
        if (defendObj != null)
        {
            return defendObj;
        }

        // A building can be chosen while its scale is below 1 and it reports that it can be
        // destroyed.
        List<GameObject> houseArr = new List<GameObject>();
        for (int i = 0; i < houseObjArr.Count; i++)
        {
            GameObject house = houseObjArr[i];
            if (house.GetComponent<houseBaseController>().getHouseStatusScale() < 1 &&
                house.GetComponent<houseBaseController>().getDestructStatus())
            {
                houseArr.Add(house);
            }
        }

        for (int i = 0; i < adornObjArr.Count; i++)
        {
            GameObject zawu = adornObjArr[i];
            if (zawu.GetComponent<houseBaseController>().getHouseStatusScale() < 1 &&
                zawu.GetComponent<houseBaseController>().getDestructStatus())
            {
                houseArr.Add(zawu);
            }
        }

        // The gold house joins the pool only during a super disaster and only while it is not
        // fully broken.
        if (disasterStatus)
        {
            if (goldHouse != null && goldHouse.GetComponent<houseBaseController>().getHouseStatusScale() < 1)
            {
                houseArr.Add(goldHouse.gameObject);
            }
        }

        // Returns null when nothing can be hit, and attackHouseCb then skips the shot.
        if (houseArr.Count <= 0)
        {
            return null;
        }
        int index = UnityEngine.Random.Range(0, houseArr.Count);
        return houseArr[index];
    }

    /// <summary>
    /// Uses the same rules as randomHouseCb, but the gold house is never included and adorns are
    /// included only after the chapter is destroyed.
    /// </summary>
    public GameObject randomClickHouseCb()
    {
        if (defendObj != null)
        {
            return defendObj;
        }

        List<GameObject> houseArr = new List<GameObject>();
        for (int i = 0; i < houseObjArr.Count; i++)
        {
            GameObject house = houseObjArr[i];
            if (house.GetComponent<houseBaseController>().getHouseStatusScale() < 1 &&
                house.GetComponent<houseBaseController>().getDestructStatus())
            {
                houseArr.Add(house);
            }
        }

        //只有关卡破坏了，才能破坏装饰物
        if (Player.GetInstance().getChapterDestroyStatus(Player.GetInstance().getCurSectionId()))
        {
            for (int i = 0; i < adornObjArr.Count; i++)
            {
                GameObject zawu = adornObjArr[i];
                if (zawu.GetComponent<houseBaseController>().getHouseStatusScale() < 1 &&
                    zawu.GetComponent<houseBaseController>().getDestructStatus())
                {
                    houseArr.Add(zawu);
                }
            }
        }

        if (houseArr.Count <= 0)
        {
            return null;
        }
        int index = UnityEngine.Random.Range(0, houseArr.Count);
        return houseArr[index];
    }

    public void harmSelectHouse()
    {
        if (defendObj != null)
        {
            defendBase defend = defendObj.GetComponent<defendBase>();

            // A shield takes damage equal to its full hit points, and no building is touched.
            defend.beAttackCb(defend.getDefendHp());
            return;
        }

        List<int> houseArr = new List<int>();
        int count = 0;
        // Makes at most 20 random draws. Repeated indices are skipped but still use up a draw, so
        // fewer than 3 houses can be hit when few remain.
        for (int i = 0; i < 20; i++)
        {
            // A house is recorded as tried even when it is already fully broken and not damaged.
            int index = UnityEngine.Random.Range(0, houseObjArr.Count);
            if (!houseArr.Contains(index))
            {
                houseBaseController houseOC = houseObjArr[index].GetComponent(typeof(houseBaseController)) as houseBaseController;
                if (houseOC.getHouseStatusScale() < 1)
                {
                    count++;
                    houseOC.autoAttackCb(harmNum);
                }
                houseArr.Add(index);

                // Stops after 3 houses have been damaged.
                if (count >= 3)
                {
                    break;
                }
            }
        }


    }

    /// <summary>
    /// Splits one fixed amount of damage evenly across all houses that are not fully broken, gives
    /// the gold house one equal share during a super disaster, then saves hit points.
    /// </summary>
    public void harmAllHouse()
    {
        if (defendObj != null)
        {
            defendBase defend = defendObj.GetComponent<defendBase>();

            defend.beAttackCb(defend.getDefendHp());
            return;
        }

        // This local hides the field, so the wave damage is not used here. With a section output
        // of 100, the amount is 600.
        float harmNum = 6f * Player.GetInstance().getSectionOutput();
        int houseCount = 0;
        foreach (GameObject house in houseObjArr)
        {

            // The first pass counts the targets so that each one gets an equal share. Houses are
            // read through houseBuildController here, not houseBaseController.
            if ((house.GetComponent(typeof(houseBuildController)) as houseBuildController).getHouseStatusScale() < 1)
            {
                houseCount++;
            }
        }

        foreach (GameObject house in houseObjArr)
        {
            houseBuildController houseOC = house.GetComponent(typeof(houseBuildController)) as houseBuildController;
            if (houseOC.getHouseStatusScale() < 1)
            {
                // With 600 damage and 4 unbroken houses, each takes 150. houseCount is at least 1
                // whenever this line runs.
                houseOC.superAttackCb((harmNum / houseCount));
            }
        }

        //如果金币屋存在，也会受伤害
        if (disasterStatus &&
            goldHouse != null && goldHouse.GetComponent<houseBaseController>().getHouseStatusScale() < 1)
        {
            // Mathf.Max keeps the divisor at 1 or more when no house is left, so the gold house
            // then takes the whole amount.
            goldHouse.autoAttackCb((harmNum / Mathf.Max(houseCount, 1)));
        }
        // Saves after the whole-level hit so the damage persists. saveChapterHouseStatus itself
        // skips saving for a destroyed chapter.
        saveChapterHouseStatus();
    }

    /// <summary>
    /// 产生超级灾害
    /// </summary>
    public void onSuperDisaster(Notification notification = null)
    {
        // Every super effect is moved to this height and keeps its own X and Z.
        Vector3 pos = houseObj.transform.Find("attackOffset").position;
        // This stops automatic waves and taps until resetDate runs. It is set before the effect is
        // spawned.
        disasterStatus = true;
        // 进行超灾攻击
        if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.LIGHTNING)
        {
            //闪电
            string[] lightArr = { "Prefab/Lightning/super_lightning" };
            // Each list has a single entry, so the random index is always 0.
            int index = UnityEngine.Random.Range(0, lightArr.Length);
            GameObject lightObj = PoolManager.GetInstance().getPoolObject(lightArr[index]);
            lightObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            lightObj.transform.position = new Vector3(lightObj.transform.position.x, pos.y, lightObj.transform.position.z);
            lightObj.GetComponent<lightSuperController>().playSuperDisasterCb(this, harmNum);
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.VOLCANO)
        {
            //火山
            string[] volcanoArr = { "Prefab/Volcano/volcanoLiquidPrefab" };
            int index = UnityEngine.Random.Range(0, volcanoArr.Length);
            GameObject volcanoObj = PoolManager.GetInstance().getPoolObject(volcanoArr[index]);
            volcanoObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            volcanoObj.transform.position = new Vector3(volcanoObj.transform.position.x, pos.y, volcanoObj.transform.position.z);
            volcanoObj.GetComponent<volcanoSuperController>().playSuperDisasterCb(this, harmNum);

        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.WIND)
        {
            //风
            string[] windArr = { "Prefab/Wind/super_wind" };
            int index = UnityEngine.Random.Range(0, windArr.Length);
            GameObject windObj = PoolManager.GetInstance().getPoolObject(windArr[index]);
            windObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            windObj.transform.position = new Vector3(windObj.transform.position.x, pos.y, windObj.transform.position.z);
            // Wind gets a fixed value of 10 instead of the wave damage.
            windObj.GetComponent<windSuperController>().playSuperDisasterCb(this, 10f);
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.METEORITE)
        {
            //陨石
            string[] meteoroliteArr = { "Prefab/Meteorolite/super_meteorolite" };
            int index = UnityEngine.Random.Range(0, meteoroliteArr.Length);
            GameObject meteoroliteObj = PoolManager.GetInstance().getPoolObject(meteoroliteArr[index]);
            meteoroliteObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            meteoroliteObj.transform.position = new Vector3(meteoroliteObj.transform.position.x, pos.y, meteoroliteObj.transform.position.z);
            meteoroliteObj.GetComponent<meteoroliteSuperController>().playSuperDisasterCb(this, harmNum);
        }
        else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.SURF)
        {
            //熔火
            string[] surfArr = { "Prefab/surf/super_surf" };
            int index = UnityEngine.Random.Range(0, surfArr.Length);
            GameObject surfObj = PoolManager.GetInstance().getPoolObject(surfArr[index]);
            surfObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            surfObj.transform.position = new Vector3(surfObj.transform.position.x, pos.y, surfObj.transform.position.z);
            surfObj.GetComponent<surfSuperController>().playSuperDisasterCb(this, harmNum);
        }
    }

    /// <summary>
    /// 加超级英雄
    /// </summary>
    public void addSuperMan()
    {
        // One of the three hero prefabs is chosen at random.
        string[] heroArr = { "Prefab/Hero/hero_s", "Prefab/Hero/hero_b", "Prefab/Hero/hero_c" };
        int index = UnityEngine.Random.Range(0, heroArr.Length);
        GameObject herobj = Instantiate(Resources.Load<GameObject>(heroArr[index]));
        heroBase heroOC = herobj.GetComponent<heroBase>();
        // The hero is placed under the house prefab's "yingxiong" child and keeps its local
        // transform.
        herobj.transform.SetParent(houseObj.transform.Find("yingxiong"), false);
        heroOC.initHero(sectionConfig.HeroHp, sectionConfig.DefendRes, this);
        // Kept so other code can reach the current hero through this controller.
        heroObj = heroOC;
    }

    /// <summary>
    /// 添加防护罩
    /// </summary>
    /// <param name="defendRes">防护罩资源名字</param>
    /// <returns></returns>
    public defendBase addDefendCb(string defendRes)
    {
        // The prefab path is fixed. The shield is placed under the "baohuzhao" child and becomes
        // defendObj, which redirects targeting to it.
        defendObj = Instantiate(Resources.Load<GameObject>("Prefab/Guard/Guard_02"));
        defendObj.transform.SetParent(houseObj.transform.Find("baohuzhao"), false);
        // Points the guide at the shield's anchor.
        GuideManager.Instance.ActivateGuide(GuideType.DefeatSuperHero, houseObj.transform.Find("baohuzhao").position);
        return defendObj.GetComponent<defendBase>();
    }

    /// <summary>
    /// 添加击破时的碎片
    /// </summary>
    /// <param name="breakRes">碎片预制件名称</param>
    public void addBreakDefend(string breakRes)
    {
        // The fragment prefab path is fixed and it goes under the same "baohuzhao" anchor as the
        // shield.
        GameObject breakdefend = Instantiate(Resources.Load<GameObject>("Prefab/Guard/Fragmented"));
        breakdefend.transform.SetParent(houseObj.transform.Find("baohuzhao"), false);
    }

    /// <summary>
    /// 添加金币屋
    /// </summary>
    public void addGoldHouse()
    {
        // The gold house prefab and its prize time come from the section config.
        GameObject house = Instantiate(Resources.Load<GameObject>(sectionConfig.GoldHouseRes));
        houseGoldController houseOC = house.GetComponent<houseGoldController>();
        houseOC.initHouse(this, sectionConfig.GoldPrizeTime);
        // The anchor is one of the children collected in resetDate, chosen at random. The guide
        // points at that same anchor.
        int anchorIndex = UnityEngine.Random.Range(0, goldHouseArr.Count);
        house.transform.SetParent(goldHouseArr[anchorIndex].transform, false);
        goldHouse = houseOC;
        GuideManager.Instance.ActivateGuide(GuideType.DestroyGoldHouse, goldHouseArr[anchorIndex].transform.position);
    }

    /// <summary>
    /// 检查是否建筑物已经被破坏
    /// </summary>
    public void checkDestroyedHouseStatus()
    {
        // Stops the completion from running twice once the level is finished.
        if (overDestroy)
        {
            return;
        }
        //已经是破坏状态
        if (Player.GetInstance().getChapterDestroyStatus(Player.GetInstance().getCurSectionId()))
        {
            // Only houses are summed; adorns do not count toward completion.
            float totalHouseHp = 0;
            foreach (GameObject houseObj in houseObjArr)
            {
                totalHouseHp += houseObj.GetComponent<houseBaseController>().getCurHp();
            }
            // Completion needs both the destroyed flag from Player and a total of zero or less.
            // Damage alone does not finish a level that is not flagged destroyed.
            if (totalHouseHp <= 0)
            {
                //完成
                onChapterDestroyed();
            }

        }
    }

    /// <summary>
    /// 转换关卡
    /// </summary>
    public void changeScene()
    {
        // Only 101, 201, 301 and 401 cycle. Any other ID is left unchanged, and the level is reset
        // to the same section. The player moves to the section first, since resetDate reads it.
        if (sectionId == 101)
        {
            sectionId = 201;
        }
        else if (sectionId == 201)
        {
            sectionId = 301;
        }
        else if (sectionId == 301)
        {
            sectionId = 401;
        }
        else if (sectionId == 401)
        {
            sectionId = 101;
        }
        Player.GetInstance().changeSection(sectionId);
        resetScene();
    }

    /// <summary>
    /// 转换相机
    /// </summary>
    public void changeCamera()
    {
        // The section view takes 1.9 seconds to reach and the return to the default view 0.9
        // seconds.
        if (cameraIndex == 0)
        {
            iTween.MoveTo(Camera.main.gameObject, loadConfig.GetInstance().getSectionCameraPosition(sectionId), 1.9f);
            iTween.RotateTo(Camera.main.gameObject, loadConfig.GetInstance().getSectionCameraRotation(sectionId), 1.9f);
            cameraIndex = 1;
        }
        else
        {
            iTween.MoveTo(Camera.main.gameObject, Common.commonNum.cameraDefaultPos, 0.9f);
            iTween.RotateTo(Camera.main.gameObject, Common.commonNum.cameraDefaultRotate, 0.9f);
            cameraIndex = 0;
        }

        // Tells the guide system whether the default view is showing.
        GuideManager.Instance.IsCommonCameraPerspective = cameraIndex == 0;
    }

    #endregion

    #region 任务操作

    /// <summary>
    /// 完成关卡任务
    /// </summary>
    private void onChapterDestroyed(Notification notification = null)
    {
        // Set first so that checkDestroyedHouseStatus and the person timer stop at once.
        overDestroy = true;

        // Hides the people placed in the house prefab and those spawned on the dynamic layer, so
        // only the cutscene cast remains.
        personHouseController[] personArrH = houseObj.GetComponentsInChildren<personHouseController>();
        for (int i = 0; i < personArrH.Length; i++)
        {
            personArrH[i].gameObject.SetActive(false);
        }

        personHouse1Controller[] personArrH1 = houseObj.GetComponentsInChildren<personHouse1Controller>();
        for (int i = 0; i < personArrH1.Length; i++)
        {
            personArrH1[i].gameObject.SetActive(false);
        }

        personHouse3Controller[] personArrH3 = houseObj.GetComponentsInChildren<personHouse3Controller>();
        for (int i = 0; i < personArrH3.Length; i++)
        {
            personArrH3[i].gameObject.SetActive(false);
        }

        personController[] personArr = Common.commonNum.dynamicLayer.GetComponentsInChildren<personController>();
        for (int i = 0; i < personArr.Length; i++)
        {
            personArr[i].gameObject.SetActive(false);
        }

        // Moving buildings that are not yet destroyed are hidden. Destroyed ones stay visible.
        houseMoveController[] houseArr = houseObj.GetComponentsInChildren<houseMoveController>();
        for (int i = 0; i < houseArr.Length; i++)
        {
            if (!houseArr[i].getDestroyStatus())
            {
                houseArr[i].gameObject.SetActive(false);
            }
        }

        //添加过场动画
        Instantiate(Resources.Load<GameObject>("Prefab/Cutscenes/Cutscenes")).transform.SetParent(Common.commonNum.dynamicLayer.transform);

        // Each child of "personPos" whose name contains "right" or "left" gets one ending
        // character. "right" is checked first, and other children get nothing.
        Transform personPosParent = houseObj.transform.Find("personPos");
        // Random.Range with int bounds excludes the maximum, so this is 0 or 1. The same variant
        // is used for every position.
        int index = UnityEngine.Random.Range(0, 2);
        foreach (Transform personPos in personPosParent)
        {
            GameObject person = null;
            if (personPos.name.Contains("right"))
            {
                string[] arr = { "Prefab/OverPerson/Roles_02", "Prefab/OverPerson/Roles_04" };
                person = Instantiate(Resources.Load<GameObject>(arr[index]));
            }
            else if (personPos.name.Contains("left"))
            {
                string[] arr = { "Prefab/OverPerson/Roles_01", "Prefab/OverPerson/Roles_03" };
                person = Instantiate(Resources.Load<GameObject>(arr[index]));
            }
            if (person != null)
            {
                person.transform.SetParent(personPos, false);
            }
        }
    }

    /// <summary>
    /// 显示获得的金币数量
    /// </summary>
    private void showGoldPrize(Notification notification = null)
    {
        // Body must hold a world position as a Vector3 and Sender the amount as an int. Any other
        // types make the casts throw.
        Vector3 housePos = (Vector3)notification.Body;
        int num = (int)notification.Sender;
        Debug.Log("原始坐标  =>  " + housePos);
        // The position is converted to screen coordinates.
        housePos = Camera.main.WorldToScreenPoint(housePos);
        Debug.Log("金币坐标  =>  " + housePos);

        //计时
        goldPos = housePos;
        goldNum = num;
        // Stores the position and amount together with a moment 5 seconds from now.
        nextShowTime = DateTime.Now.AddSeconds(5);
    }
    #endregion

    #region 添加人物
    /// <summary>
    /// Computes X/Z bounds from the "rect" child and hands them to the person controllers. The
    /// locals hide the fields, so the attack bounds are not changed here.
    /// </summary>
    private void initPersonHouseArr()
    {
        // -999 marks a bound that is not yet set, and the first position replaces it.
        float minX = -999;
        float maxX = -999;
        float minZ = -999;
        float maxZ = -999;
        Transform rectObj = houseObj.transform.Find("rect");
        // This array includes "rect" itself as well as all of its descendants, so its own position
        // counts toward the bounds.
        Transform[] arr = rectObj.GetComponentsInChildren<Transform>();
        foreach (Transform item in arr)
        {
            // For X positions 2, -3 and 5, minX goes -999 to 2 to -3 and stays -3, while maxX goes
            // to 2 and then 5.
            minX = minX <= item.position.x && minX != -999 ? minX : item.position.x;
            maxX = maxX >= item.position.x && maxX != -999 ? maxX : item.position.x;
            minZ = minZ <= item.position.z && minZ != -999 ? minZ : item.position.z;
            maxZ = maxZ >= item.position.z && maxZ != -999 ? maxZ : item.position.z;
        }

        // Every person type except personHouse2Controller is bound to the same rectangle.
        foreach (personHouseController item in houseObj.GetComponentsInChildren<personHouseController>())
        {
            item.initPersonHouse(minX, maxX, minZ, maxZ);
        }

        foreach (personHouse1Controller item in houseObj.GetComponentsInChildren<personHouse1Controller>())
        {
            item.initPersonHouse(minX, maxX, minZ, maxZ);
        }

        foreach (personHouse2Controller item in houseObj.GetComponentsInChildren<personHouse2Controller>())
        {
            item.initPersonHouse();
        }

        foreach (personHouse3Controller item in houseObj.GetComponentsInChildren<personHouse3Controller>())
        {
            item.initPersonHouse(minX, maxX, minZ, maxZ);
        }
    }

    /// <summary>
    /// Respawns every person queued by addDestroyPerson at their stored position, then empties the
    /// queue.
    /// </summary>
    private void addHousePerson()
    {
        if (destroyPersonArr.Count <= 0)
        {
            return;
        }

        // Bounds are recomputed from "rect" in the same way as initPersonHouseArr, because the
        // locals there are not kept.
        float minX = -999;
        float maxX = -999;
        float minZ = -999;
        float maxZ = -999;
        Transform rectObj = houseObj.transform.Find("rect");
        Transform[] positionArr = rectObj.GetComponentsInChildren<Transform>();
        foreach (Transform item in positionArr)
        {
            minX = minX <= item.position.x && minX != -999 ? minX : item.position.x;
            maxX = maxX >= item.position.x && maxX != -999 ? maxX : item.position.x;
            minZ = minZ <= item.position.z && minZ != -999 ? minZ : item.position.z;
            maxZ = maxZ >= item.position.z && maxZ != -999 ? maxZ : item.position.z;
        }


        for (int i = 0; i < destroyPersonArr.Count; i++)
        {
            // The prefab name is the stored name cut at the first space and then at the first "(".
            // Both "villager (2)" and "villager(Clone)" become "villager".
            string person = destroyPersonArr[i].Split(' ')[0];
            person = person.Split('(')[0];
            GameObject personObj = Instantiate(Resources.Load<GameObject>("Prefab/Person/" + person));
            personObj.transform.SetParent(houseObj.transform);
            // The position is taken from the matching index in personPosArr.
            personObj.transform.position = personPosArr[i];
            personHouseController personOC = personObj.GetComponent<personHouseController>();
            if (personOC != null)
            {
                personOC.initPersonHouse(minX, maxX, minZ, maxZ);
                personOC.playScareRunAnim();
            }

            personHouse1Controller personOC1 = personObj.GetComponent<personHouse1Controller>();
            if (personOC1 != null)
            {
                personOC1.initPersonHouse(minX, maxX, minZ, maxZ);
                personOC1.playRunAnim();
            }

            personHouse3Controller personOC3 = personObj.GetComponent<personHouse3Controller>();
            if (personOC3 != null)
            {
                personOC3.initPersonHouse(minX, maxX, minZ, maxZ);
                personOC3.playScareRunAnim();
            }
        }

        // New lists replace the old ones, so the queue starts empty for the next 15-second tick.
        destroyPersonArr = new List<string>();
        personPosArr = new List<Vector3>();
    }

    /// <summary>
    /// Called after each automatic shot that has a target. Each person type reacts in its own way.
    /// </summary>
    private void scarePersonHouseArr()
    {
        personHouseController[] housePerson = houseObj.GetComponentsInChildren<personHouseController>();
        for (int i = 0; i < housePerson.Length; i++)
        {
            // Random.Range(1, 101) returns 1 to 100, so each person of this type whose status is
            // true reacts with a 10% chance.
            if (housePerson[i].getPersonStatus() && UnityEngine.Random.Range(1, 101) <= 10)
            {
                housePerson[i].playFearAnim();
            }
        }

        personHouse1Controller[] housePerson1 = houseObj.GetComponentsInChildren<personHouse1Controller>();
        for (int i = 0; i < housePerson1.Length; i++)
        {
            // People of this type always react, with one animation or the other depending on
            // status.
            if (housePerson1[i].getPersonStatus())
            {
                housePerson1[i].playScare2Anim();
            }
            else
            {
                housePerson1[i].playScareAnim();
            }
        }

        personHouse2Controller[] housePerson2 = houseObj.GetComponentsInChildren<personHouse2Controller>();
        for (int i = 0; i < housePerson2.Length; i++)
        {
            housePerson2[i].playCryAnim();
        }

        personHouse3Controller[] housePerson3 = houseObj.GetComponentsInChildren<personHouse3Controller>();
        for (int i = 0; i < housePerson3.Length; i++)
        {
            if (housePerson3[i].getPersonStatus())
            {
                housePerson3[i].playAfraidAnim();
            }
        }
    }
    #endregion


    /// <summary>
    /// Sets the attack bounds used by wind shots. Unlike the person bounds, only the direct
    /// children of "attack_rect" are read, and "attack_rect" itself is not.
    /// </summary>
    private void getAttackRect()
    {
        float minX = -999;
        float maxX = -999;
        float minZ = -999;
        float maxZ = -999;
        // Without an "attack_rect" child, all four bounds stay at -999.
        Transform rectObj = houseObj.transform.Find("attack_rect");
        if (rectObj != null)
        {
            foreach (Transform item in rectObj)
            {
                minX = minX <= item.position.x && minX != -999 ? minX : item.position.x;
                maxX = maxX >= item.position.x && maxX != -999 ? maxX : item.position.x;
                minZ = minZ <= item.position.z && minZ != -999 ? minZ : item.position.z;
                maxZ = maxZ >= item.position.z && maxZ != -999 ? maxZ : item.position.z;
            }
        }

        // Only here are the fields written. Each local is copied to the field of the same name.
        this.minX = minX;
        this.maxX = maxX;
        this.minZ = minZ;
        this.maxZ = maxZ;

    }

    /// <summary>
    /// 保存当前主界面信息
    /// </summary>
    private void saveChapterHouseStatus()
    {
        Player player = Player.GetInstance();
        // Once the chapter is destroyed nothing is saved, so the 10-point values are never
        // persisted.
        if (!player.getChapterDestroyStatus(player.getCurSectionId()))
        {
            List<float> houseHpList = new List<float>();
            foreach (GameObject houseObj in houseObjArr)
            {
                // Hit points are saved in houseObjArr order, which is the same order resetDate
                // uses to read them back.
                houseHpList.Add(houseObj.GetComponent<houseBaseController>().getCurHp());
            }
            player.updateHouseHpArr(player.getCurSectionId(), houseHpList.ToArray());

            List<float> adornHpList = new List<float>();
            foreach (GameObject adornObj in adornObjArr)
            {
                adornHpList.Add(adornObj.GetComponent<houseBaseController>().getCurHp());
            }
            player.updateAdornHpArr(player.getCurSectionId(), adornHpList.ToArray());
        }
    }

    private void OnApplicationQuit()
    {
        Debug.Log("outgame");
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        Debug.Log($"lostfocus  {hasFocus.ToString()}");
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log($"pausegame  {pauseStatus.ToString()}");
        // Only when the app goes into the background: it reports the gold count, saves hit points
        // and resets the offline timer. Resuming does nothing here.
        if (pauseStatus)
        {
            Dictionary<string, object> keys = new System.Collections.Generic.Dictionary<string, object>();
            keys.Add("goldNum", Player.GetInstance().getGold());
            sdkManager.Instance.reportGameEvent("gold_count", keys);
            saveChapterHouseStatus();
            Player.GetInstance().resetLastOutlineTime();
        }
    }
}

/*
 * Keeps the game's tuning values as public static fields that any code can read and write: attack
 * and disaster timings, coin physics, map and walker bounds, volcano stone and smoke ranges,
 * per-level camera presets, double-gold timing, reward switches and display numbers. The static
 * helpers read those fields directly, so a value changed at runtime takes effect on their next
 * call. The helpers scale volcano counts from a base count and gate a click on FairyGUI's UI-touch
 * flag and the time since the player's last click. They also look up per-level reward switches,
 * pop a gold amount tip, bounce coin nodes, map world points into FairyGUI space and pick a prize
 * from config.
 */
using System.Collections.Generic;
using UnityEngine;
using Scripts.Utils;

namespace Common
{
    public class commonNum : Object
    {
        public static GameObject dynamicLayer;
        
        public static float lightningAttackTime = 1f;

        public static float volcanoAttackTime = 1f;
        public static float windAttackTime = 1f;
        public static float meteoroliteAttackTime = 1f;

        /// <summary>
        /// 掉落的人身上的金币
        /// </summary>
        public static int jinbi1Count = 5;
        public static float jinbi1Mass = 20f;
        public static float jinbi1Drag = 5f;
        /// <summary>
        /// popupPerson uses index 0 to scale a random signed x, index 1 for y and index 2 to scale
        /// a random signed z.
        /// </summary>
        public static float[] jinbi1Velocity = {2f, 4f, 5f, 2f };
        /// <summary>
        /// Each entry is the spin magnitude on one axis, and popupPerson flips its sign at random
        /// per axis.
        /// </summary>
        public static float[] jinbi1AngularVelocity = { 1f, 1f, 1f };

        /// <summary>
        /// 掉落房子堆金币
        /// </summary>
        public static int jinbi2Count = 15;

        /// <summary>
        /// Mass and drag that popupHouse applies to a house-pile coin's Rigidbody.
        /// </summary>
        public static float jinbi2Mass = 20f;
        public static float jinbi2Drag = 3f;
        /// <summary>
        /// popupHouse uses index 0 to scale a random signed x, indexes 1 and 2 as the bounds of a
        /// random y (8 to 10), and index 3 to scale a random signed z.
        /// </summary>
        public static float[] jinbi2Velocity = { 2f, 8f, 10f, 2f };
        /// <summary>
        /// Spin magnitudes per axis (5, 15, 5), each given a random sign by popupHouse.
        /// </summary>
        public static float[] jinbi2AngularVelocity = { 5f, 15f, 5f };



        public static float windSpeed = 2f;

        //地图范围
        public static float[] rectX = { 8f, -18f };
        public static float[] rectZ = { 6f, -15f };

        /// <summary>
        /// 自动跑动人的地图范围，相对于地图稍小点
        /// </summary>
        public static float[] personRectX = { 2f, -5f };
        /// <summary>
        /// 自动跑动人的地图范围，相对于地图稍小点
        /// </summary>
        public static float[] personRectZ = { 1f, -4f };


        public static float earlyGigh= 1f;
        public static float midGigh = 0.3f;
        public static float laterGigh = 0f;

        /// <summary>
        /// 火山爆发石头量
        /// </summary>
        public static int minStone = 30;
        public static int maxStone = 36;
        
        /// <summary>
        /// 火山爆发烟雾量
        /// </summary>
        public static int minSmoke = 5;
        public static int maxSmoke = 11;

        /// <summary>
        /// 自动跑动人的速度
        /// </summary>
        public static float personSpeed = 1f;

        /// <summary>
        /// 旋转角度
        /// </summary>
        public static float[][] directorArr = {
            new float[]{-180, 180},
            new float[]{-180, 180},
            new float[]{-180, 180},
            new float[]{-180, 180},
            new float[]{-180, 180},
        };

        /// <summary>
        /// 5个人间隔时间
        /// </summary>
        public static float[] personTime = { 1f, 3.5f, 5.5f, 6.5f, 7.5f, 8f };

        /// <summary>
        /// 原始数值
        /// </summary>
        public static Vector3 cameraDefaultPos = new Vector3(5.8f, 5, 2.5f);
        /// <summary>
        /// 原始数值
        /// </summary>
        public static Vector3 cameraDefaultRotate = new Vector3(43.4f, -120f, 1.7f);
        /// <summary>
        /// 关卡ID与位置旋转及位置的预设组合
        /// </summary>
        public static Dictionary<int, Vector3[]> CameraPositionPreset = new Dictionary<int, Vector3[]>(){
            {101, new Vector3[]{new Vector3(4.22f,1.45f,3.14f),new Vector3(4.22f,1.45f,3.14f)}},
            {201, new Vector3[]{new Vector3(4f,0.18f,1.31f),new Vector3(4.22f,1.45f,3.14f)}},
            {301, new Vector3[]{new Vector3(2.93f,-0.62f,2.18f),new Vector3(4.22f,1.45f,3.14f)}},
            {401, new Vector3[]{new Vector3(3.1f,-0.6f,4.3f),new Vector3(4.22f,1.45f,3.14f)}},
            {501, new Vector3[]{new Vector3(3.6f,0.59f,-2.94f),new Vector3(4.22f,1.45f,3.14f)}},
        };
        /// <summary>
        /// 关卡ID与位置旋转及位置的预设组合
        /// </summary>
        public static Dictionary<int, Vector3[]> CameraRotationPreset = new Dictionary<int, Vector3[]>(){
            {101, new Vector3[]{new Vector3(20.63f,-137.27f,-0f),new Vector3(4.22f,1.45f,3.14f)}},
            {201, new Vector3[]{new Vector3(15.81f,-112.93f,-0f),new Vector3(4.22f,1.45f,3.14f)}},
            {301, new Vector3[]{new Vector3(13.03f,-131.14f,-0f),new Vector3(4.22f,1.45f,3.14f)}},
            {401, new Vector3[]{new Vector3(-12.27f,-141.73f,-0f),new Vector3(4.22f,1.45f,3.14f)}},
            {501, new Vector3[]{new Vector3(13.77f,-61.99f,-1.44f),new Vector3(4.22f,1.45f,3.14f)}},
        };



        /// <summary>
        /// 火山持续时间
        /// </summary>
        public static float superAttackLiftTime = 20f;
        /// <summary>
        /// 火山喷发间隔
        /// </summary>
        public static float superAttackTime = 1f;

        /// <summary>
        /// 闪电球状态持续时间  
        /// </summary>
        public static float lightningBallLifeTime = 20f;
        /// <summary>
        /// 闪电球状态下闪电球扫描间隔
        /// </summary>
        public static float lightningBallAttackTime = 0.1f;


        /// <summary>
        /// 1s走2m  火山爆发时，所有的人行进的速度  
        /// </summary>
        public static float moveSpeed = 2f;

        /// <summary>
        /// 洪水状态，洪水持续时间内，喷发间隔  
        /// </summary>
        public static float volcanoLiquidAttackTime = 1f;

        /// <summary>
        /// 洪水状态，持续时间  
        /// </summary>
        public static float volcanoLiquidLifeTime = 30f;

        /// <summary>
        /// 强力风
        /// </summary>
        public static float windSuperSpeed = 6f;

        /// <summary>
        /// 双倍收益玩家显示弹窗的间隔
        /// </summary>
        public static int firstDoubleGoldTime = 7200;
        public static int firstDoubleGoldTimeDuration = 30;
        public static int otherDoubleGoldTimeDuration = 180;
        public static int doubleGoldTimes = 2;


        /// <summary>
        /// Milliseconds; getClickStatus refuses a click until at least this long has passed since
        /// the player's last recorded click.
        /// </summary>
        public static float clickTimeduration = 200f;


        /// <summary>
        /// 控制玩家是否得到升级钱砖石的奖励   -- true 就是开启，从这一关开始都会有奖励   -- false 就是没有任何奖励
        /// index 下表明的是 关卡数 -1 
        /// </summary>
        public static bool[] openAdornDestruct = { true, true, true, true, true, true, true, true, true, true };


        /// <summary>
        /// 控制玩家是否得到升级钱砖石的奖励   -- true 就是开启，从这一关开始都会有奖励   -- false 就是没有任何奖励
        /// index 下表明的是 关卡数 -1 
        /// </summary>
        public static bool[] openZawuDestruct = { true, true, true, true, true, true, true, true, true, true };

        /// <summary>
        /// 每关统一数量
        /// </summary>
        public static int[] totalTimes = { 20, 20, 20, 20, 20 };

        /// <summary>
        /// 清理收益参数
        /// </summary>
        public static double parameterNum1 = 0.081;
        public static double parameterNum2 = 0.081;
        public static double parameterNum3 = 0.6667;
        public static double parameterNum4 = 0.08;
        public static double parameterNum5 = 0.08;


        public static float GoldHouseStandTime = 20f;
        public static float GoldHouseDestroyTime = 5f;
        public static float HeroStandTime = 20f;

        public static float RandomCourseTime = 90f;

        public static bool openFacebook = false;


        /// <summary>
        /// 开启字节跳动adSdk
        /// </summary>
        public static bool useByteDanceSdk = true;

        public static float showUpNum = 50f;
        public static float showRotatePerson = 90f;
        public static float showRotateCar = 10f;

        public static float showDownNum = 30f;
        public static float showDownPerson = 99f;
        public static float showDownCar = 1f;

        public static int passNum = -1;


        public static int showRandom = 10;



        /// <summary>
        /// 获取火山石头数量
        /// </summary>
        /// <param name="normalCount"></param>
        /// <returns></returns>
        public static int getVolcanoStoneCount(int normalCount)
        {
            // Doubles the base and adds 10: a base of 3 gives 16 stones.
            return normalCount * 2 + 10;
        }

        /// <summary>
        /// 获取火山烟雾数量
        /// </summary>
        /// <param name="normalCount"></param>
        /// <returns></returns>
        public static int getVolcanoSmokeCount(int normalCount)
        {
            // Adds 5 to the base: a base of 5 gives 10 smoke puffs.
            return normalCount + 5;
        }

        /// <summary>
        /// 获取是否可以触发回血等操作
        /// </summary>
        /// <returns></returns>
        public static bool getClickStatus()
        {
            // A touch that lands on FairyGUI UI is refused before any timing is checked, so taps
            // on panels don't trigger world actions.
            if (FairyGUI.Stage.isTouchOnUI)
            {
                return false;
            }
            // Measured on the local clock against Player's last click time; at 200 ms or more this
            // returns true. This method only reads that time and does not record a new click.
            if ((System.DateTime.Now - Player.GetInstance().getLastClickTime()).TotalMilliseconds >= commonNum.clickTimeduration)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取房子是否有砸出奖励的资格
        /// </summary>
        /// <returns></returns>
        public static bool getAdornDestruct(int index)
        {
            // The index is the level number minus one. Both switch arrays hold ten entries, so 0
            // to 9 are valid and any other index throws IndexOutOfRangeException.
            return openAdornDestruct[index];
        }

        /// <summary>
        /// 获取垃圾是否有砸出奖励的资格
        /// </summary>
        /// <returns></returns>
        public static bool getZawuDestruct(int index)
        {
            // Same indexing as getAdornDestruct, read from openZawuDestruct.
            return openZawuDestruct[index];
        }

        /// <summary>
        /// 货币掉落表现（房子堆下落）
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="goldCount"></param>
        public static void playGoldDownCb(Vector3 pos, int goldCount)
        {
            //20 个金币为一份
            int jinbiCount = Mathf.CeilToInt(goldCount / 20f);
            //拆分数量多了就用规定的数量吧
            jinbiCount = (jinbiCount > jinbi2Count) ? jinbi2Count : jinbiCount;

            // The tip shows goldCount at pos after it is converted to FairyGUI root coordinates by
            // Util.TransformPositionWorldToUI.
            TipsManager.Instance.PopupNumbericTips(goldCount, Util.TransformPositionWorldToUI(pos));
        }

        /// <summary>
        /// 货币掉落后的弹跳效果
        /// </summary>
        /// <param name="node"></param>
        static void popupHouse(GameObject node)
        {
            // Reuses the node's Rigidbody when it has one and adds a Rigidbody only if it is
            // missing.
            Rigidbody body = node.GetComponent<Rigidbody>();
            if (!body)
            {
                body = node.AddComponent(typeof(Rigidbody)) as Rigidbody;
            }

            // The velocity set next is randomized. x is ±2 times Random.value, y is uniform
            // between 8 and 10, and z is ±2 times Random.value, so coins scatter mainly upward.
            body.mass = commonNum.jinbi2Mass;
            body.drag = commonNum.jinbi2Drag;

            //主要是设置随机
            body.velocity = new Vector3(commonNum.jinbi2Velocity[0] * (Random.value < 0.5 ? 1 : -1) * Random.value, Random.Range(commonNum.jinbi2Velocity[1], commonNum.jinbi2Velocity[2]), commonNum.jinbi2Velocity[3] * (Random.value < 0.5 ? 1 : -1)  * Random.value);
            // Each axis keeps its full configured magnitude, and only the sign is chosen by its
            // own coin toss.
            body.angularVelocity = new Vector3(commonNum.jinbi2AngularVelocity[0] * (Random.value < 0.5 ? 1 : -1), commonNum.jinbi2AngularVelocity[1] * (Random.value < 0.5 ? 1 : -1), commonNum.jinbi2AngularVelocity[2] * (Random.value < 0.5 ? 1 : -1));
        }

        /// <summary>
        /// 货币掉落表现（人掉落）
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="goldCount"></param>
        public static void playGoldPersonCb(Vector3 pos, int goldCount)
        {
            TipsManager.Instance.PopupNumbericTips(goldCount, Util.TransformPositionWorldToUI(pos));
        }

        /// <summary>
        /// 货币掉落后的弹跳效果
        /// </summary>
        /// <param name="node"></param>
        static void popupPerson(GameObject node)
        {
            // Unlike popupHouse, this calls AddComponent directly and does not look for an
            // existing Rigidbody first.
            Rigidbody body = node.AddComponent(typeof(Rigidbody)) as Rigidbody;

            // Mass 20 and drag 5 come from the jinbi1 settings. The velocity below takes x within
            // ±2 and z within ±5 from a random sign times Random.value, and takes y from
            // jinbi1Velocity[1].
            body.mass = commonNum.jinbi1Mass;
            body.drag = commonNum.jinbi1Drag;

            //主要是设置随机
            body.velocity = new Vector3(commonNum.jinbi1Velocity[0] * (Random.value < 0.5 ? 1 : -1) * Random.value, Random.Range(commonNum.jinbi1Velocity[1], commonNum.jinbi1Velocity[1]), commonNum.jinbi1Velocity[2] * (Random.value < 0.5 ? 1 : -1) * Random.value);
            // Spin is magnitude 1 on every axis, with each sign picked independently.
            body.angularVelocity = new Vector3(commonNum.jinbi1AngularVelocity[0] * (Random.value < 0.5 ? 1 : -1), commonNum.jinbi1AngularVelocity[1] * (Random.value < 0.5 ? 1 : -1), commonNum.jinbi1AngularVelocity[2] * (Random.value < 0.5 ? 1 : -1));
        }

        /// <summary>
        /// targetPos 2d 坐标转换
        /// </summary>
        /// <param name="targetPos"></param>
        /// <returns></returns>
        public static Vector3 getWorldToScreenPos(Vector3 targetPos)
        {
            //当前FIrUI基本分辨率
            float screenWidth = FairyGUI.GRoot.inst.width;
            float screenHeight = FairyGUI.GRoot.inst.height;

            //当前相对设计的比例
            float widthRatio = screenWidth / 720;
            // The ratios compare the FairyGUI root size with a 720 by 1560 design size; a root
            // 1080 wide gives widthRatio 1.5.
            float heightRatio = screenHeight / 1560;

            // Camera pixels are flipped against the screen's pixel height, then scaled by both ratios.
            targetPos = Camera.main.WorldToScreenPoint(targetPos);
            // WorldToScreenPoint puts the distance from the camera in z, and that value is
            // returned unscaled.
            targetPos.y = Screen.height - targetPos.y;
            targetPos.x *= widthRatio;
            targetPos.y *= heightRatio;
            return targetPos;
        }


        /// <summary>
        /// Reduces the player's three parameter levels to one config key, then returns that item's
        /// PrizeNum plus a random bonus in steps of 100.
        /// </summary>
        public static float getCurAmondPrize()
        {
            Player player = Player.GetInstance();
            // Averages levels 1 to 3 and rounds down: levels 4, 5 and 7 give 16 / 3 = 5.33, so key
            // 5.
            int curCount = (int)Mathf.Floor((player.getParameterLevel(1) + player.getParameterLevel(2) + player.getParameterLevel(3)) / 3f);

            AmondPrizeConfigItem configItem = loadConfig.GetInstance().GetAmondPrizeConfigItem(curCount);

            // The bonus comes from the width of the offset span, not from its start. With
            // OffsetArr 0 and 500, Random.Range(0, 5f) floors to 0 to 4, which adds 0 to 400. It
            // adds 500 only if Range returns exactly 5.
            return configItem.PrizeNum + Mathf.Floor(Random.Range(0, (configItem.OffsetArr[1] - configItem.OffsetArr[0]) / 100f)) * 100;
        }
    }
}

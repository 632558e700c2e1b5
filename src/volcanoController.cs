/*
 * Volcano attack that scatters pooled stone prefabs in a rough grid over the square x, z from -7
 * to 3, adds smoke prefabs beside random stones, and at the volcanoDown event returns every stone,
 * every smoke and itself to the pool. Counts come from the player's MAGMA level; prefab paths come
 * from the list passed to playVolcanoCb.
 */
using System.Collections.Generic;
using UnityEngine;

public class volcanoController : attackBaseController
{
    float[] rectX = new float[] { 3, -7 };
    float[] rectZ = new float[] { 3, -7 };

    [HideInInspector]
    public List<string> smokePrefabArr;
    [HideInInspector]
    public List<string> stonePrefabArr;

    private int stoneCount;
    private int smokeCount;
    private float widthNum;
    private float heightNum;

    private List<GameObject> stoneArr;
    private List<GameObject> smokeArr;


    public void volcanoDown()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        Debug.Log("火山石落下");

        foreach (GameObject tempStone in stoneArr)
        {
            PoolManager.GetInstance().removePoolObject(tempStone);
        }

        foreach (GameObject tempSmoke in smokeArr)
        {
            PoolManager.GetInstance().removePoolObject(tempSmoke);
        }

        PoolManager.GetInstance().removePoolObject(gameObject);
    }

    public void playVolcanoCb(Vector3 downPoint, float harmNum, string[] disasterResArr)
    {
        playSpeedUp();

        smokePrefabArr = new List<string>();
        stonePrefabArr = new List<string>();
        // A path containing "smoke" goes to smoke even if it also contains "Volcano"; other paths
        // are dropped. Both checks are case-sensitive.
        foreach (string path in disasterResArr)
        {
            if (path.Contains("smoke"))
            {
                smokePrefabArr.Add(path);
            }
            else if (path.Contains("Volcano"))
            {
                stonePrefabArr.Add(path);
            }
        }

        setHarmNum(harmNum);

        getDistributeNum();

        stoneArr = new List<GameObject>();
        float tempWidth = 0;
        float tempHeight = 0;
        // Stones fill rows along z, each in a cell of widthNum with a random offset inside it;
        // when the next stone would pass 10 units the row wraps to the next band of heightNum in
        // x. With 4 stones the cell is 5: the first row fills z -7 to 3 at x -7 to -2, the second
        // at x -2 to 3.
        for (int j = 0; j < stoneCount; j++)
        {
            float randWidth = Random.Range(0, widthNum);
            if (tempWidth + randWidth > rectZ[0] - rectZ[1])
            {
                tempWidth = 0;
                tempHeight += heightNum;
            }
            float randHeight = Random.Range(0, heightNum);
            // stonePrefabArr needs at least one path whenever stoneCount is above zero, since an
            // index is drawn from it.
            int rand = Random.Range(0, stonePrefabArr.Count);

            GameObject disasterPrefab = PoolManager.GetInstance().getPoolObject(stonePrefabArr[rand]);

            disasterPrefab.transform.SetParent(transform);
            disasterPrefab.transform.position = new Vector3(rectX[1] + tempHeight + randHeight, downPoint.y + 1, rectZ[1] + tempWidth + randWidth);
            tempWidth += widthNum;
            stoneArr.Add(disasterPrefab);
        }



        smokeArr = new List<GameObject>();
        for (int i = 0; i < smokeCount; i++)
        {
            // Smoke needs at least one stone to sit beside; each lands 0.5 to 1.2 ahead in x and
            // within 1 in z of a random stone.
            int stoneIndex = Random.Range(0, stoneCount);
            Vector3 tempPos = stoneArr[stoneIndex].transform.position;
            tempPos.x += Random.Range(0.5f, 1.2f);
            tempPos.z += Random.Range(-1f, 1f);
            int rand = Random.Range(0, smokePrefabArr.Count);

            GameObject parPrefab = PoolManager.GetInstance().getPoolObject(smokePrefabArr[rand]);
            parPrefab.transform.SetParent(transform);
            parPrefab.transform.position = tempPos;

            smokeArr.Add(parPrefab);
        }


    }

    private void getDistributeNum()
    {
        int level = (int)Player.GetInstance().getParameterValue((int)DisasterTypeEnum.MAGMA);
        stoneCount = Common.commonNum.getVolcanoStoneCount(level);
        smokeCount = Common.commonNum.getVolcanoSmokeCount(level);

        // The cell size is the side of a square holding 1/stoneCount of the 10 by 10 area: 4
        // stones give 5, 9 give about 3.33.
        widthNum = Mathf.Sqrt((Mathf.Pow(rectZ[0] - rectZ[1], 2) / stoneCount));
        heightNum = Mathf.Sqrt((Mathf.Pow(rectX[0] - rectX[1], 2) / stoneCount));
    }


}

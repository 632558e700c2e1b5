/*
 * Tracks which decorations of one configured set are destroyed and plays their destruction.
 * initAdorn must run first to size destructArr to AdornTagArr. destructUnlockAdorn plays the bomb
 * at once for tags the player already has destroyed. Update polls the player each frame and, for
 * tags newly reported destroyed, schedules staggered attacks through setDestruct. Each attacking
 * child later calls decreaseDestruct, and getAdornDestruct turns true once all scheduled children
 * have done so.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 表演用
public class adornController : MonoBehaviour
{

    // 对应的数据
    private List<bool> destructArr; // 是否已经开始破坏
    private string[] adornArr; // 装饰列表
    private adornItem adornConfig; // 装饰配置
    /// <summary>
    /// Incremented once per matching break child in setDestruct and decremented by
    /// decreaseDestruct, which never lets it go below zero.
    /// </summary>
    private int adornDestruct; // 用于记录是否完成了当前装饰的破坏处理


    // 初始化状态
    public void initAdorn(adornItem config)
    {
        adornConfig = config;
        destructArr = new List<bool>();
        for (int i = 0; i < adornConfig.AdornTagArr.Length; i++)
        {
            destructArr.Add(false);
        }
    }

    // 初始化时使用的解锁状态破坏
    public void destructUnlockAdorn()
    {
        Player player = Player.GetInstance();
        for (int i = 0; i < adornConfig.AdornTagArr.Length; i++)
        {
            string adornTag = adornConfig.AdornTagArr[i];
            if (player.getAdornDestructStatus(getIndexInConfig(adornTag)))
            {
                destructArr[i] = true;
                Transform breakLayer = transform.Find("break");
                foreach (Transform item in breakLayer.transform)
                {
                    if (item.gameObject.CompareTag(adornTag))
                    {
                        item.GetComponent<adornTotalController>().playAdornBomb();
                    }
                }
            }
        }
    }

    // 状态更新
    private void Update()
    {
        Player player = Player.GetInstance();
        for (int i = 0; i < adornConfig.AdornTagArr.Length; i++)
        {
            string adornTag = adornConfig.AdornTagArr[i];
            // The flag makes each tag trigger setDestruct at most once; once it is true, the
            // player is no longer queried for that tag.
            if (destructArr[i] == false)
            {
                if (player.getAdornDestructStatus(getIndexInConfig(adornTag)))
                {
                    destructArr[i] = true;

                    setDestruct(adornTag);
                }
            }
        }
    }

    // 设置破坏物
    private void setDestruct(string zawuTag)
    {
        int destructIndex = 0;
        Transform breakLayer = transform.Find("break");
        foreach (Transform item in breakLayer.transform)
        {
            if (item.gameObject.CompareTag(zawuTag))
            {
                adornDestruct++;
                // Delays start at 3.2 s and grow by 0.2 s per matching child, so the first three
                // matches attack at 3.2, 3.4 and 3.6 s.
                float attackTime = 3f + ((destructIndex + 1) * 0.2f);
                item.GetComponent<adornTotalController>().initAttackCb(attackTime, this);
                destructIndex++;
            }
        }
    }

    // 获取动态物品的数据
    private int getIndexInConfig(string tag)
    {
        // Finds the tag's 0-based index, then returns the first AdornSortArr row whose entries are
        // 2 and that index plus one. Example: a tag at index 0 matches a row {2, 1}, and if that
        // row is AdornSortArr[3] the result is 3.
        int index = Array.IndexOf(adornConfig.AdornTagArr, tag);
        for (int i = 0; i < adornConfig.AdornSortArr.Length; i++)
        {
            if (adornConfig.AdornSortArr[i][0] == 2 && adornConfig.AdornSortArr[i][1] == (index + 1))
            {
                return i;
            }
        }
        return -1;
    }

    public void decreaseDestruct()
    {
        if (adornDestruct > 0)
        {
            adornDestruct--;
        }
    }

    public bool getAdornDestruct()
    {
        if (adornDestruct <= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

}

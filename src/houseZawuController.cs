/*
 * A decoration house that stays inactive until the player's adorn destruct status for its slot
 * turns on. It then enables its BoxCollider once and stops polling. initHouse must run first,
 * because it clears isDestruct and resolves the slot index that Update polls. Trigger order
 * matches the moving house: auto attack, then skill attack, then click gold only after the section
 * is destroyed.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using FairyGUI;
using UnityEngine;

public class houseZawuController : houseBaseController
{
    private int index;

    public void initHouse(float curHp, adornItem config)
    {
        base.initHouse(curHp);
        this.isDestruct = false;
        this.index = this.getIndexInConfig(config);
    }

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

        if (!Player.GetInstance().getChapterDestroyStatus(Player.GetInstance().getCurSectionId()))
        {
              return;
        }

        Debug.Log("点击攻击  特使");
        clickGoldTrigger(other);
    }

    public override void autoAttackCb(float harmNum)
    {
        base.autoAttackCb(harmNum);
    }

    public override void clickAttackCb()
    {
        this.beAttackCb(1f);
    }

    public override void beAttackCb(float harmNum)
    {
        base.beAttackCb(harmNum);
    }

    private void Update()
    {
        if (this.isDestruct)
        {
            return;
        }

        if (Player.GetInstance().getAdornDestructStatus(index))
        {
            Debug.Log("可攻击");
            this.isDestruct = true;
            this.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Finds the AdornSortArr entry equal to [1, position of houseId in AdornIdArr plus one]. For
    /// example, houseId at AdornIdArr[2] matches [1, 3]. An absent houseId gives IndexOf -1, so [1,
    /// 0] is sought, and -1 is returned when nothing matches.
    /// </summary>
    private int getIndexInConfig(adornItem config)
    {
        int index = Array.IndexOf(config.AdornIdArr, this.houseId);
        for (int i = 0; i < config.AdornSortArr.Length; i++)
        {
            if (config.AdornSortArr[i][0] == 1 && config.AdornSortArr[i][1] == index + 1)
            {
                return i;
            }
        }

        return -1;
    }
}

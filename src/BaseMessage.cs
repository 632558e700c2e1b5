/*
 * Holds prize data: a base item pairing a DropPrizeType with an amount, and a drop item that adds
 * an icon count and a batch id stamped at construction.
 */
using System;
using UnityEngine;

/// <summary>
/// 奖励数据
/// </summary>
public class BasePrizeItem 
{
    public DropPrizeType type;

    public double count;

    public BasePrizeItem(DropPrizeType type, double count)
    {
        this.type = type;
        this.count = count;
    }
}

public class DropPrizeItem : BasePrizeItem
{
    public long batchId;

    public int iconCount;

    public DropPrizeItem(DropPrizeType type, double count, int iconCount)
        : base(type, count)
    {
        this.type = type;
        this.count = count;

        this.iconCount = iconCount;

        // batchId is the current local time in ticks, so two items built within the same tick
        // share an id.
        this.batchId = System.DateTime.Now.Ticks;
        Debug.Log("DropPrizeItem => batchId:" + batchId);
    }
}

/*
 * Stores per-section house state in a list keyed by houseSectionId: house hit points, adornment
 * hit points, destroyed flags for adornments, a destroyed status and a last reset time.
 * initPlayerHouse creates the empty list and must run before any other call. Each update finds the
 * first entry with the section id, replaces one field and returns true. It returns false when no
 * entry matches and never creates an entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class parameterHouse
{
    public int houseSectionId;
    public float[] houseHpArr;
    public float[] adornHpArr;
    public bool[] adornDestructArr;
    public bool destroyStatus;
    /// <summary>
    /// Stays at default(DateTime), which is DateTime.MinValue, until updateLastResetTime sets it.
    /// </summary>
    public DateTime lastResetTime;
}
public class playerHouse
{
    public List<parameterHouse> houseObjArr;
    public void initPlayerHouse()
    {
        houseObjArr = new List<parameterHouse>();
    }
    /// <summary>
    /// Always returns true and does not check for an existing entry with the same id. The arrays
    /// are stored by reference, so later changes the caller makes to them appear in the stored
    /// entry. destroyStatus starts false.
    /// </summary>
    public bool addHouseObj(int houseSectionId ,float[] houseHpArr, float[] adornHpArr, bool[] adornDestructArr)
    {
        parameterHouse item = new parameterHouse();
        item.houseSectionId = houseSectionId;
        item.houseHpArr = houseHpArr;
        item.adornHpArr = adornHpArr;
        item.adornDestructArr = adornDestructArr;
        houseObjArr.Add(item);
        return true;
    }
    public bool removeHouseObj(int houseSectionId)
    {
        for (int i = 0; i < houseObjArr.Count; i++)
        {
            if (houseObjArr[i].houseSectionId == houseSectionId)
            {
                houseObjArr.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
    public parameterHouse getHouseObj(int houseSectionId)
    {
        for (int i = 0; i < houseObjArr.Count; i++)
        {
            if (houseObjArr[i].houseSectionId == houseSectionId)
            {
                return houseObjArr[i];
            }
        }
        return null;
    }
    public bool updateHouseHpArr(int houseSectionId, float[] houseHpArr)
    {
        foreach(parameterHouse house in houseObjArr)
        {
            if(house.houseSectionId == houseSectionId)
            {
                // The new array replaces the old one by reference. It is not copied into the old
                // one.
                house.houseHpArr = houseHpArr;
                return true;
            }
        }
        return false;
    }
    public bool updateAdornHpArr(int houseSectionId, float[] adornHpArr)
    {
        foreach (parameterHouse house in houseObjArr)
        {
            if (house.houseSectionId == houseSectionId)
            {
                house.adornHpArr = adornHpArr;
                return true;
            }
        }
        return false;
    }
    public bool updateAdornDestructArr(int houseSectionId, bool[] adornDestructArr)
    {
        foreach (parameterHouse house in houseObjArr)
        {
            if (house.houseSectionId == houseSectionId)
            {
                house.adornDestructArr = adornDestructArr;
                return true;
            }
        }
        return false;
    }

    public bool updateDestroyStatus(int houseSectionId, bool destroyStatus)
    {
        foreach (parameterHouse house in houseObjArr)
        {
            if (house.houseSectionId == houseSectionId)
            {
                house.destroyStatus = destroyStatus;
                return true;
            }
        }
        return false;
    }

    public bool updateLastResetTime(int houseSectionId)
    {
        foreach (parameterHouse house in houseObjArr)
        {
            if (house.houseSectionId == houseSectionId)
            {
                // Uses local time through DateTime.Now, not a value passed by the caller.
                house.lastResetTime = DateTime.Now;
                return true;
            }
        }
        return false;
    }
}

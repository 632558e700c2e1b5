/*
 * Keeps per-chapter upgrade levels for six properties as a list of parameterObj, one per chapter
 * id, each level starting at 1. initPlayerChapter must run first, since it creates the list, and
 * it seeds chapter 1. Lookups scan in order and act on the first entry with a matching id.
 * addChapterObj does not check for duplicates, so a repeated id adds an entry that lookups cannot
 * reach until the earlier one is removed.
 */
using System.Collections.Generic;
using UnityEngine;
public class parameterObj
{
    public int parameterChapterId;
    public int parameter1Num;
    public int parameter2Num;
    public int parameter3Num;
    public int parameter4Num;
    public int parameter5Num;
    public int parameter6Num;
}
public class playerChapter
{
    public List<parameterObj> chapterObjArr;
    /// <summary>
    /// Calling this again discards every chapter's levels and starts over with only chapter 1.
    /// </summary>
    public void initPlayerChapter()
    {
        chapterObjArr = new List<parameterObj>();
        //默认 添加第一章的初始化常量
        addChapterObj(1);
    }
    public void addChapterObj(int parameterChapterId)
    {
        parameterObj item = new parameterObj();
        item.parameterChapterId = parameterChapterId;
        item.parameter1Num = 1;
        item.parameter2Num = 1;
        item.parameter3Num = 1;
        item.parameter4Num = 1;
        item.parameter5Num = 1;
        item.parameter6Num = 1;
        chapterObjArr.Add(item);
    }
    /// <summary>
    /// Removes only the first entry with the id, and returns false when there is none.
    /// </summary>
    public bool removeChapterterObj(int parameterChapterId)
    {
        for (int i = 0; i < chapterObjArr.Count; i++)
        {
            if (chapterObjArr[i].parameterChapterId == parameterChapterId)
            {
                chapterObjArr.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns null when the chapter has no entry, so callers must check before reading levels.
    /// </summary>
    public parameterObj getChapterObj(int parameterChapterId)
    {
        for (int i = 0; i < chapterObjArr.Count; i++)
        {
            if (chapterObjArr[i].parameterChapterId == parameterChapterId)
            {
                return chapterObjArr[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Raises one property level by one. For example, chapter 2 with propertyId 3 at level 3
    /// becomes 4. A propertyId outside 1..6 still returns true with nothing changed. False means
    /// only that the chapter is missing.
    /// </summary>
    public bool upPropertyLevel(int parameterChapterId,int propertyId)
    {
        for (int i = 0; i < chapterObjArr.Count; i++)
        {
            if (chapterObjArr[i].parameterChapterId == parameterChapterId)
            {
                switch (propertyId)
                {
                    case 1:
                        chapterObjArr[i].parameter1Num = chapterObjArr[i].parameter1Num + 1;
                        break;
                    case 2:
                        chapterObjArr[i].parameter2Num = chapterObjArr[i].parameter2Num + 1;
                        break;
                    case 3:
                        chapterObjArr[i].parameter3Num = chapterObjArr[i].parameter3Num + 1;
                        break;
                    case 4:
                        chapterObjArr[i].parameter4Num = chapterObjArr[i].parameter4Num + 1;
                        break;
                    case 5:
                        chapterObjArr[i].parameter5Num = chapterObjArr[i].parameter5Num + 1;
                        break;
                    case 6:
                        chapterObjArr[i].parameter6Num = chapterObjArr[i].parameter6Num + 1;
                        break;
                    default:
                        break;
                }
                return true;
            }
        }
        return false;
    }
}

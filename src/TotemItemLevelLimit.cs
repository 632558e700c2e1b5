/*
 * Decides when each of the three chapter heritage properties unlocks: in chapter 5 all are open,
 * otherwise they open at sections 3, 4 and 5, taken as the section id modulo 100. For example,
 * section id 304 gives 4, opening the armorer and soul stone combiner but not the weapon master.
 * Unknown ids are never open for the current chapter and report an open level of 0.
 */
using UnityEngine;

public class TotemItemLevelLimit
{
    public static bool IsPropertyOpen(int id, int chapter, int level)
    {
        return level >= GetChapterPropertyOpenLevel(id, chapter);
    }

    public static bool IsCurrentChapterPropertyOpen(int id)
    {
        if (Player.GetInstance().getCurChapterId() == 5)
        {
            return true;
        }
        int section = Player.GetInstance().getCurSectionId() % 100;
        switch (id)
        {
            case Attribute.CHAPTER_HERITAGE_ARMORER_PARAM:
                return section >= 3;
            case Attribute.CHAPTER_HERITAGE_SOUL_STONE_COMBINER_PARAM:
                return section >= 4;
            case Attribute.CHAPTER_HERITAGE_WEAPON_MASTER_PARAM:
                return section >= 5;
        }
        return false;
    }

    public static int GetChapterPropertyOpenLevel(int id, int chapter)
    {
        if (chapter == 5)
        {
            return 0;
        }
        switch (id)
        {
            case Attribute.CHAPTER_HERITAGE_ARMORER_PARAM:
                return 3;
            case Attribute.CHAPTER_HERITAGE_SOUL_STONE_COMBINER_PARAM:
                return 4;
            case Attribute.CHAPTER_HERITAGE_WEAPON_MASTER_PARAM:
                return 5;
        }
        return 0;
    }
}

/*
 * Shows the three heritage properties in a virtual list, registering TotemItem for the package's
 * item so each rendered row can be cast to it.
 */
using UnityEngine;
using FairyGUI;
using Random = UnityEngine.Random;
using Scripts.Utils;

public class TotemPanel : BaseAnimationWindow
{
    public TotemPanel() : base("shenzhituteng", "main", true)
    {
        UIObjectFactory.SetPackageItemExtension("ui://shenzhituteng/item", typeof(TotemItem));
    }

    protected override void OnInit()
    {
        base.OnInit();
        var list = contentPane.GetChild("list").asList;
        list.SetVirtual();
        list.itemRenderer = RenderListItem;
        list.numItems = 3;
    }
    
    /// <summary>
    /// Rows 0, 1 and 2 map to the armorer, soul stone combiner and weapon master; any other index
    /// leaves id 0, which TotemItem draws as nothing.
    /// </summary>
    private void RenderListItem(int index, GObject obj)
    {
        var item = (TotemItem)obj;
        int id = 0;
        if (index == 0) {
            id = Attribute.CHAPTER_HERITAGE_ARMORER_PARAM;
        } else if (index == 1) {
            id = Attribute.CHAPTER_HERITAGE_SOUL_STONE_COMBINER_PARAM;
        } else if (index == 2) {
            id = Attribute.CHAPTER_HERITAGE_WEAPON_MASTER_PARAM;
        }
        item.propertyId = id;
    }

}

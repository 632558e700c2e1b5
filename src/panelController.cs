/*
 * Forwards mouse presses on this object's collider to layoutController.onClickCb, ignoring presses
 * that land on FairyGUI UI.
 */
using Common;
using FairyGUI;
using UnityEngine;

public class panelController : MonoBehaviour
{
    public GameObject layoutObj;

    private void OnMouseDown()
    {
        if(Stage.isTouchOnUI)
        {
            return;
        }
        
      
        Debug.Log("click3");

        this.layoutObj.GetComponent<layoutController>().onClickCb();
    }
}

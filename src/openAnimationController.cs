/*
 * Opening animation that, once initOpenAnimation has given it the mainController, sets breakStatus
 * on it and destroys itself when the animation ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class openAnimationController : MonoBehaviour
{
    private ParticleSystem[] particleSystems;

    private mainController houseArrObj;


    public void initOpenAnimation(mainController houseArrObj)
    {
        this.houseArrObj = houseArrObj;
    }
    public void playOverCb()
    {
        Debug.Log("移除开场动画");

        houseArrObj.breakStatus = true;

        Destroy(gameObject);
    }


}

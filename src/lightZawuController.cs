/*
 * Moves a lightning effect onto a given object; when the animation ends it triggers that object's
 * adornTotalController bomb, if the object still exists, and pools itself.
 */
using UnityEngine;

public class lightZawuController : MonoBehaviour
{
    private GameObject zawuObj;

    public void playZawuLightCb(GameObject zawuObj)
    {
        this.zawuObj = zawuObj;
        this.transform.position = zawuObj.transform.position;
    }

    public void playOverCb()
    {
        
        if (zawuObj != null)
        {
            zawuObj.GetComponent<adornTotalController>().playAdornBomb();
        }
        PoolManager.GetInstance().removePoolObject(gameObject);
    }



}

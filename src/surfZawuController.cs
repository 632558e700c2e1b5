/*
 * Moves a surf effect onto a given object; when the animation ends it triggers that object's
 * adornTotalController bomb, if it still exists, and pools itself.
 */
using UnityEngine;

public class surfZawuController : MonoBehaviour
{
    private GameObject zawuObj;

    public void playSurfCb(GameObject zawuObj)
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

/*
 * On animation end, returns the parent object, not this one, to the pool.
 */
using UnityEngine;

public class carRotateController : MonoBehaviour
{
    public void playAnimOver()
    {
        PoolManager.GetInstance().removePoolObject(transform.parent.gameObject);
    }
}

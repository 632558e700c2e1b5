/*
 * Returns the object to the pool once its Rigidbody falls at 2 units per second or faster; with no
 * Rigidbody it stays.
 */
using UnityEngine;

public class goldController : MonoBehaviour
{
    void Update()
    {
        Rigidbody rig = GetComponent(typeof(Rigidbody)) as Rigidbody;
        if (rig == null)
        {
            return;
        }
        if (rig.velocity.y <= -2)
        {
            PoolManager.GetInstance().removePoolObject(gameObject);
        }
    }
}

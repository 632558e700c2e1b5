/*
 * On each collision, applies the collision's impulse to this object's Rigidbody, adding a
 * Rigidbody first if there is none.
 */
using UnityEngine;

public class colliderForce : MonoBehaviour
{

    void OnCollisionEnter(Collision collision)
    {
        Rigidbody rigidbody = (Rigidbody)(this.gameObject.GetComponent(typeof(Rigidbody)));
        if (rigidbody == null)
        {
            rigidbody = (Rigidbody)(this.gameObject.AddComponent(typeof(Rigidbody)));
        }
        rigidbody.AddForce(collision.impulse, ForceMode.Impulse);
    }

}

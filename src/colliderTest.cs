/*
 * When a collision ends with a collider whose name contains Plane, schedules this object's
 * MeshCollider and Rigidbody for destruction 2.8 seconds later.
 */
using UnityEngine;
using System;

public class colliderTest : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {

    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.collider.name.IndexOf("Plane") != -1)
        {
            MeshCollider meshCollider = (MeshCollider)(this.gameObject.GetComponent(typeof(MeshCollider)));
            if (meshCollider != null)
            {
                Destroy(meshCollider, 2.8f);
            }
            Rigidbody rigidbody = (Rigidbody)(this.gameObject.GetComponent(typeof(Rigidbody)));
            if (rigidbody != null)
            {
                Destroy(rigidbody, 2.8f);
            }
        }
    }

    void OnDisable()
    {

    }

}

/*
 * Turns a car model into loose debris: for every grandchild named "1", each of its children gets a
 * convex MeshCollider and a Rigidbody and is kicked upward with a random impulse.
 */
using UnityEngine;

public class carBreakController : MonoBehaviour
{
    public void initBreakCar()
    {
        foreach (Transform t in transform)
        {
            foreach (Transform tt in t.transform)
            {
                if (tt.gameObject.name == "1")
                {
                    foreach (Transform ttt in tt)
                    {
                        MeshCollider meshCollider = ttt.gameObject.AddComponent(typeof(MeshCollider)) as MeshCollider;
                        meshCollider.convex = true;
                        Rigidbody rigidbody = ttt.gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
                        // The integer overload is used, so the force is 2, 3, 4 or 5, never 6.
                        float force = Random.Range(2, 6);
                        rigidbody.AddForce(new Vector3(0, 1, 0) * force, ForceMode.Impulse);
                    }
                }
            }
        }

    }

}

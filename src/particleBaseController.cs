/*
 * Destroys its game object on the first frame in which every child particle system collected in
 * Awake has stopped.
 */
using UnityEngine;

public class particleBaseController : attackBaseController
{
    private ParticleSystem[] particleSystems;

    private void Awake() {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
    }

    private void Update() {
        var disposeStatus = true;
        foreach (var pt in particleSystems) {
            if (!pt.isStopped) {
                disposeStatus = false;
            }
        }

        // With no particle systems the flag stays true, so the object is destroyed on its first
        // Update.
        if (disposeStatus) {
            Destroy(gameObject);
        }
    }
}

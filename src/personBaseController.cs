/*
 * Relays two calls to the personSpecialController on this object or a parent, playRunOver to
 * playUpCb and playKneelOver to playDownCb, but only while that controller is active and enabled.
 */
using UnityEngine;

public class personBaseController : MonoBehaviour
{
    public void playRunOver() {
        personSpecialController script = GetComponentInParent<personSpecialController>();
        if (script.isActiveAndEnabled) {
            script.playUpCb();
        }
    }

    public void playKneelOver() {
        personSpecialController script = GetComponentInParent<personSpecialController>();
        if (script.isActiveAndEnabled) {
            script.playDownCb();
        }
    }
}

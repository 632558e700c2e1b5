/*
 * Turns this figure and crossfades its child overPersonBase's Animator to "kneel". Awake resets a
 * passNum of -1 to 1, and the first play call sets it back to -1 while posting SHOW_PASS_ANIM with
 * the current section id.
 */
using UnityEngine;
using UnityEngine.UI;

public class overPersonController : MonoBehaviour
{
    public int directNum;

    private void Awake() {
        if (Common.commonNum.passNum == -1) {
            Common.commonNum.passNum = 1;
        }
    }

    public void playRunPersonOver() {
        if (Common.commonNum.passNum == 1) {
            Common.commonNum.passNum = -1;
            NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.SHOW_PASS_ANIM, NotificationCenter.Notification.Create(
                Player.GetInstance().getCurSectionId(), null));
        }
        var angle = -90f;
        // The grandparent's yaw is scaled by directNum, so a yaw of 90 gives a turn of 0 with
        // directNum 1 and -180 with directNum -1.
        angle += transform.parent.parent.rotation.eulerAngles.y * directNum;
        transform.Rotate(0, angle, 0);
        transform.GetComponentInChildren<overPersonBase>().GetComponent<Animator>().CrossFade("kneel", 0);
    }
}

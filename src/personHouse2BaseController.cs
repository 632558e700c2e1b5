/*
 * Each call decrements the personHouse2Controller's downNum and forwards cryAnimOver only when it
 * reaches zero or below.
 */
using UnityEngine;

public class personHouse2BaseController : MonoBehaviour {
    public void cryAnimOver() {
        Debug.Log("动画测试1");
        var script = GetComponentInParent<personHouse2Controller>();
        script.downNum--;
        if (script.downNum <= 0) {
            script.cryAnimOver();
        }
    }
}

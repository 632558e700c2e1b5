/*
 * Relays animation ends to the personHouse1Controller on this object or a parent. Scare ends
 * decrement downNum and are forwarded only at zero or below, while stand ends are forwarded
 * directly.
 */
using UnityEngine;

public class personHouse1BaseController : MonoBehaviour {
    public void scareAnimOver() {
        Debug.Log("动画测试1");
        var script = GetComponentInParent<personHouse1Controller>();
        script.downNum--;
        if (script.downNum <= 0) {
            script.scareAnimOver();
        }
    }
    
    public void standAnimOver() {
        Debug.Log("动画测试2");
        var script = GetComponentInParent<personHouse1Controller>();
        script.standAnimOver();
    }
}

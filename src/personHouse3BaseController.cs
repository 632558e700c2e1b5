/*
 * Forwards scareAnimOver and scareRunAnimOver straight to the personHouse3Controller on this
 * object or a parent, with no counting.
 */
using UnityEngine;

public class personHouse3BaseController : MonoBehaviour
{
    public void scareAnimOver() {
        Debug.Log("动画测试1");
        var script = GetComponentInParent<personHouse3Controller>();
        script.scareAnimOver();
    }
    
    public void scareRunAnimOver() {
        Debug.Log("动画测试3");
        var script = GetComponentInParent<personHouse3Controller>();
        script.scareRunAnimOver();
    }
}

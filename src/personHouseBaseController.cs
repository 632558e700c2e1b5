/*
 * Relays animation-event callbacks from the animated model to the personHouseController found on
 * this object or a parent, logging a test line before each one.
 */
using UnityEngine;

public class personHouseBaseController : MonoBehaviour
{
    //惊险动画播放完成
    public void scareAnimOver()
    {
        //打印震惊
        Debug.Log("动画测试1");
        //动作执行结束
        GetComponentInParent<personHouseController>().scareAnimOver();
    }
    //左右动画播放完成
    public void lookLeftAndRightAnimOver()
    {
        //打印震惊
        Debug.Log("动画测试2");
        //动作执行结束
        GetComponentInParent<personHouseController>().lookLeftAndRightAnimOver();
    }
    //惊险跑动画播放完成
    public void scareRunAnimOver()
    {
        //打印震惊
        Debug.Log("动画测试3");
        //动作执行结束
        GetComponentInParent<personHouseController>().scareRunAnimOver();
    }
}

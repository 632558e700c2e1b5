/*
 * When its animation finishes, returns the parent object, children included, to the pool.
 */
using UnityEngine;

public class personRotateController : MonoBehaviour
{
    //播放空闲的动画
    public void playAnimOver()
    {
        //删除包括自身父子
        PoolManager.GetInstance().removePoolObject(transform.parent.gameObject);
    }
}

/*
 * Base animation-event receiver whose virtual playAnimationOver only logs that an animation ended.
 */
using UnityEngine;

public class baseAnimation : MonoBehaviour
{
    //动画播放完毕
    public virtual void playAnimationOver()
    {
        Debug.Log("动画播放完毕");
    }
}

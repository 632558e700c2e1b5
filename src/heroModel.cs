/*
 * Model-level hooks that forward clicks, the guard call and the death call to the nearest heroBase
 * on this object or its parents.
 */
using UnityEngine;

public class heroModel : MonoBehaviour
{
	private void OnMouseDown() {
		Debug.Log("点击英雄");
		GetComponentInParent<heroBase>().clickHeroCb();
	}
	public void playGuardCb() {
		Debug.Log("播放守护");
		GetComponentInParent<heroBase>().addDefendCb();
	}
	public void playDeathCb() {
		Debug.Log("播放死亡");
		GetComponentInParent<heroBase>().deathHeroCb();
	}
}

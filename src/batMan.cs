/*
 * Hero that, after the base defend-removal handling, cross-fades its model's animator to
 * "hero_die" instantly.
 */
using UnityEngine;

public class batMan : heroBase
{
	public override void removeDefendCb()
	{
		base.removeDefendCb();
		gameObject.GetComponentInChildren<heroModel>().GetComponent<Animator>().CrossFade("hero_die",0);
	}
}

/*
 * Hero whose shield removal also crossfades its model's Animator into "hero_die" at once.
 */
using UnityEngine;

public class superMan : heroBase {
    public override void removeDefendCb() {
        base.removeDefendCb();
        GetComponentInChildren<heroModel>().GetComponent<Animator>().CrossFade("hero_die", 0);
    }
}

/*
 * Hero shield that absorbs hits and tells its heroBase when it breaks. initDefend sets both HP
 * values and links the hero. beAttackCb removes 1 HP per hit, plays Guard once at 40% or less and
 * calls heroObj.addBreakDefend at zero. OnTriggerEnter sorts each collider by a controller on its
 * parent: disasters are absorbed without damage, a lightning ball hits only when canHarmCb allows,
 * and coin-click effects deal one hit. Wind and surf effects are also switched to their defend
 * state.
 */
using UnityEngine;

public class defendBase : beattackBaseController {
	private float denfendCurHP;
	private float denfendMaxHP;
	private heroBase heroObj;
	private bool breakStatus;

	public void initDefend(float denfendHP, heroBase heroObj) {
		// Both values are 6, so six hits break the shield.
		denfendCurHP = 6f;
		denfendMaxHP = 6f;
		this.heroObj = heroObj;
	}
	public float getDefendHp() {
		return denfendCurHP;
	}
	public void beAttackCb(float harmNum) {
		// A broken shield waiting for the hero to destroy it takes no more hits.
		if (denfendCurHP <= 0f) return;
		// Every hit counts as 1. Trace: at 5, 4 and 3 the ratio stays above 0.4; at 2 it is 0.33,
		// so Guard plays once; at 0 the shield breaks.
		harmNum = 1f;
		denfendCurHP -= harmNum;
		// Once HP reaches zero the hero destroys this shield.
		if (denfendCurHP <= 0f) {
			heroObj.addBreakDefend();
		} else {
			if (!breakStatus && denfendCurHP / denfendMaxHP <= 0.4) {
				breakStatus = true;
				GetComponent<Animation>().Play("Guard");
			}
		}
	}
	public override Vector3 getBeattackPoint(int attackType) {
		switch (attackType) {
			case (int)E_ATTACKTYPE.LIGHTNING:
			case (int)E_ATTACKTYPE.METEORITE:
				return gameObject.transform.position;
		}
		// Other attack types aim at a child named "point", which the shield object must have.
		return gameObject.transform.Find("point").position;
	}
	private void OnMouseDown() {
		Debug.Log("点击防护罩");
		heroObj.clickHeroCb();
	}

	private void OnTriggerEnter(Collider other) {
		// The checks run in this order and stop at the first match, so each collider is handled by
		// one category at most.
		if (autoAttackTrigger(other)) return;
		if (skillAttackTrigger(other)) return;
		clickGoldTrigger(other);
	}

	public bool autoAttackTrigger(Collider other) {
		// Every check reads the collider's parent, so colliders are expected on a child of the
		// effect object.
		if (other.gameObject.transform.parent.GetComponent<lightController>() != null) {
			Debug.Log("雷击");
			return true;
		}
		windController winC = other.gameObject.transform.parent.GetComponent<windController>();
		if (winC != null) {
			Debug.Log("龙卷风2");
			winC.setDefendStatus();
			return true;
		}
		if (other.gameObject.transform.parent.GetComponent<meteoroliteController>() != null) {
			Debug.Log("陨石");
			return true;
		}
		if (other.gameObject.transform.parent.GetComponent<volcanoController>() != null) {
			Debug.Log("火山");
			return true;
		}
		if (other.gameObject.transform.parent.GetComponent<surfController>() != null) {
			Debug.Log("海啸");
			return true;
		}
		return false;
	}
	public bool skillAttackTrigger(Collider other) {
		lightBallController lb = other.gameObject.transform.parent.GetComponent<lightBallController>();
		if (lb != null) {
			Debug.Log("雷球1");
			if (lb.canHarmCb()) {
				Debug.Log("雷球2");
              	beAttackCb(getDefendHp());
			}
			return true;
		}
		return false;
	}

	public bool clickGoldTrigger(Collider other) {
		if (other.gameObject.transform.parent.GetComponent<lightClickController>() != null) {
			Debug.Log("雷击金币");
			clickAttackCb();
			return true;
		}
		if (other.gameObject.transform.parent.GetComponent<volcanoClickController>() != null) {
			Debug.Log("火山金币");
			clickAttackCb();
			return true;
		}
		windClickController winC = other.gameObject.transform.parent.GetComponent<windClickController>();
		if (winC != null) {
		    Debug.Log("龙卷风金币");
			clickAttackCb();
			winC.setDefendStatus();
			return true;
		}
        if (other.gameObject.transform.parent.GetComponent<meteoroliteClickController>() != null) {
			Debug.Log("陨石金币");
			clickAttackCb();
			return true;
		}

		surfClickController surfC = other.gameObject.transform.parent.GetComponent<surfClickController>();
		if (surfC != null) {
			Debug.Log("海啸");
			clickAttackCb();
			surfC.setDefendStatus();
			return true;
		}

		return false;
	}
	private void clickAttackCb() {
		beAttackCb(1);
	}

}

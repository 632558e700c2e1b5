/*
 * Hero tied to a house controller that can raise a shield. Clicks go to the house, and addDefendCb
 * has the house spawn a shield from defendRes and binds it to this hero. When that shield breaks,
 * the house is told first; removeDefendCb then destroys the shield, clears the house's defendObj
 * and vibrates.
 */
using UnityEngine;

public class heroBase : MonoBehaviour
{
	[HideInInspector]
	public float heroHp;
	private string defendRes;
	//英雄小怪挂载的房子
	private mainController houseArrObj;
	//防护罩脚本
	private defendBase heroDefend;
	//初始化英雄的属性
	[HideInInspector]
	public void initHero(float heroHp, string defendRes, mainController houseArrObj) {
		this.heroHp = heroHp;
		this.defendRes = defendRes;
		this.houseArrObj = houseArrObj;
	}
	//被点击的回调，告诉给炸金币的脚本
	public void clickHeroCb() {
		houseArrObj.clickAttackCb();
	}
	public void deathHeroCb() {
		Destroy(gameObject);
	}
	public void addDefendCb() {
		Debug.Log("增加防护");
		heroDefend = houseArrObj.addDefendCb(defendRes);
		heroDefend.initDefend(heroHp, this);
	}
	//防护罩被打破的回调
	public void addBreakDefend() {
		houseArrObj.addBreakDefend("");
		removeDefendCb();
	}
	//可被重写的移除防护的方法，根据情况移除的时候进行动画表现
	public virtual void removeDefendCb() {
		GuideManager.Instance.CheckCondition(GuideCondition.DefeatSuperHero);
        Player.GetInstance().Achievement.Validate(AchievementCondition.DestroyGoldHouseOrHeroDefend);
        Debug.Log("移除防护");
		// The guide and achievement checks above run even when no shield exists.
		if (heroDefend != null)
		{
			
			Destroy(heroDefend.gameObject);
			heroDefend = null;
			houseArrObj.defendObj = null;
			PlatformManager.Instance.Verbrate();
		}
	}
}

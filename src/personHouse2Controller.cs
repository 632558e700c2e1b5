/*
 * Drives a stationary figure through three animation states: 1 idle, 2 cry and 3 look. When a cry
 * finishes, checkCurStatus picks idle or look at random. Each play method refuses to re-enter its
 * state and to act within 0.2 seconds of the last change. Update counts that cool-down down and
 * shows a random expression at most once every 10 seconds.
 */
using UnityEngine;

public class personHouse2Controller : MonoBehaviour {
    [HideInInspector] public bool animOver;
    private int animStatus;
    private float mustTimes;
    private Animator animObj;
    
    [HideInInspector] public int downNum;

    private System.DateTime emissionTime;
    private GameObject emissionObj;
    
    public void initPersonHouse() {
        // Starting at 1 makes an immediate playIdleAnim do nothing.
        animStatus = 1;
        animOver = false;
        
        emissionObj = null;
        emissionTime = new System.DateTime();
        
        animObj = GetComponentInChildren<Animator>();
    }

    public void checkCurStatus() {
        if (animOver) {
            if (animStatus == 2) {
                // Range(0, 2) yields 0 or 1, which gives even odds of idle or look.
                var ran = Random.Range(0, 2);
                if (ran > 0) {
                    playIdleAnim();
                } else {
                    playLookAnim();
                }
            }
        }
    }

    public void playIdleAnim() {
        if (animStatus == 1 || mustTimes > 0) {
            return;
        }

        animStatus = 1;
        animOver = false;
        mustTimes = 0.2f;
        animObj.CrossFade("idle", 0);
        Debug.Log("动画空闲");
    }

    public void playCryAnim() {
        if (animStatus == 2 || mustTimes > 0) {
            return;
        }

        // Three cry-end calls from personHouse2BaseController are needed before the chain runs.
        downNum = 3;
        animStatus = 2;
        animOver = false;
        mustTimes = 0.2f;
        animObj.CrossFade("cry", 0);
        Debug.Log("动画哭泣");
    }

    public void cryAnimOver() {
        animOver = true;
        checkCurStatus();
    }

    public void playLookAnim() {
        if (animStatus == 3 || mustTimes > 0) {
            return;
        }

        animStatus = 3;
        animOver = false;
        mustTimes = 0.2f;
        animObj.CrossFade("see", 0);
        Debug.Log("动画左右");
    }

    private void Update() {
        updateEmission();
        // Runs every frame, so the cool-down expires 0.2 seconds after a change.
        mustTimes -= Time.deltaTime;
    }
    
    private void updateEmission() {
        if (emissionObj != null) {
            emissionObj.transform.position = new Vector3(transform.position.x, transform.position.y + 0.4f, transform.position.z);
        }
        
        // The default DateTime set in init lets the first frame try, and each later try waits 10
        // seconds, even after a missed roll.
        if (emissionTime != new System.DateTime()) {
            var elapsedSeconds = (System.DateTime.Now - emissionTime).TotalSeconds;
            if (elapsedSeconds < 10) {
                return;
            }
        }
        
        emissionTime = System.DateTime.Now;
        if (Random.Range(1, 101) > Common.commonNum.showRandom) {
            return;
        }
        
        if (emissionObj == null) {
            emissionObj = PoolManager.GetInstance().getPoolObject("Prefab/Expression/BQ_01");
            emissionObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
        }

        var showNum = Random.Range(0, 14) + 1;
        emissionObj.GetComponent<ParticleSystemRenderer>().material.SetTexture("_MainTex", Resources.Load<Texture>("Expression/BQ-" + showNum));
        emissionObj.GetComponent<ParticleSystem>().Play();
    }
}

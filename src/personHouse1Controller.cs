/*
 * Drives a figure through numbered animation states and, once playRunAnim has run, wanders it
 * inside the rectangle given to initPersonHouse. Each play method refuses to re-enter its own
 * state and to act within 0.2 seconds of the last change. End callbacks from
 * personHouse1BaseController set animOver and call checkCurStatus, which chains the next state.
 * Clicking a running figure awards 20 gold unless the chapter's destroy status is set, posts
 * DESTROY_PERSON with its start position and destroys it.
 */
using UnityEngine;

public class personHouse1Controller : MonoBehaviour {
    /// <summary>
    /// Set by the two end callbacks and cleared by every play method; checkCurStatus chains only
    /// while it is true.
    /// </summary>
    [HideInInspector] public bool animOver = false;
    /// <summary>
    /// The states are 1 idle, 2 scare, 3 stand, 4 run, 5 second scare and 6 second stand, as set by
    /// the play methods.
    /// </summary>
    private int animStatus;
    /// <summary>
    /// Becomes true in playRunAnim and is never cleared here; it turns on wandering in Update and
    /// lets clicks count.
    /// </summary>
    private bool personStatus;
    private float[] rectX;
    private float[] rectZ;
    
    private Vector3 lastDirect = new Vector3(0, 0, 1.0f);
    private float speed = 2;
    private float continueTime;

    /// <summary>
    /// Only playScare2Anim and playStand2Anim set it, and playRunAnim clears it, so a plain scare
    /// does not halt a running figure.
    /// </summary>
    private bool stopStatus;
    /// <summary>
    /// This cool-down is shared by all play methods, so a chained call that arrives within 0.2
    /// seconds of the last change is dropped.
    /// </summary>
    private float mustTimes;

    private GameObject strikeAnim;
    private Animator animObj;
    private Vector3 originPos;
    /// <summary>
    /// Counts the end callbacks still needed before a scare chains; both scare methods set it to 1.
    /// </summary>
    [HideInInspector] public int downNum;

    private System.DateTime emissionTime;
    private GameObject emissionObj;

    public void initPersonHouse(float minX, float maxX, float minZ, float maxZ) {
        animStatus = 1;
        animOver = false;
        
        rectX = new float[] { minX, maxX };
        rectZ = new float[] { minZ, maxZ };
        // Rotates the forward vector by the current rotation so movement starts along the figure's
        // facing; a yaw of 90 gives (1,0,0).
        lastDirect = Quaternion.Euler(transform.rotation.eulerAngles) * lastDirect;

        animObj = GetComponentInChildren<Animator>();
        // Captured here and later sent with DESTROY_PERSON.
        originPos = transform.position;
        
        emissionObj = null;
        emissionTime = new System.DateTime();
    }

    /// <summary>
    /// The chain goes 2 to stand, 3 to idle, 5 to second stand and 6 to run; idle and run have no
    /// successor.
    /// </summary>
    public void checkCurStatus() {
        if (animOver) {
            if (animStatus == 2) {
                playStandAnim();
            } else if (animStatus == 3) {
                playIdleAnim();
            } else if (animStatus == 5) {
                playStand2Anim();
            } else if (animStatus == 6) {
                playRunAnim();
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
    
    public void playScareAnim() {
        if (animStatus == 2 || mustTimes > 0) {
            return;
        }

        downNum = 1;
        animStatus = 2;
        animOver = false;
        mustTimes = 0.2f;
        // Blends over 0.5 seconds, while the other states crossfade at once.
        animObj.CrossFade("down", 0.5f);
        Debug.Log("动画攀附");
    }

    public void scareAnimOver() {
        animOver = true;
        Debug.Log("动画结束");
        checkCurStatus();
    }
    
    public void playStandAnim() {
        if (animStatus == 3 || mustTimes > 0) {
            return;
        }

        animStatus = 3;
        animOver = false;
        mustTimes = 0.2f;
        animObj.CrossFade("up", 0);
        Debug.Log("动画站立");
    }

    public void standAnimOver() {
        animOver = true;
        checkCurStatus();
    }
    
    public void playRunAnim() {
        if (animStatus == 4 || mustTimes > 0) {
            return;
        }

        animStatus = 4;
        animOver = false;
        stopStatus = false;
        personStatus = true;
        mustTimes = 0.2f;
        animObj.CrossFade("run", 0);
        Debug.Log("动画逃跑");
    }
    
    public void playScare2Anim() {
        if (animStatus == 5 || mustTimes > 0) {
            return;
        }

        downNum = 1;
        animStatus = 5;
        animOver = false;
        stopStatus = true;
        mustTimes = 0.2f;
        animObj.CrossFade("down", 0.5f);
        Debug.Log("动画攀附2");
    }
    
    public void playStand2Anim() {
        if (animStatus == 6 || mustTimes > 0) {
            return;
        }

        animStatus = 6;
        animOver = false;
        stopStatus = true;
        mustTimes = 0.2f;
        animObj.CrossFade("up", 0);
        Debug.Log("动画站立2");
    }

    public bool getPersonStatus() {
        return personStatus;
    }
    
    private void OnMouseDown() {
        Debug.Log("click3");
        // Only a figure that has started running can be clicked; earlier clicks do nothing.
        if (!getPersonStatus()) {
            return;
        }

        playGoldCb();
        Player.GetInstance().Achievement.Validate(AchievementCondition.TouchScenePerson);
                
        NotificationCenter.NotificationManager.Instance.PostNotification(NotificationCenter.Notification.DESTROY_PERSON, NotificationCenter.Notification.Create(
            gameObject.name, originPos));
        
        if (emissionObj != null) {
            PoolManager.GetInstance().removePoolObject(emissionObj);
        }
        
        // The figure is destroyed instead of pooled, while its expression object goes back to the
        // pool.
        Destroy(gameObject);
    }

    public void doNextActionCb() {
        var ranY = 0f;
        // At or beyond an edge the turn is 150 to 179 degrees either way, which roughly reverses
        // the heading; inside the rectangle any heading from -180 to 180 can be picked.
        if (transform.position.x <= rectX[0] ||
            transform.position.x >= rectX[1] ||
            transform.position.z <= rectZ[0] ||
            transform.position.z >= rectZ[1]) {
            int sign = Random.Range(0, 2) == 1 ? 1 : -1;
            ranY = sign * Random.Range(150, 180);
        } else {
            ranY = Random.Range(-180.0f, 180.0f);
        }
        var direct = new Vector3(0, ranY, 0);
        lastDirect = Quaternion.Euler(direct) * lastDirect;
        continueTime = Random.Range(1.0f, 2.0f);
        // The transform turns by the same yaw so that its facing follows lastDirect.
        transform.Rotate(direct, Space.World);
    }

    private void Update() {
        // Counts down every frame, even before the figure runs, so the 0.2 second guard always
        // expires.
        mustTimes -= Time.deltaTime;
        updateEmission();
        
        if (!getPersonStatus()) {
            return;
        }

        if (stopStatus) {
            return;
        }
        
        // A new heading is picked when the 1 to 2 second stretch ends or when the figure touches
        // the rectangle's edge.
        if (continueTime <= 0 || 
            transform.position.x <= rectX[0] ||
            transform.position.x >= rectX[1] ||
            transform.position.z <= rectZ[0] ||
            transform.position.z >= rectZ[1]) {
            doNextActionCb();
        }
        
        var newX = transform.position.x + lastDirect.x * Time.deltaTime * speed;
        var newY = transform.position.y + lastDirect.y * Time.deltaTime * speed;
        var newZ = transform.position.z + lastDirect.z * Time.deltaTime * speed;

        // Clamping leaves the figure exactly on the edge, so next frame's <= or >= test fires and
        // doNextActionCb turns it back; for example a newX of 5.1 with maxX 5 becomes 5.
        if (newX < rectX[0]) {
            newX = rectX[0];
        } else if (newX > rectX[1]) {
            newX = rectX[1];
        }
        
        if (newZ < rectZ[0]) {
            newZ = rectZ[0];
        } else if (newZ > rectZ[1]) {
            newZ = rectZ[1];
        }
        
        transform.position = new Vector3(newX, newY, newZ);
        continueTime -= Time.deltaTime;
    }

    private void playGoldCb() {
        var player = Player.GetInstance();
        if (player.getChapterDestroyStatus(player.getCurSectionId())) {
            return;
        }

        player.setGold(player.getGold() + 20);
        Common.commonNum.playGoldPersonCb(transform.position, 20);
    }
    
    private void updateEmission() {
        if (emissionObj != null) {
            emissionObj.transform.position = new Vector3(transform.position.x, transform.position.y + 0.4f, transform.position.z);
        }
        
        // Uses the same 10 second throttle and showRandom roll as the walking figure, and the
        // expression follows 0.4 units above the figure.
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

/*
 * Moves a pooled walking figure along a random path of legs, each with a turn and an end time. The
 * figure goes back to the pool when the path runs out or when it is clicked, and a click awards 20
 * gold. While the current section's HP ratio is under 0.5, a new leg may begin with a kneel of 1.5
 * to 2.5 seconds. An expression particle can appear above it at most once every 10 seconds.
 * initNormalCb must run before Update because it builds the path lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class personController : MonoBehaviour
{
    private bool isPickup = false;
    private float speed = Common.commonNum.personSpeed;

    private int runIndex = -1;
    private int nextRunIndex = 0;
    private float runTime = 0;
    private List<Vector3> lineAngle;
    private List<Vector3> lineWay;
    private List<float> lineTime;
    public GameObject fireObj;

    public bool personStatus = false;
    /// <summary>
    /// This is the kneel gate: a leg change sets it to 0, startKneelStatus sets it to 1, and
    /// getIsKneel needs it at 0 or less.
    /// </summary>
    public int handleCount = 1;
    public float downTime = 0;

    private System.DateTime emissionTime;
    private GameObject emissionObj;

    public void initNormalCb() {
        isPickup = false;
        runIndex = -1;
        nextRunIndex = 0;
        runTime = 0;
        personStatus = false;
        downTime = 0;
        handleCount = 1;
        emissionObj = null;
        // The default DateTime means no expression has been shown yet, so updateEmission may show
        // one on the very first frame.
        emissionTime = new System.DateTime();

        transform.Rotate(-1 * transform.eulerAngles, Space.World);
        // It is disabled so that personBaseController's callbacks, which check isActiveAndEnabled,
        // do not reach it while the figure walks.
        GetComponent<personSpecialController>().enabled = false;
        setMoveWay();
    }

    private void setMoveWay() {
        lineAngle = new List<Vector3>();
        lineWay = new List<Vector3>();
        lineTime = new List<float>();

        var way = new Vector3(0, 0, 1.0f);
        var tempY = 0f;
        // The integer Range excludes its top value, giving 3, 4 or 5 legs, so directorArr and
        // personTime need at least five entries.
        var legCount = Random.Range(3, 6);
        for (var idx = 0; idx < legCount; idx++) {
            tempY = Random.Range(Common.commonNum.directorArr[idx][0], Common.commonNum.directorArr[idx][1]);
            // Directions compound, so two 90 degree turns rotate (0,0,1) to (1,0,0) and then to
            // (0,0,-1).
            way = Quaternion.Euler(0, tempY, 0) * way;
            lineAngle.Add(new Vector3(0, tempY, 0));
            lineWay.Add(way);
            lineTime.Add(Common.commonNum.personTime[idx]);
        }
    }


    private void OnMouseDown() {
        Debug.Log("click2");
        // isPickup stops a second click from awarding gold twice on the same pooled object.
        if (isPickup) {
            return;
        }

        isPickup = true;
        playGoldCb();
        removeSelfCb();
        Player.GetInstance().Achievement.Validate(AchievementCondition.TouchScenePerson);
    }

    private void Update() {
        if (isPickup) {
            return;
        }

        updateEmission();
        if (updateKneelStatus()) {
            return;
        }

        var disActionStatus = false;
        // lineTime holds end times measured from the start of the walk, so with 2, 4, 6 a runTime
        // of 3 picks leg 1.
        for (var x = 0; x < lineTime.Count; x++) {
            if (runTime < lineTime[x]) {
                nextRunIndex = x;
                disActionStatus = true;
                break;
            }
        }

        // Past the last end time the figure returns to the pool, though the rest of this frame
        // still runs on the current leg.
        if (!disActionStatus) {
            isPickup = true;
            removeSelfCb();
        }

        if (nextRunIndex != runIndex) {
            // A kneel delays the turn. The next frame fails the kneel check because handleCount is
            // 1, so the leg begins then with handleCount 0, and after that updateKneelStatus holds
            // the figure still until downTime runs out.
            if (startKneelStatus()) {
                return;
            }

            handleCount = 0;
            runIndex = nextRunIndex;
            transform.Rotate(lineAngle[runIndex], Space.World);
        }

        transform.Translate(lineWay[runIndex] * Time.deltaTime * speed, Space.Self);
        runTime += Time.deltaTime;
    }

    private bool getIsKneel() {
        var player = Player.GetInstance();
        var sectionId = player.getCurSectionId();
        return handleCount <= 0 && player.getSectionCurHp(sectionId) / player.getSectionTotalHp(sectionId) < 0.5;
    }

    private bool updateKneelStatus() {
        if (personStatus && getIsKneel()) {
            downTime -= Time.deltaTime;
            // runTime does not advance while the figure kneels, so the leg schedule pauses; when
            // downTime runs out the Animator returns to "Take 001".
            if (downTime <= 0) {
                personStatus = false;
                GetComponentInChildren<Animator>().CrossFade("Take 001", 0);
            }

            return true;
        }

        return false;
    }

    private bool startKneelStatus() {
        // This never happens on the first leg. Range(1, 101) yields 1 to 100, so the roll passes
        // 70 times in 100.
        if (!personStatus && getIsKneel()
                          && nextRunIndex != 0
                          && UnityEngine.Random.Range(1, 101) <= 70
        ) {
            personStatus = true;
            downTime = UnityEngine.Random.Range(1.5f, 2.5f);
            Animator anim = GetComponentInChildren<Animator>();
            anim.CrossFade("kneel", 0);
            anim.SetFloat("SingSpeed", 1);
            handleCount = 1;
            return true;
        }

        return false;
    }


    private void removeSelfCb() {
        PoolManager.GetInstance().removePoolObject(gameObject);
        if (emissionObj != null) {
            PoolManager.GetInstance().removePoolObject(emissionObj);
        }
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
        
        // At most one attempt is made every 10 seconds. The timer resets even when the roll below
        // skips, so a miss waits another 10 seconds.
        if (emissionTime != new System.DateTime()) {
            var elapsedSeconds = (System.DateTime.Now - emissionTime).TotalSeconds;
            if (elapsedSeconds < 10) {
                return;
            }
        }
        
        emissionTime = System.DateTime.Now;
        // showRandom acts as a percentage: with 30, rolls of 31 to 100 skip, which gives a 30 in
        // 100 chance.
        if (Random.Range(1, 101) > Common.commonNum.showRandom) {
            return;
        }
        
        if (emissionObj == null) {
            emissionObj = PoolManager.GetInstance().getPoolObject("Prefab/Expression/BQ_01");
            emissionObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
        }

        // Gives 1 to 14, which picks one of the Expression/BQ-n textures.
        var showNum = Random.Range(0, 14) + 1;
        emissionObj.GetComponent<ParticleSystemRenderer>().material.SetTexture("_MainTex", Resources.Load<Texture>("Expression/BQ-" + showNum));
        emissionObj.GetComponent<ParticleSystem>().Play();
    }
}

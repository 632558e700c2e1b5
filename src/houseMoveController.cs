/*
 * Moves a house along a loop of waypoints until an auto attack hits it, and launches its broken
 * pieces upward with physics. initLineWay treats every transform under nextPoint's parent as a
 * waypoint and starts the house heading toward nextPoint. Update then walks toward the current
 * point in world space, turns 90 degrees at each arrival and wraps to the first point after the
 * last. Triggers try auto attack, then skill attack, and pass click gold through only once the
 * current section is marked destroyed.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class houseMoveController : houseBaseController
{
    public Transform nextPoint;
    private List<Vector3> linePosArr;
    private int lineIndex;
    public override void initHouse(float curHp)
    {
        base.initHouse(curHp);
        this.initLineWay();
    }

    /// <summary>
    /// Must run before the first Update, which indexes linePosArr without checking it.
    /// </summary>
    private void initLineWay()
    {
        // GetComponentsInChildren also returns the parent itself, at index 0, so waypoints are
        // every other transform under it, grandchildren included.
        Transform[] transformArr = nextPoint.parent.GetComponentsInChildren<Transform>();
        this.linePosArr = new List<Vector3>();
        for (int i = 0; i < transformArr.Length; i++)
        {
            if (transformArr[i] != nextPoint.parent)
            {
                this.linePosArr.Add(transformArr[i].position);
                if (transformArr[i] == this.nextPoint)
                {
                    // The skipped parent shifts indices by one, so i - 1 is nextPoint's slot in
                    // linePosArr; for example, nextPoint as the third child has i = 3 and list
                    // index 2.
                    this.lineIndex = i - 1;
                    this.lastDirect = (this.linePosArr[this.lineIndex] - this.transform.position).normalized;
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (autoAttackTrigger(other))
        {
            return;
        }

        if (skillAttackTrigger(other))
        {
            return;
        }

        if (!Player.GetInstance().getChapterDestroyStatus(Player.GetInstance().getCurSectionId()))
        {
            return;
        }
        clickGoldTrigger(other);
    }


    private bool destroyStatus;

    public override void autoAttackCb(float harmNum)
    {
        base.autoAttackCb(harmNum);
        // Once set, Update returns early on every later frame, so the house stops moving after its
        // first auto attack.
        this.destroyStatus = true;
    }

    public bool getDestroyStatus()
    {
        return this.destroyStatus;
    }

    public override void clickAttackCb()
    {
        this.beAttackCb(1);
    }

    public override void beAttackCb(float harmNum)
    {
        base.beAttackCb(harmNum);
    }

    Vector3 lastDirect;
    float speed = 2f;
    private void Update()
    {
        if (this.destroyStatus)
        {
            return;
        }

        // Arrival uses a 0.1 unit radius because steps of speed * deltaTime rarely land exactly on
        // a point.
        if (Vector3.Distance(this.linePosArr[this.lineIndex], this.transform.position) <= 0.1f)
        {
            this.lineIndex++;
            if (lineIndex >= linePosArr.Count)
            {
                lineIndex = 0;
            }
            // The turn sign always comes from nextPoint's lineController, not from the point just
            // reached. Each corner turns +90 degrees about world Z when lineDirect is 0 and -90
            // otherwise.
            this.transform.Rotate(new Vector3(0, 0, 90 * this.nextPoint.GetComponent<lineController>().getLineDirect()), Space.World);
            this.lastDirect = (this.linePosArr[lineIndex] - this.transform.position).normalized;
        }
        // lastDirect is a world direction, so it is applied in world space whatever the rotation.
        this.transform.Translate(this.lastDirect * speed * Time.deltaTime, Space.World);
    }

    // 处理对象的状态
    public override void addPhysicsCb(GameObject obj)
    {
        //处理之前给游戏上加一个刚体组件
        var comMeshCollider = obj.GetComponent(typeof(MeshCollider)) as MeshCollider;
        var comRigidbody = obj.GetComponent(typeof(Rigidbody)) as Rigidbody;
        if (comMeshCollider == null)
        {
            // Unity needs a convex MeshCollider on a non-kinematic Rigidbody, so the added
            // collider is made convex.
            comMeshCollider = obj.AddComponent(typeof(MeshCollider)) as MeshCollider;
            comMeshCollider.convex = true;
        }

        if (comRigidbody == null)
        {
            comRigidbody = obj.AddComponent(typeof(Rigidbody)) as Rigidbody;//开始运动
            Vector3 dir = new Vector3(0, 1, 0); //方向
            // Random.Range with int arguments excludes the upper bound, so the upward impulse is
            // 2, 3, 4 or 5.
            float force = UnityEngine.Random.Range(2, 6); //力度
            comRigidbody.AddForce(dir * force, ForceMode.Impulse);
        }
        // The object is queued on mainController's static queue whether or not components were
        // added here.
        mainController.physicsObjectQueue.Enqueue(obj);
    }
}

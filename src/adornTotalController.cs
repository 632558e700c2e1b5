/*
 * Drives one decoration object through its timed attack and breakup. initAttackCb stores the
 * owning adornController, adds animators through changeAdornTexture and registers a timer. When
 * the timer fires, the current section's DisasterId selects which pooled disaster effect to spawn
 * under the shared dynamic layer, and that effect is given this object. playAdornBomb restores the
 * default material, turns the child named 1 into physics pieces and notifies the owner. OnDestroy
 * cancels the timer and returns an active effect to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class adornTotalController : MonoBehaviour
{

    /// <summary>
    /// Set only by initAttackCb; when playAdornBomb runs without it, as from destructUnlockAdorn,
    /// the owner's counter is left unchanged.
    /// </summary>
    private adornController adornDelegate;
    private Timer attackTimer;
    private GameObject effectObj;

    // 初始化状态
    public void initAttackCb(float attackTime, adornController adornDelegate)
    {
        this.adornDelegate = adornDelegate;
        changeAdornTexture();
        // The handle is kept so OnDestroy can cancel the pending attack if this object is
        // destroyed before the delay ends.
        attackTimer = Timer.Register(attackTime, new Action(() =>
        {
            sectionItem sectionConfig = loadConfig.GetInstance().getSectionConfigItem(Player.GetInstance().getCurSectionId());
            // A DisasterId matching none of the five types spawns nothing and leaves effectObj
            // unset.
            if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.LIGHTNING)
            {
                GameObject lightningZawu = PoolManager.GetInstance().getPoolObject("Prefab/Lightning/zawu_lightning");
                lightningZawu.transform.SetParent(Common.commonNum.dynamicLayer.transform);
                lightningZawu.GetComponent<lightZawuController>().playZawuLightCb(gameObject);
                // Remembered so OnDestroy can hand the pooled effect back.
                effectObj = lightningZawu;
            }
            else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.VOLCANO)
            {
                GameObject volcanoZawu = PoolManager.GetInstance().getPoolObject("Prefab/Volcano/zawu_volcano");
                volcanoZawu.transform.SetParent(Common.commonNum.dynamicLayer.transform);
                volcanoZawu.GetComponent<volcanoZawuController>().playVolcanoCb(gameObject);
                effectObj = volcanoZawu;
            }
            else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.WIND)
            {
                GameObject windZawu = PoolManager.GetInstance().getPoolObject("Prefab/Wind/zawu_wind");
                windZawu.transform.SetParent(Common.commonNum.dynamicLayer.transform);
                windZawu.GetComponent<windZawuController>().playWindCb(gameObject);
                effectObj = windZawu;
            }
            else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.METEORITE)
            {
                GameObject meteoroliteZawu = PoolManager.GetInstance().getPoolObject("Prefab/Meteorolite/zawu_meteorolite");
                meteoroliteZawu.transform.SetParent(Common.commonNum.dynamicLayer.transform);
                meteoroliteZawu.GetComponent<meteoroliteZawuController>().playMeteoroliteCb(gameObject);
                effectObj = meteoroliteZawu;
            }
            else if (sectionConfig.DisasterId == (int)E_ATTACKTYPE.SURF)
            {
                GameObject surfZawu = PoolManager.GetInstance().getPoolObject("Prefab/surf/zawu_surf");
                surfZawu.transform.SetParent(Common.commonNum.dynamicLayer.transform);
                surfZawu.GetComponent<surfZawuController>().playSurfCb(gameObject);
                effectObj = surfZawu;
            }
        }));
    }


    // 改变破坏物纹理
    public void changeAdornTexture()
    {
        Material mat = Resources.Load<Material>("Materials/liuguang03");
        foreach (Transform child in transform)
        {
            // Walks three levels: direct children, their children, then every descendant of each
            // grandchild including the grandchild itself, since GetComponentsInChildren includes
            // its root.
            foreach (Transform allChild in child.transform)
            {
                Transform[] allChildArr = allChild.GetComponentsInChildren<Transform>();
                foreach (Transform descendant in allChildArr)
                {
                    if (descendant.GetComponent<Renderer>())
                    {
                        // Each renderer gets a new Animator running the zawu controller;
                        // playAdornBomb destroys these Animators again.
                        Animator childAnimator = descendant.gameObject.AddComponent<Animator>();
                        childAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("ArmClip/zawu");
                    }
                }
            }
        }
    }

    // 播放破坏
    public void playAdornBomb()
    {
        Material mat = Resources.Load<Material>("Materials/default");
        foreach (Transform child in transform)
        {
            foreach (Transform allChild in child.transform)
            {
                Transform[] allChildArr = allChild.GetComponentsInChildren<Transform>();
                foreach (Transform descendant in allChildArr)
                {
                    Renderer childRen = descendant.GetComponent<Renderer>();
                    if (childRen)
                    {
                        Destroy(descendant.gameObject.GetComponent<Animator>());
                        childRen.material = mat;
                    }
                }
                // Only grandchildren named 1 are broken into physics pieces; the others only have
                // their material reset.
                if (allChild.gameObject.name == "1")
                {
                    foreach (Transform descendant in allChild.GetComponentsInChildren<Transform>())
                    {
                        ((MeshCollider)(descendant.gameObject.AddComponent(typeof(MeshCollider)))).convex = true;
                        Rigidbody rigidbody = (Rigidbody)(descendant.gameObject.AddComponent(typeof(Rigidbody)));
                        Vector3 force = new Vector3(0, 1, 0);
                        // Upward impulse with a random integer strength of 2 to 5, because the int
                        // overload of Random.Range excludes its upper bound.
                        rigidbody.AddForce(force * UnityEngine.Random.Range(2, 6), ForceMode.Impulse);
                        rigidbody.mass = 5;
                        rigidbody.drag = 1;
                        mainController.physicsObjectQueue.Enqueue(descendant.gameObject);
                    }
                }
            }
        }
        if (adornDelegate)
        {
            adornDelegate.decreaseDestruct();
        }
    }

    private void OnDestroy()
    {
        if (attackTimer != null)
        {
            attackTimer.Cancel();
        }
        // Only an effect that is still active is returned to the pool; inactive ones are skipped.
        if (effectObj != null && effectObj.activeSelf)
        {
            PoolManager.GetInstance().removePoolObject(effectObj);
        }
    }

}

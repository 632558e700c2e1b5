/*
 * Takes one pooled walking figure (run001 or run002), resets it with initNormalCb and puts it
 * under the dynamic layer at this position with y set to -1.4. It then returns this object's
 * parent to the pool.
 */
using UnityEngine;

public class personDownController : MonoBehaviour
{
    public void playAnimOver() {
        var len = 1;
        for (var i = 0; i < len; i++) {
            var runIndex = Random.Range(0, 2);
            var personObj = PoolManager.GetInstance().getPoolObject("Prefab/Person/run00" + (runIndex + 1));
            personObj.GetComponent<personController>().initNormalCb();
            personObj.transform.SetParent(Common.commonNum.dynamicLayer.transform);
            var pos = transform.position;
            pos.y = -1.4f;
            personObj.transform.position = pos;
        }

        PoolManager.GetInstance().removePoolObject(transform.parent.gameObject);
    }
}

/*
 * On animation end, spawns a random broken car (qiche1 to qiche3), breaks it apart at this x/z
 * with y at -1.4 under the dynamic layer, then pools the parent object.
 */
using UnityEngine;

public class carDownController : MonoBehaviour
{
    public void playAnimOver()
    {
        GameObject prefab = (GameObject)Instantiate(Resources.Load("Prefab/Person/qiche" + Random.Range(1, 4)));
        prefab.GetComponent<carBreakController>().initBreakCar();
        prefab.transform.SetParent(Common.commonNum.dynamicLayer.transform);
        Vector3 tempPos = transform.position;
        tempPos.y = -1.4f;
        prefab.transform.position = tempPos;
        PoolManager.GetInstance().removePoolObject(transform.parent.gameObject);
    }
}

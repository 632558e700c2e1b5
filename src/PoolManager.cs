/*
 * Singleton pool of GameObjects keyed by Resources path. getPoolObject reuses the oldest pooled
 * instance for a key or instantiates a new one from Resources, and activates it either way.
 * removePoolObject deactivates an object and files it back under the first key containing its
 * name, or destroys it when that list is full. clearObjectPool drops every pooled reference
 * without destroying the objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager
{
    public static PoolManager _instance;
    /// 以资源名为键的 GameObject 对象池。
    private Dictionary<string, ArrayList> objectPoolArr;

    /// 构造函数，在构造器中初始化字段。
    private PoolManager()
    {
        objectPoolArr = new Dictionary<string, ArrayList>();
    }
    
    public static PoolManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new PoolManager();
        }
        return _instance;
    }

    /// <returns>The pooled object.</returns>
    /// <param name="poolName">Pool name.</param>
    public GameObject getPoolObject(string poolName)
    {
        GameObject poolObj = null;
        //检查同名资源存在
        if (objectPoolArr.ContainsKey(poolName)) 
        {
            // Entries that compare equal to null, such as destroyed objects, are discarded until a
            // live one is found or the list runs out.
            do {
                if (objectPoolArr [poolName].Count <= 0)
                    break;
                poolObj = (GameObject)objectPoolArr [poolName] [0];
                objectPoolArr [poolName].RemoveAt (0);
            } while (poolObj == null);
            Debug.Log ("获取pool1");
        }
        if (poolObj == null) 
        {
            //没有此资源或对应资源对象池对象都被取出，则实例化一个新对象
            poolObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(poolName));
            //资源类型信息验证
            if (!objectPoolArr.ContainsKey (poolName)) {
                //添加相关资源字典键值
                objectPoolArr.Add (poolName, new ArrayList ());
            }
            Debug.Log ("获取pool2");
        }
        poolObj.SetActive(true);
        Debug.Log("pool => " + poolObj);
        return poolObj;
    }

    /// <param name="obj">Object.</param>
    public void removePoolObject(GameObject obj) 
    {
        obj.SetActive (false);

        // Instantiate appends "(Clone)" to the name, which is stripped here; a key such as
        // "Prefabs/Coin" contains "Coin", which is why Contains is used instead of equality.
        string objName = obj.name.Replace ("(Clone)", "");
        Debug.Log("移除pool => " + objName);
        foreach (KeyValuePair<string, ArrayList> iterator in objectPoolArr) 
        {
            if (iterator.Key.Contains (objName)) 
            {
                // The check runs before adding, so a list holding 10 still accepts one more and
                // can reach 11. Objects matching no key stay deactivated and are neither pooled
                // nor destroyed.
                if (iterator.Value.Count > 10) 
                {
                    Object.Destroy (obj);
                }
                else
                {
                    iterator.Value.Add (obj);
                }
                break;
            }
        }
    }

    public void clearObjectPool()
    {
        objectPoolArr.Clear();
        objectPoolArr = new Dictionary<string, ArrayList>();
    }
}

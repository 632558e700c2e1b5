/*
 * Hit targets default to their own position, ignoring the attack type.
 */
using UnityEngine;

public class beattackBaseController : MonoBehaviour
{

    public virtual Vector3 getBeattackPoint(int attackType)
    {
        return this.transform.position;
    }

}

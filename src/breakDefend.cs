/*
 * Destroys its own GameObject whenever playOverCb is invoked.
 */
using UnityEngine;

public class breakDefend : MonoBehaviour
{
	public void playOverCb()
	{
		GameObject.Destroy(this.gameObject);
	}
}

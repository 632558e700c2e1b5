/*
 * Destroys its GameObject in the first frame where every particle system on it or its children has
 * stopped. With none found, that is the first Update.
 */
using UnityEngine;

public class badDefend : MonoBehaviour
{
	private ParticleSystem[] particleSystems;
	
	void Awake()
	{
		particleSystems = GetComponentsInChildren<ParticleSystem>();
	}
	
	void Update ()
	{
		var allStopped = true;
		foreach (var ps in particleSystems)
		{
			if (!ps.isStopped)
			{
				allStopped = false;
			}
		}
		if (allStopped)
		{
			GameObject.Destroy(this.gameObject);
		}
	}
}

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
		// Destroys this object only once every child particle system has stopped, and with none at
		// all it is destroyed on the first frame.
		var isAlive = true;
		foreach (var ps in particleSystems)
		{
			if (!ps.isStopped)
			{
				isAlive = false;
			}
		}
		if (isAlive)
		{
			GameObject.Destroy(this.gameObject);
		}
	}
}

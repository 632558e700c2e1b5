/*
 * IMGUI test panel with two buttons that each apply a 5-unit impulse to a cube's Rigidbody: upward
 * on cubeObjArr[0] and along x on cubeObjArr[2]. cubeObjArr needs at least three entries.
 */
using UnityEngine;

public class startGame : MonoBehaviour {

	public GameObject sphereObj;
	public GameObject[] cubeObjArr;

	void Start () {}

    private void OnGUI()
    {
        if (GUILayout.Button("collide1 game"))
        {
			var cubeBody=cubeObjArr[0].GetComponent("Rigidbody")as Rigidbody;
			cubeBody.AddForce(new Vector3(0,5f,0),ForceMode.Impulse);
		}
		if (GUILayout.Button("collide2 game"))
        {
			var cubeBody=cubeObjArr[2].GetComponent("Rigidbody")as Rigidbody;
			cubeBody.AddForce(new Vector3(5f,0,0),ForceMode.Impulse);
		}
	}
}

/*
 * Turns the object every frame to face the main camera.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Billboard")]
public class Billboard: MonoBehaviour 
{
	void Update() 
	{
		transform.LookAt( Camera.main.transform.position, Vector3.up );
	}
}

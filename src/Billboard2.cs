/*
 * Each frame, the object is turned to face along the main camera's view, using the camera's up
 * vector, when a main camera exists.
 */
using UnityEngine;

public class Billboard2 : MonoBehaviour {
	
	void Update() {
		if (Camera.main != null) {
			transform.LookAt(transform.position + Camera.main.transform.rotation * -Vector3.forward, Camera.main.transform.rotation * Vector3.up);
		}
	}
}

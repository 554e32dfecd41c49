using UnityEngine;

public class ManagementCamera : MonoBehaviour {
	public static Camera cam;
	void Awake() {
		cam = GetComponent<Camera>();
		// The tag lets Camera.main return this camera.
		gameObject.tag = "MainCamera";	//should prevent any audio listeners from existing outside the management scene even with null checks
	}
}

/*
 * Each frame, in edit mode too, this sets the camera projection's oblique terms: zero horizontally
 * and obl vertically.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ExampleScript : MonoBehaviour {
	public float obl;

	void SetObliqueness(float horizObl, float vertObl) {
		Matrix4x4 mat = gameObject.GetComponent<Camera>().projectionMatrix;
		mat[0, 2] = horizObl;
		mat[1, 2] = vertObl;
		// projectionMatrix returns a copy, so the edited matrix must be assigned back.
		gameObject.GetComponent<Camera>().projectionMatrix = mat; 
	}

	void Update() {
		SetObliqueness(0, obl);
	}
}

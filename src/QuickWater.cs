/*
 * Slides the object from its start position by shift, then wraps back, and at start spawns
 * copyCount parented copies offset by multiples of copyShift.
 */
using UnityEngine;
public class QuickWater : MonoBehaviour {
	public Vector3 shift;
	public float frames = 60;
	public int copyCount;
	public Vector3 copyShift;
	private Vector3 start;
	private float position;

	private void Start() {
		start = transform.localPosition;
		position = 0;
		// Instantiated copies get "Clone" in their names, so they spawn no copies of their own.
		if(!gameObject.name.Contains("Clone")) {
			var copies = new GameObject[copyCount];
			for(var i = 0; i < copyCount; i++) {
				var c = Instantiate(gameObject);
				Destroy(c.GetComponent<QuickWater>());
				copies[i] = c;
			}
			int u = 1;
			foreach(var c in copies) {
				c.transform.parent = transform;
				c.transform.position = transform.position + u * copyShift;
				u++;
			}
		}
	}

	private void FixedUpdate() {
		// With frames 60, position rises by 1/60 per fixed step and drops by 1 once it passes 1.
		position += 1 / frames;
		if(position > 1) position += -1;
		transform.localPosition = start + shift * position;
	}
}

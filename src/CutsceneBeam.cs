/*
 * Each frame stretches this transform into a beam from the quill's hand point, mirrored when
 * flipped, to the battery.
 */
using UnityEngine;

public class CutsceneBeam : MonoBehaviour
{

	public SpriteRenderer quill;
	public Transform battery;
	public float width;

	readonly Vector3 handOffset = new Vector3(16, 32, 0);

	void Update()
	{
		var from = quill.transform.position + (quill.flipX ? new Vector3(-handOffset.x, handOffset.y, 0) : handOffset);
		var to = battery.transform.position;
		// The end is pulled back toward the quill by localScale.x * 2.5, so a scale of 2 gives 5
		// units.
		to += (from - to).normalized * battery.transform.localScale.x * (500 / 2) / 100;

		transform.position = (from + to) / 2;
		transform.rotation = Quaternion.Euler(0, 0, (float)new Angle((Coord)(to - from)) + 90);
		transform.localScale = new Vector3(width, (to - from).magnitude, 1);
	}
}

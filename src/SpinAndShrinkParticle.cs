/*
 * Spawns with a random size, rotation, drift and spin rate, then drifts, spins and shrinks by 2%
 * per fixed step until small enough to destroy.
 */
using UnityEngine;

public class SpinAndShrinkParticle : ClearOnLoadCheckpoint {
	Quaternion rotate;
	Vector3 slide;

	void Start() {
		// Each axis is scaled by 0.25 to 2; z becomes 0, so the size check below uses x and y
		// only.
		transform.localScale = new Vector3(Random.Range(0.25f, 2f) * transform.localScale.x
			                 , Random.Range(0.25f, 2f) * transform.localScale.y
			                 , 0f);
		transform.localRotation = Random.rotationUniform;
		slide = Random.insideUnitCircle * 12f;
		rotate = Quaternion.Lerp(Quaternion.identity, Random.rotationUniform, 0.1f);
	}

	protected override void OnFixedUpdate() {
		slide *= 0.98f;
		transform.position += slide;
		transform.localScale *= 0.98f;
		transform.localRotation *= rotate;
		if(transform.localScale.magnitude < 0.1f) {
			Destroy(gameObject);
		}
	}
}

/*
 * Hides its object from the hierarchy and destroys it once its particle system stops being alive.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleAutoDestroy : MonoBehaviour {
	private ParticleSystem p;
	private void Start() {
		p = GetComponent<ParticleSystem>();
		gameObject.hideFlags = HideFlags.HideInHierarchy;
	}
	private void Update() {
		if(p != null && !p.IsAlive()) {
			Destroy(gameObject);
		}
	}
}

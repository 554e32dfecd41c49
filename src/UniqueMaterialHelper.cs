/*
 * Base component whose virtual UpdateMyColor does nothing.
 */
using UnityEngine;

public class UniqueMaterialHelper : MonoBehaviour {
	public virtual void UpdateMyColor() {
		
	}
}

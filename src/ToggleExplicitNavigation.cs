/*
 * Switches a Selectable's explicit up or down neighbour between two assigned targets, and writes a
 * cached copy of its Navigation back after each change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleExplicitNavigation : MonoBehaviour {

	Selectable _selectable;
	/// <summary>
	/// Cached once, the first time the Selectable getter runs; both toggles edit this copy, so each
	/// write also carries the other direction's last change.
	/// </summary>
	Navigation navigation;
	private Selectable Selectable{
		get {
			if (_selectable == null) {
				_selectable = GetComponent<Selectable> ();
				navigation = _selectable.navigation;
			}
			return _selectable;
		}
	}

	public Selectable offSelectable;
	public Selectable onSelectable;

	public void ToggleNavigationUp(bool on) {
		Debug.Log ("Toggle Navigation Up: " + gameObject.name + " to: " + (on ? onSelectable : offSelectable));
		if (Selectable != null && offSelectable != null && onSelectable != null) {
			navigation.selectOnUp = on ? onSelectable : offSelectable;
			Selectable.navigation = navigation;
		}
	}

	public void ToggleNavigationDown(bool on) {
		Debug.Log ("Toggle Navigation Down: " + gameObject.name + " to: " + (on ? onSelectable : offSelectable));
		if (Selectable != null && offSelectable != null && onSelectable != null) {
			navigation.selectOnDown = on ? onSelectable : offSelectable;
			Selectable.navigation = navigation;
		}
	}
}

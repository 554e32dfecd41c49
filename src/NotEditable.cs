/*
 * Replaces the object's hideFlags with NotEditable on Start; the context menu items switch between
 * that and None.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NotEditable : MonoBehaviour {
	// Use this for initialization
	void Start () {
        gameObject.hideFlags = HideFlags.NotEditable;
	}

    [ContextMenu("Make Editable")]
    void MakeEditable() {
        gameObject.hideFlags = HideFlags.None;
    }

    [ContextMenu("Make Not Editable")]
    void MakeNotEditable() {
        gameObject.hideFlags = HideFlags.NotEditable;
    }
}

/*
 * Each time it starts, including in edit mode, it disables the HideInHierarchy and NotEditable
 * components on direct children and resets their hideFlags, so they appear and can be edited
 * again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ClearChildrenHideFlags : MonoBehaviour {

    // Use this for initialization
    void Start () {
	    // Only direct children are visited; grandchildren keep their flags.
	    for(int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i);
            HideInHierarchy hide = child.GetComponent<HideInHierarchy>();
            if(null != hide) {
                hide.enabled = false;
            }

            NotEditable ne = child.GetComponent<NotEditable>();
            if(null != ne) {
                ne.enabled = false;
            }

            // Overwrites every flag, not just the ones those components set.
            child.gameObject.hideFlags = HideFlags.None;
        }
    }
}

using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class HideInHierarchy : MonoBehaviour {
    private void Start() {
        transform.gameObject.hideFlags = HideFlags.HideInHierarchy;
    }

    private void Update() {}
}

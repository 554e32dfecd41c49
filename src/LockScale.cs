using UnityEngine;

[ExecuteInEditMode]
public class LockScale : MonoBehaviour {
    public Vector3 scale = new Vector3(1f, 1f, 1f);

	// Use this for initialization
	void Start () {
        // Removed in play mode so the scale lock only holds while editing.
        if(Application.isPlaying) {
            Destroy(transform.GetComponent<LockScale>());
        }
	}
	
	// Update is called once per frame
	void Update () {
        // Overwrites local scale every editor frame, undoing any manual scaling.
        transform.localScale = scale;
	}
}

/*
 * Pins the object's position in the editor by rewriting it every Update, while the component
 * removes itself on Start in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LockPosition : MonoBehaviour {
    public bool local;
    public Vector3 position = new Vector3(0, 0, 0);
    public bool leaveX = false;
    public bool leaveY = false;
    public bool leaveZ = true;

	void Start () {
        if(Application.isPlaying) {
            Destroy(transform.GetComponent<LockPosition>());
        }
	}
	
	void Update () {
        if (local) {
            transform.localPosition = GetPosition(transform.localPosition);
        }
        else {
            transform.position = GetPosition(transform.position);
        }
	}

    /// <summary>
    /// With position (1,2,3), current (5,6,7) and only leaveZ set, the result is (1,2,7).
    /// </summary>
    Vector3 GetPosition(Vector3 current) {
        return new Vector3(leaveX ? current.x : position.x,
                           leaveY ? current.y : position.y,
                           leaveZ ? current.z : position.z);
    }
}

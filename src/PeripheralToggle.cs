using UnityEngine;

/// <summary>
/// Uses the peripheral of the current controller used last input-wise to toggle the active states of all children.
/// </summary>
public class PeripheralToggle : MonoBehaviour {
    public Peripheral activateOn;

    public void Detect(Peripheral peripheral) {
        if (peripheral == activateOn) {
            // Only the direct children are set, so their own inactive children stay so. The
            // component's own object is skipped, so it stays active and can still take later
            // Detect calls.
            foreach (Transform transform in this.transform) {
                if (transform != this.transform) {
                    transform.gameObject.SetActive(true);
                }
            }
        } else {
            foreach (Transform transform in this.transform) {
                if (transform != this.transform) {
                    transform.gameObject.SetActive(false);
                }
            }
        }
    }

	// Use this for initialization
	void Start () {
        // Sets the children to match the peripheral already in use when the scene starts.
        Detect(MasterController.GetInput().DisplayPeripheral);
	}
}

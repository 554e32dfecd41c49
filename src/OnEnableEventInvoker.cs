/*
 * Forwards the GameObject's enable and disable callbacks to two UnityEvents set in the inspector,
 * and skips whichever one is null.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnEnableEventInvoker : MonoBehaviour {
    public UnityEvent enableEvent;
    public UnityEvent disableEvent;

    private void OnEnable() {
        if (enableEvent != null) {
            enableEvent.Invoke();
        }
    }

    private void OnDisable() {
        if (disableEvent != null) {
            disableEvent.Invoke();
        }
    }
}

/*
 * Deactivates its own GameObject on Awake when DreamController.NO_MUSIC is set.
 */
using UnityEngine;

public class NoMusicOptionDisabler : MonoBehaviour {
    private void Awake() {
        if (DreamController.NO_MUSIC) {
            gameObject.SetActive(false);
        }
    }
}

/*
 * Pulls the camera toward this object's position and zoom by a 0..1 strength through a camera
 * modifier registered in Start and removed in OnDestroy.
 */
using System;
using UnityEngine;

public class CameraSimpleRemapper : MonoBehaviour {
    [Tooltip("Amount to apply motion to the Camera, where 0 is nothing and 1 is fully override.")]
    [Range(0, 1)]
    public float strength;

    [Tooltip("Sets the final zoom of the Camera from its default zoom.")]
    [Range(0, 4)]
    public float zoom = 1;

    private CameraModifier modifier;

    void Start() {
        modifier = new CameraModifier() { parent = this };
        MasterController.GetCamera().AddModifier(modifier);
    }

    void OnDestroy() {
        if (MasterController.GetCamera() != null) {
            MasterController.GetCamera().modifiers.Remove(modifier);
        }
    }

    void OnDrawGizmos() {
        CameraSurrogate.DrawCameraGizmo(transform.position, zoom, 1920, 1080, strength);
    }

    private class CameraModifier : CameraController.CameraModifier {
        public CameraSimpleRemapper parent;

        public override bool Modify(CameraController.CameraState state, ref Coord offset, ref float zoom) {
            // A strength of 0 counts as inactive, so the controller's offset and zoom decay.
            if (parent.isActiveAndEnabled && parent.strength > 0) {
                offset = Coord.Lerp(state.Position, (Coord)parent.transform.position, parent.strength) - state.Position;

                float initial = state.RawFOV;
                // Blends zoom by strength: AreaZoom 1, zoom 2 and strength 0.5 give 1.5; the FOV
                // change on the copied state becomes the delta.
                state.AreaZoom = Mathf.LerpUnclamped(state.AreaZoom, parent.zoom, parent.strength);
                zoom = state.RawFOV - initial;
                return true;
            }
            return false;
        }
    }
}

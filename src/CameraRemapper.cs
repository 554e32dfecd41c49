/*
 * Adds a camera modifier in Start that, while this component is active and enabled, turns a remap
 * of the tracked target into a final offset and FOV delta; OnDestroy removes it.
 */
using UnityEngine;

public class CameraRemapper : MonoBehaviour {
    [Tooltip("Remaps the final offset of the Camera from its default location.")]
    public Utils.CoordRemap offset = new Utils.CoordRemap(true);

    [Tooltip("Remaps the final zoom of the Camera from its default zoom.")]
    public Utils.FloatRemap zoom = new Utils.FloatRemap(true);

    private CameraModifier modifier;

    private void Start() {
        modifier = new CameraModifier() { parent = this };
        MasterController.GetCamera().AddModifier(modifier);
    }

    private void OnDestroy() {
        MasterController.GetCamera().modifiers.Remove(modifier);
    }

    private class CameraModifier : CameraController.CameraModifier {
        public CameraRemapper parent;

        public override bool Modify(CameraController.CameraState state, ref Coord offset, ref float zoom) {
            if (parent.isActiveAndEnabled) {
                // Remapped point minus current target, so adding the offset lands on the remapped
                // point.
                offset = parent.offset.Remap(state.Position) - state.Position;

                float initial = state.RawFOV;
                state.AreaZoom = parent.zoom.Remap(state.AreaZoom);
                // The AreaZoom write changes only the copied state; its FOV difference is returned
                // as the zoom delta.
                zoom = state.RawFOV - initial;
                return true;
            }
            return false;
        }
    }
}

/*
 * Registers a camera pre-modifier in Awake and removes it in OnDestroy; while this component is
 * active and enabled, the tracker follows a remapped player position and velocity with a remapped
 * minimum lerp.
 */
using UnityEngine;

public class CameraPreRemapper : MonoBehaviour {
    [Tooltip("Remap of Player position to give to the Camera.")]
    public Utils.CoordRemap position = new Utils.CoordRemap(true);

    [Tooltip("Remap of Player velocity to give to the Camera.")]
    public Utils.CoordRemap velocity = new Utils.CoordRemap(true);

    [Tooltip("Controls how speedy the remapping happens.")]
    public Utils.FloatRemap minLerp = new Utils.FloatRemap(true);

    private CameraModifier modifier;

    private void Awake() {
        modifier = new CameraModifier() { parent = this };
        MasterController.GetCamera().AddModifier(modifier);
    }

    private void OnDestroy() {
        MasterController.GetCamera().preModifiers.Remove(modifier);
    }

    private class CameraModifier : CameraController.CameraPreModifier {
        public CameraPreRemapper parent;

        public override bool Modify(Player player, out Coord position, out Coord velocity, ref double minLerp) {
            if (parent.isActiveAndEnabled) {
                position = parent.position.Remap(player.Position);
                velocity = parent.velocity.Remap(player.Velocity);
                // minLerp is narrowed to float for the remap and widened back to double.
                minLerp = parent.minLerp.Remap((float)minLerp);
                return true;
            } else {
                // Out parameters must be set, so raw player values pass through and minLerp stays
                // unchanged; Track ignores the return value.
                position = player.Position;
                velocity = player.Velocity;
                return false;
            }
        }
    }
}

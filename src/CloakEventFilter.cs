/*
 * Produces a value each physics step that rises toward 1 while the living player is off plain
 * ground in a fly animation, given either speed above 14 or an amount already over 0.4. Otherwise
 * it decays toward 0.01.
 */
using UnityEngine;

public class CloakEventFilter : EventFilter<float, Utils.FloatEvent> {
    private Player p;
    private float amount;

    void AddAmount() {
        // Rises by up to 0.05 per call, so it goes from 0 to full in 20 calls, far faster than it
        // decays.
        amount += UnityEngine.Mathf.Clamp(1.0f - amount, 0.0f, 0.05f);
    }

    void LessAmount() {
        amount += UnityEngine.Mathf.Clamp(0.01f - amount, -1.0f / 60.0f, 0.0f);
    }

    void VeryLessAmount() {
        amount += UnityEngine.Mathf.Clamp(0.01f - amount, -0.05f, 0.0f);
    }

    private void Start() {
        p = MasterController.GetPlayer();
    }

    public override float Retrieve() {
        if (p.Killed) {
            VeryLessAmount();
        } else {
            // The amount > 0.4 clause keeps the value rising once it is past that level, even if
            // the speed drops.
            if ((!p.Grounded || p.Contact.GetKind != Vector.Kind.Ground) && (p.Modules.anim.CurrentAnim == PlayerAnimator.Anims.Fly || p.Modules.anim.CurrentAnim == PlayerAnimator.Anims.FlySlow) && (amount > 0.4f || p.Velocity.Length > 14.0)) {
                    AddAmount();
            } else {
                LessAmount();
            }
        }

        return amount;
    }
}

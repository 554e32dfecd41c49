/*
 * Produces a value each physics step that climbs toward 1 while the player is airborne or fast and
 * outside the fly animations. It decays otherwise and drops faster on death. Retrieve first
 * updates a smoothed velocity, then picks one step method, and returns 0.6 of the amount.
 */
using UnityEngine;

public class AirborneEventFilter : EventFilter<float, Utils.FloatEvent> {
    private Player p;
    private float amount;

    //Average controller momentum.
    private Coord average;

    void AddAmount() {
        // Rises by at most 1/240 per call, so going from 0 to 1 takes 240 calls.
        amount += UnityEngine.Mathf.Clamp(1.0f - amount, 0.0f, 1.0f / 240.0f);
    }

    void LessAmount() {
        // Only lowers amount, moving toward 0.01 by at most 1/60 per call.
        amount += UnityEngine.Mathf.Clamp(0.01f - amount, -1.0f / 60.0f, 0.0f);
    }

    void VeryLessAmount() {
        amount += UnityEngine.Mathf.Clamp(0.01f - amount, -0.05f, 0.0f);
        // Clearing the average means that after a death the smoothed momentum must rebuild before
        // AddAmount can fire again.
        average = Coord.Zero;
    }

    private void Start() {
        p = MasterController.GetPlayer();
    }

    public override float Retrieve() {
        // A factor of 0.01 makes this a slow running mean, so brief velocity spikes rarely pass
        // the average.Length >= 1 test.
        average = Coord.Lerp(average, p.Velocity, 0.01);

        if (p.Killed) {
            VeryLessAmount();
        } else {
            if ((!p.Grounded || p.Contact.GetKind != Vector.Kind.Ground || p.Velocity.Length >= 8.0) && average.Length >= 1.0 && !p.Velocity.IsZero && p.Modules.anim.CurrentAnim != PlayerAnimator.Anims.Fly && p.Modules.anim.CurrentAnim != PlayerAnimator.Anims.FlySlow) {
                AddAmount();
            } else {
                LessAmount();
            }
        }

        return amount * 0.6f;
    }
}

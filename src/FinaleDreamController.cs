/*
 * Plays the final dream as a timed sequence of phases, with the player hidden and its physics
 * paused. Each phase waits pacing[phase] fixed steps, then fades in a down or up prompt and waits
 * for that input on the Y axis. NextPhase restarts the count and advances the king animator.
 * Meanwhile the cage ring moves toward rings[phase] and is scaled along ringCurve, the danger ring
 * eases toward a target size, and the quills' cloak offsets drift in phases 1 and 2. Phase 3 ends
 * the scene once its delay has passed.
 */
using UnityEngine;

public class FinaleDreamController : DreamController
{
    public int phase = 0;
    float idleTime = 0;

    public KingDreamQuillAnimator[] quills;
    public KingDreamKingAnimator king;
    public Transform[] rings;
    public Transform dangerRing;
    public AnimationCurve ringCurve;

    Transform cageRing;

    SpriteRenderer upK, downK, upG, downG, upP, downP;

    readonly Vector2 hold = new Vector2(100, -120);

    /// <summary>
    /// Each write to these setters moves the size a fixed share of the way to the target: 0.1% for
    /// DangerSizeLerp and 0.5% for DangerSizeFast. Going from 0 toward 400, the first Lerp step
    /// adds 0.4.
    /// </summary>
    float DangerSize { get => dangerRing.localScale.x; set => dangerRing.localScale = new Vector3(value, value, 1); }
    float DangerSizeLerp { set => DangerSize += 0.001f * (value - DangerSize); }
    float DangerSizeFast { set => DangerSize += 0.005f * (value - DangerSize); }
    /// <summary>
    /// The three renderers are looked up by path on first use. The getter reads only the first
    /// set's alpha, while the setter clamps to 0–1 and writes all three.
    /// </summary>
    float UpActive
    {
        get
        {
            if (upK == null)
            {
                upK = transform.Find("AntiTransform/TutorialKB/Up").GetComponent<SpriteRenderer>();
            }
            return upK.color.a;
        }
        set
        {
            value = Mathf.Clamp01(value);
            if (upK == null)
            {
                upK = transform.Find("AntiTransform/TutorialKB/Up").GetComponent<SpriteRenderer>();
            }
            upK.color = upK.color.NewAlpha(value);
            if (upG == null)
            {
                upG = transform.Find("AntiTransform/TutorialGB/Up").GetComponent<SpriteRenderer>();
            }
            upG.color = upG.color.NewAlpha(value);
            if (upP == null)
            {
                upP = transform.Find("AntiTransform/TutorialPS/Up").GetComponent<SpriteRenderer>();
            }
            upP.color = upP.color.NewAlpha(value);
        }
    }
    float DownActive
    {
        get
        {
            if (downK == null)
            {
                downK = transform.Find("AntiTransform/TutorialKB/Down").GetComponent<SpriteRenderer>();
            }
            return downK.color.a;
        }
        set
        {
            value = Mathf.Clamp01(value);
            if (downK == null)
            {
                downK = transform.Find("AntiTransform/TutorialKB/Down").GetComponent<SpriteRenderer>();
            }
            downK.color = downK.color.NewAlpha(value);
            if (downG == null)
            {
                downG = transform.Find("AntiTransform/TutorialGB/Down").GetComponent<SpriteRenderer>();
            }
            downG.color = downG.color.NewAlpha(value);
            if (downP == null)
            {
                downP = transform.Find("AntiTransform/TutorialPS/Down").GetComponent<SpriteRenderer>();
            }
            downP.color = downP.color.NewAlpha(value);
        }
    }

    /// <summary>
    /// Fixed steps that each of phases 0 to 3 waits before its prompt appears, or before the scene
    /// ends in phase 3.
    /// </summary>
    readonly float[] pacing = { 200, 400, 200, 900 };

    /// <summary>
    /// Resetting idleTime makes each phase's delay count from the moment that phase begins.
    /// </summary>
    void NextPhase()
    {
        idleTime = 0;
        phase++;
        king.Next(1f);
    }

    SFX setupSource;

    protected override void OnStart()
    {
        base.OnStart();

        player.physicsPaused = true;
        player.Hidden = true;

        idleTime = 0;
        phase = 0;

        UpActive = 0;
        DownActive = 0;

        cageRing = transform.Find("AntiTransform/CageRing");
        cageRing.LerpTransformTo(rings[0], 1f);
    }

    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        idleTime++;

        if (phase < rings.Length)
        {
            cageRing.LerpTransformTo(rings[phase], 0.01f);
            // Spreads phases 1 to 3 across 0 to 1, each phase filling its third as idleTime
            // reaches its pacing. Phase 0 always gives 0, phase 1 after 200 of 400 steps gives
            // 0.5/3 ≈ 0.17, and phase 3 after its 900 steps gives 1. The pacing index is clamped
            // so that a high phase never reads past the table.
            float ringT = Mathf.Clamp01((phase - 1 + Mathf.Clamp01(idleTime / pacing[Calc.Clamp(phase, 0, pacing.Length - 1)])) / 3);
            cageRing.transform.localScale = Vector3.one * ringCurve.Evaluate(ringT) * 200;
        }

        if (phase >= 3)
        {
            DangerSizeFast = 700;
        }

        switch (phase)
        {
            case 1:
                foreach (var quill in quills)
                {
                    if (quill.CurrentAnim == KingDreamQuillAnimator.Anims.Offer)
                    {
                        var cloak = quill.GetComponent<CloakPositioner>();
                        // Cloaks of quills that are offering move 5% of the way per step toward
                        // hold, with x mirrored when the sprite is not flipped.
                        cloak.offset += 0.05f * ((quill.Renderer.flipX ? hold : new Vector2(-hold.x, hold.y)) - cloak.offset);
                    }
                }
                break;
            case 2:
                foreach (var quill in quills)
                {
                    var cloak = quill.GetComponent<CloakPositioner>();
                    // Each cloak offset eases toward four times the vector from the king to the
                    // quill. The positioner is switched off once a step would move it by less than
                    // 1 unit.
                    var diff = 0.05f * (((Vector2)king.transform.position - (Vector2)quill.transform.position) * -4 - cloak.offset);
                    cloak.offset += diff;
                    if (diff.magnitude < 1)
                    {
                        cloak.enabled = false;
                    }
                }
                break;
        }

        // Input is read only after the phase's delay has passed. Before that, and after phase 3,
        // both prompts fade by 0.02 per step.
        if (phase < pacing.Length && idleTime > pacing[phase])
        {
            switch (phase)
            {
                case 0:
                    DangerSizeLerp = 400;
                    DownActive += 0.01f;
                    if (MasterController.GetInput().IsNegativeRecent(InputManager.Axis.Y))
                    {
                        NextPhase();
                    }
                    break;
                case 1:
                    DangerSizeLerp = 400;
                    UpActive += 0.01f;
                    if (MasterController.GetInput().IsPositiveRecent(InputManager.Axis.Y))
                    {
                        NextPhase();
                    }
                    break;
                case 2:
                    DangerSizeLerp = 400;
                    DownActive += 0.01f;
                    if (MasterController.GetInput().IsNegativeRecent(InputManager.Axis.Y))
                    {
                        NextPhase();
                        ColorChangeManager.instance.ActivateWithTimer(2, 2);
                    }
                    break;
                case 3:
                    // Raising phase past the pacing table makes GoToNext run only once.
                    Utils.FindObjectOfTypeIncludingInactive<EndPoint>().GoToNext(-1);
                    phase++;
                    break;
            }
        }
        else
        {
            // After about 133 steps of phase 1, the quills are told to turn on every step until
            // the delay ends.
            if (idleTime > pacing[1] / 3f && phase == 1)
            {
                foreach (var quill in quills)
                {
                    quill.ToTurn();
                }
            }
            UpActive += -0.02f;
            DownActive += -0.02f;
        }
    }
}

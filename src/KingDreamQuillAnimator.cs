/*
 * Animates a quill that loops Backup until ToTurn starts Turn. Turn plays once, then flips the
 * renderer horizontally and moves to Offer, which is held on its last frame. FrameUpdate runs on
 * the physics tick, one frame per step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KingDreamQuillAnimator : BaseAnimator<KingDreamQuillAnimator.Anims, RootAnimator.FloatState, KingDreamQuillAnimator.AnimsComparer>
{
    const float speed = 1f;

    public enum Anims
    {
        Backup, Turn, Offer
    }

    public KingDreamQuillAnimator()
    {
    }

    protected override void OnAwake()
    {
        Set(Anims.Backup, new RootAnimator.FloatState(0));
        // Drawn on the PlayerLayer sorting layer at order 3.
        Renderer.sortingLayerName = "PlayerLayer";
        Renderer.sortingOrder = 3;
    }

    protected override BaseAnimator<Anims, RootAnimator.FloatState, AnimsComparer>.Behaviors BuildBehaviors()
    {
        BaseAnimator<Anims, RootAnimator.FloatState, AnimsComparer>.Behaviors behaviors = new BaseAnimator<Anims, RootAnimator.FloatState, AnimsComparer>.Behaviors();
        behaviors.Add(Anims.Backup, Backup);
        behaviors.Add(Anims.Turn, Turn);
        behaviors.Add(Anims.Offer, Offer);
        return behaviors;
    }

    void Backup()
    {
        state = new RootAnimator.FloatState((state.frame + 1) % Frames);
    }

    void Turn()
    {
        state = new RootAnimator.FloatState(state.frame + 1);
        // The flip happens together with the switch, so Offer is drawn mirrored relative to Backup
        // and Turn.
        if (state.Frame >= Frames)
        {
            Set(Anims.Offer, new RootAnimator.FloatState(0));
            rend.flipX = !rend.flipX;
        }
    }

    void Offer()
    {
        state = new RootAnimator.FloatState(Math.Min(Frames - 1f, state.frame + 1));
    }

    public void ToTurn()
    {
        // ToTurn does nothing once Turn or Offer is under way.
        if (CurrentAnim == Anims.Backup)
        {
            Set(Anims.Turn, new RootAnimator.FloatState(0));
        }
    }

    protected void FixedUpdate()
    {
        FrameUpdate();
    }

    public struct AnimsComparer : IEqualityComparer<Anims>
    {
        public bool Equals(Anims x, Anims y)
        {
            return x == y;
        }
        public int GetHashCode(Anims obj)
        {
            return obj.GetHashCode();
        }
    }
}

/*
 * Plays a single animation on the physics tick. It advances a quarter frame per step but stops on
 * frames 0, 24 and 49 until Next moves it past, and every frame is clamped to the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class KingDreamKingAnimator : BaseAnimator<KingDreamKingAnimator.Anims, RootAnimator.FloatState, KingDreamKingAnimator.AnimsComparer>
{
    int[] pauses = new int[] { 0, 24, 49 };

    public enum Anims
    {
        Base
    }

    public KingDreamKingAnimator()
    {
    }

    protected override void OnAwake()
    {
        Set(Anims.Base, new RootAnimator.FloatState(0));
    }

    protected override BaseAnimator<Anims, RootAnimator.FloatState, AnimsComparer>.Behaviors BuildBehaviors()
    {
        BaseAnimator<Anims, RootAnimator.FloatState, AnimsComparer>.Behaviors behaviors = new BaseAnimator<Anims, RootAnimator.FloatState, AnimsComparer>.Behaviors();
        behaviors.Add(Anims.Base, Base);
        return behaviors;
    }

    void Base()
    {
        // At a pause frame nothing advances, so the animation sits at frame 0 from OnAwake until
        // Next is called.
        if (!pauses.Contains(CurrentFrame))
        {
            Next(0.25f);
        }
    }

    public void Next(float number = 1)
    {
        // Clamped to 0..Frames-1, so a Next past the end holds the last frame.
        state = new RootAnimator.FloatState(Calc.Clamp(state.frame + number, 0f, Frames - 1f));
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

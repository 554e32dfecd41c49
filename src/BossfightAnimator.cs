/*
 * Drives the boss sprite through a float frame counter held in state. BuildBehaviors pairs each
 * Anims value with a method that either advances state.frame, picks a frame from an angle, or
 * switches to a follow-up animation. The public Windup methods start an attack animation at a
 * speed scaled so that its windup frames take the given windup time. Other entry points jump to
 * Idle, Hit, Die or the end of the big slam. Increment and PickAngle are the two ways frames move,
 * and the nested BossfightAnimData supplies the frame, sprite offset and tilt that depend on the
 * current animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossfightAnimator : BaseAnimator<BossfightAnimator.Anims, BossfightAnimator.BossfightAnimData, BossfightAnimator.AnimsComparer>
{
    /// <summary>
    /// Frame counts of each attack's windup portion; the Windup methods divide them by the windup
    /// time, and Offset uses the two slam values as the frames where the sprite shifts.
    /// </summary>
    const int CLAP_WINDUP = 216;
    const int SPAWN_WINDUP = 53;
    const int BEAM_WINDUP = 108;
    const int BURN_WINDUP = 219;
    const int SLAM_WINDUP = 45;
    const int BIGSLAM_WINDUP = 98;
    public enum Anims
    {
        Idle, Idle2, Spawn, SpawnFast,
        ClapA, ClapB,
        BeamA, BeamB, ArrowA, ArrowB, FlySlow, FlyFast,
        BurnA, BurnB,
        Slam, SlamBig,
        LobA, LobB,
        Hit, Die
    }

    public BossfightAnimator()
    {
    }

    protected override BaseAnimator<Anims, BossfightAnimData, AnimsComparer>.Behaviors BuildBehaviors()
    {
        BaseAnimator<Anims, BossfightAnimData, AnimsComparer>.Behaviors behaviors = new BaseAnimator<Anims, BossfightAnimData, AnimsComparer>.Behaviors();
        // Idle, Idle2, SpawnFast, FlySlow and FlyFast share Idle, so every step rechecks speed and
        // may switch among them.
        behaviors.Add(Anims.Idle, Idle);
        behaviors.Add(Anims.Idle2, Idle);
        behaviors.Add(Anims.Spawn, IdleAfter);
        behaviors.Add(Anims.SpawnFast, Idle);
        behaviors.Add(Anims.ClapA, ClapA);
        behaviors.Add(Anims.ClapB, IdleAfter);
        behaviors.Add(Anims.BeamA, BeamA);
        behaviors.Add(Anims.BeamB, BeamB);
        behaviors.Add(Anims.ArrowA, ArrowA);
        behaviors.Add(Anims.ArrowB, ArrowB);
        behaviors.Add(Anims.FlySlow, Idle);
        behaviors.Add(Anims.FlyFast, Idle);
        behaviors.Add(Anims.BurnA, BurnA);
        behaviors.Add(Anims.BurnB, BurnB);
        behaviors.Add(Anims.Slam, Slam);
        behaviors.Add(Anims.SlamBig, SlamBig);
        behaviors.Add(Anims.LobA, LobA);
        behaviors.Add(Anims.LobB, LobB);
        behaviors.Add(Anims.Hit, IdleAfter);
        behaviors.Add(Anims.Die, Die);
        return behaviors;
    }
    void Idle()
    {
        // Below 4 the idle cycle loops at speed 1; from 4 to below 16 FlySlow plays, otherwise
        // FlyFast, and in both fly cases the frame comes from the velocity direction instead of
        // from time.
        if (state.boss.Velocity.Length < 4)
        {
            Set(Anims.Idle, state);
            Increment(1f, true);
        }
        else {
            if (state.boss.Velocity.Length < 16)
            {
                Set(Anims.FlySlow, state);
            }
            else
            {
                Set(Anims.FlyFast, state);
            }
            PickAngle(new Angle(state.boss.Velocity), 270);
        }
    }
    void IdleAfter()
    {
        Increment(state.speed, next: Anims.Idle);
    }
    void Die()
    {
        Increment(0.5f);
    }
    void ClapA()
    {
        Increment(state.speed, next: Anims.ClapB);
    }
    void BeamA()
    {
        Increment(state.speed, next: Anims.BeamB);
    }
    void BeamB()
    {
        PickAngle(state.angle, 90, false);
    }
    void ArrowA()
    {
        Increment(state.speed, next: Anims.ArrowB);
    }
    void ArrowB()
    {
        PickAngle(state.angle, 270, false);
    }
    void BurnA()
    {
        Increment(state.speed, next: Anims.BurnB);
    }
    void BurnB()
    {
        Increment(state.speed, next: Anims.Idle);
    }
    void LobA()
    {
        Increment(state.speed, next: Anims.LobB);
    }
    void LobB()
    {
        PickAngle(state.angle, 270);
        // In LobB speed acts as a countdown, not a rate: starting from 1 it reaches 0 after about
        // 40 steps, then speed is restored to 1 and Idle begins.
        state.speed += -0.025f;
        if (state.speed <= 0)
        {
            state.speed = 1;
            Set(Anims.Idle, state);
        }
    }
    void Slam()
    {
        Increment(state.speed, next: Anims.Idle);
    }

    void SlamBig()
    {
        // Before EndBigSlam the frame is held below 150; EndBigSlam jumps to 161, after which the
        // rest plays at four times the speed and returns to Idle.
        if(CurrentFrame<=160)
        {
            Increment(state.speed, max: 150);
        }
        else
        {
            Increment(state.speed * 4, next: Anims.Idle);
        }
    }
    /// <summary>
    /// Adds amount to state.frame and ends at max or at the animation's frame count. With loop it
    /// wraps to newStart or subtracts the end; with next it switches to next at newStart or 0; with
    /// only max it undoes the step to hold. Example: end 60, frame 59.5, amount 1 gives 60.5, which
    /// loops to 0.5; with max 150, 149.8 plus 0.5 steps back to 149.8.
    /// </summary>
    void Increment(float amount = 1, bool loop = false, int? max = null, Anims? next = null, int? newStart = null)
    {
        state.frame += amount;
        int end = max == null ? (int)Frames : max ?? 1;
        if (loop && state.frame >= end)
        {
            state.frame = newStart ?? (state.frame - end);
        }
        if (state.frame >= end)
        {
            if (next != null)
            {
                Set(next, newStart ?? 0);
            }
            else if (max != null)
            {
                state.frame -= amount;
            }
        }
    }
    /// <summary>
    /// Switching animation goes through the base Set with the current state, so speed and angle
    /// carry over while frame restarts at the given value or 0; speed and angle are applied after
    /// any switch.
    /// </summary>
    void Set(Anims? anim = null, float? frame = null, float? speed = null, Angle? angle = null)
    {
        if (anim != null)
        {
            Set((Anims)anim, state);
            state.frame = frame ?? 0;
        }
        else if (frame != null)
        {
            state.frame = (float)frame;
        }
        if (speed != null)
        {
            state.speed = (float)speed;
        }
        if (angle != null)
        {
            state.angle = (Angle)angle;
        }
    }
    /// <summary>
    /// Maps an angle to a frame, with start as the angle shown by frame 0 and ccw choosing the
    /// direction; adding 1 before % 1 keeps the fraction non-negative for differences within one
    /// turn. Example: with 36 frames, a difference of 90 gives frame 9 counter-clockwise or 27
    /// clockwise.
    /// </summary>
    void PickAngle(Angle angle, Angle start, bool ccw = true)
    {
        int frames = (int)Frames;
        Set(frame: (float)(((((double)(angle - start) / 360) * (ccw ? 1 : -1)) + 1) % 1) * frames);
    }

    /// <summary>
    /// Example: a clap windupTime of 108 gives speed 216 / 108 = 2, so the 216 windup frames pass
    /// in 108 increments.
    /// </summary>
    public void WindupSpawn(float windupTime)//these are all given the in-game windup time
    {
        Set(anim: Anims.Spawn, speed: SPAWN_WINDUP / windupTime);
    }
    public void WindupClap(float windupTime)
    {
        Set(anim: Anims.ClapA, speed: CLAP_WINDUP / windupTime);
    }
    public void WindupBeam(float windupTime)
    {
        Set(anim: Anims.BeamA, speed: BEAM_WINDUP / windupTime);
    }
    public void WindupArrow(float windupTime)
    {
        // Arrow and lob windups use the whole length of their A animation instead of a constant.
        Set(anim: Anims.ArrowA, speed: FramesIn(Anims.ArrowA) / windupTime);
    }
    public void WindupBurn(float windupTime)
    {
        Set(anim: Anims.BurnA, speed: BURN_WINDUP / windupTime);
    }
    public void WindupLob(float windupTime)
    {
        Set(anim: Anims.LobA, speed: FramesIn(Anims.LobA) / windupTime);
    }
    public void WindupSlam(float windupTime)
    {
        Set(anim: Anims.Slam, speed: SLAM_WINDUP / windupTime);
    }
    public void WindupBigSlam(float windupTime)
    {
        Set(anim: Anims.SlamBig, speed: BIGSLAM_WINDUP / windupTime);
    }
    public void SetAngle(Angle angle)
    {
        Set(angle: angle);
    }
    public void WindDown()
    {
        Set(anim: Anims.Idle);
    }
    public void GetHit()
    {
        // Speed is reset first so Hit plays at 1 whatever attack was running; IdleAfter then
        // returns to Idle.
        state.speed = 1;
        Set(anim: Anims.Hit);
    }
    public void EndBigSlam()
    {
        Set(anim: Anims.SlamBig, frame: 161);
    }
    public void FinalBlow()
    {
        Set(anim: Anims.Die);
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
    public struct BossfightAnimData : RootAnimator.IAnimState<BossfightAnimData>
    {
        /// <summary>
        /// Truncates the float counter, so 2.7 gives frame 2.
        /// </summary>
        public int Frame { get { return (int)frame; } }
        public BossfightController boss;
        public float frame;
        public float speed;
        public Angle angle;
        public Vector2 Pivot { get { return Vector2.zero; } }
        /// <summary>
        /// Raised to (0, 15) once Slam or SlamBig pass their windup frames and throughout Die,
        /// otherwise (0, -42).
        /// </summary>
        public Vector2 Offset { get { return boss.animator.CurrentAnim == Anims.Slam && frame > SLAM_WINDUP || boss.animator.CurrentAnim == Anims.SlamBig && frame > BIGSLAM_WINDUP || boss.animator.CurrentAnim == Anims.Die ? new Vector2(0, 15) : new Vector2(0, -42); } }
        public Quaternion Rotation
        {
            get
            {
                switch (boss.animator.CurrentAnim)
                {
                    case Anims.Spawn:
                    case Anims.SpawnFast:
                    case Anims.ClapA:
                    case Anims.ClapB:
                    case Anims.BeamA:
                    case Anims.ArrowA:
                    case Anims.Hit:
                        // Tilts against horizontal velocity: a velocity.x of 10 gives -20 degrees,
                        // while 30 gives -60, clamped to -45.
                        return Quaternion.Euler(0, 0, (float)Calc.Clamp(boss.Velocity.x * -2, -45, 45));
                    default:
                        return Quaternion.identity;
                }
            }
        }
        /// <summary>
        /// Default advance of one frame per step.
        /// </summary>
        public BossfightAnimData DefaultFunc()
        {
            return this + 1;
        }
        /// <summary>
        /// The struct is passed by value, so these operators change and return a copy and leave the
        /// caller's value alone.
        /// </summary>
        public static BossfightAnimData operator +(BossfightAnimData left, float right)
        {
            left.frame += right;
            return left;
        }
        public static BossfightAnimData operator %(BossfightAnimData left, float right)
        {
            left.frame %= right;
            return left;
        }
    }
}

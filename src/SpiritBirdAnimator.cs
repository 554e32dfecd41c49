/*
 * Bird animator that picks one of six animations, and a horizontal flip, from the parent
 * Collectibird's velocity. Every animation runs GenericUpdate. It advances the frame faster at
 * higher speed and wraps it by the frame count. It then chooses the animation again on each update
 * while keeping the current frame number.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class SpiritBirdAnimator : BaseAnimator<SpiritBirdAnimator.Anims, SpiritBirdAnimator.AnimData, SpiritBirdAnimator.AnimsComparer>
{
    public enum Anims
    {
        Hover, Forward, Up, Down, Ascend, Descend
    }
    
    public struct AnimData : RootAnimator.IAnimState<AnimData>
    {
        public float frame;

        public Collectibird parent;

        /// <summary>
        /// Truncates the fractional frame, so 3.9 gives 3.
        /// </summary>
        public int Frame => (int)frame;

        public Quaternion Rotation => Quaternion.identity;
        public Vector2 Pivot => Vector2.zero;
        public Vector2 Offset => Vector2.zero;

        /// <summary>
        /// Advances one frame per call.
        /// </summary>
        public AnimData DefaultFunc()
        {
            return this + 1;
        }
        
        /// <summary>
        /// Works on a copy, because the struct is passed by value, and returns that copy.
        /// </summary>
        public static AnimData operator +(AnimData left, float right)
        {
            left.frame += right;
            return left;
        }
        
        public static AnimData operator %(AnimData left, float right)
        {
            left.frame %= right;
            return left;
        }
    }
    
    public struct AnimsComparer : IEqualityComparer<Anims>
    {
        public bool Equals(Anims x, Anims y)
        {
            return x == y;
        }

        public int GetHashCode(Anims obj)
        {
            // Hash of the enum's integer value.
            return ((int)obj).GetHashCode();
        }
    }
    
    protected override Behaviors BuildBehaviors()
    {
        Behaviors behaviors = new Behaviors();
        behaviors.Add(Anims.Hover, GenericUpdate);
        behaviors.Add(Anims.Forward, GenericUpdate);
        behaviors.Add(Anims.Up, GenericUpdate);
        behaviors.Add(Anims.Down, GenericUpdate);
        behaviors.Add(Anims.Ascend, GenericUpdate);
        behaviors.Add(Anims.Descend, GenericUpdate);
        return behaviors;
    }

    protected override void OnAwake()
    {
        Set(Anims.Hover, state);
    }

    void GenericUpdate()
    {
        Coord vel = state.parent.Velocity;
        // The frame step grows with speed; at speed 8 the frame advances 3 per call.
        float extraSpeed = 1 + (float)vel.Length * 0.25f;
        state = (state + extraSpeed) % Frames;
        // Below speed 5 the bird hovers. The flip changes only when |x| exceeds 2, and is true
        // when moving right; otherwise the previous flip is kept.
        if(vel.Length < 5)
        {
            Set(Anims.Hover, System.Math.Abs(vel.x) > 2 ? (bool?)(vel.x > 0) : null);
            return;
        }
        // Velocity angle in degrees is rounded to the nearest 45-degree sector, e.g. 100 degrees
        // gives 2 (Up). Near 180 degrees the sector is 4 or -4, both flying left.
        int sector = (int)System.Math.Round((double)new Angle(vel) / 45);
        // The flip is true for the rightward sectors 0 and ±1, and false for the leftward sectors
        // ±3 and ±4 and for straight up or down.
        switch(sector)
        {
            case 0 :
                Set(Anims.Forward, true);
                break;
            case 1 :
                Set(Anims.Ascend, true);
                break;
            case 2 :
                Set(Anims.Up, false);
                break;
            case 3 :
                Set(Anims.Ascend, false);
                break;
            case -1 :
                Set(Anims.Descend, true);
                break;
            case -2 :
                Set(Anims.Down, false);
                break;
            case -3 :
                Set(Anims.Descend, false);
                break;
            case 4 :
            case -4 :
                Set(Anims.Forward, false);
                break;
        }
    }

    void Set(Anims anim, bool? flip = null)
    {
        // Passing the current state keeps the frame number when the animation changes.
        Set(anim, state);
        if(flip.HasValue)
        {
            SetFlip(flip.Value);
        }
    }

    protected override void Update()
    {
        base.Update();
    }
}

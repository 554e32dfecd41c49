/*
 * Totem animator that chooses its animation from the FightReceptacle two levels up. The last
 * character of that object's name picks King, Forest, Water or Flying, and without a receptacle
 * the totem shows Quill. Every animation just loops its frames, one per physics step; Caged and
 * Usurper are never chosen in this class.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TotemAnimator : BaseAnimator<TotemAnimator.Anims, RootAnimator.FloatState, TotemAnimator.AnimsComparer>
{
    public enum Anims
    {
        Caged, Forest, Water, Flying, King, Quill, Usurper
    }
    
    public struct AnimsComparer : IEqualityComparer<Anims>
    {
        public bool Equals(Anims x, Anims y)
        {
            return x == y;
        }

        public int GetHashCode(Anims obj)
        {
            return ((int)obj).GetHashCode();
        }
    }

    protected override void OnStart()
    {
        FightReceptacle receptacle = null;
        // Guards the grandparent lookup when the totem sits at the root or only one level down.
        if(transform.parent != null && transform.parent.parent != null)
        {
            receptacle = transform.parent.parent.GetComponent<FightReceptacle>();
        }
        if(receptacle != null)
        {
            // int.Parse throws if the last character is not a digit, and digits other than 1 to 4
            // keep Quill. A name ending in 3 gives Water.
            switch(int.Parse(receptacle.name.Substring(receptacle.name.Length - 1, 1), System.Globalization.NumberStyles.Integer))
            {
                case 1 :
                    Set(Anims.King, new RootAnimator.FloatState(0));
                    break;
                case 2 :
                    Set(Anims.Forest, new RootAnimator.FloatState(0));
                    break;
                case 3 :
                    Set(Anims.Water, new RootAnimator.FloatState(0));
                    break;
                case 4 :
                    Set(Anims.Flying, new RootAnimator.FloatState(0));
                    break;
            }
        }
        else
        {
            Set(Anims.Quill, new RootAnimator.FloatState(0));
        }
    }

    protected override void OnAwake()
    {
        // Sets Quill first, so the animator already has an animation when OnStart picks none.
        Set(Anims.Quill, new RootAnimator.FloatState(0));
    }

    protected override Behaviors BuildBehaviors()
    {
        Behaviors behaviors = new Behaviors();
        behaviors.Add(Anims.Caged, Increment);
        behaviors.Add(Anims.Forest, Increment);
        behaviors.Add(Anims.Water, Increment);
        behaviors.Add(Anims.Flying, Increment);
        behaviors.Add(Anims.King, Increment);
        behaviors.Add(Anims.Quill, Increment);
        behaviors.Add(Anims.Usurper, Increment);
        return behaviors;
    }

    void Increment()
    {
        // Wraps to 0 after the last frame; for example, frame 7 of 8 goes to 0.
        state = new RootAnimator.FloatState((CurrentFrame + 1) % Frames);
    }

    protected void FixedUpdate()
    {
        FrameUpdate();
    }
}

/*
 * Animator keyed by animation name, with no per-animation behaviors. Its frames advance through
 * FrameUpdate every 1/30 second rather than on each frame. Names added with AddAnim wait in a
 * queue, and one is started on each Update that finds no current animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StringAnimator : BaseAnimator<string, RootAnimator.FloatState, StringComparer>
{
    protected Queue<string> animQueue = new Queue<string>();
    
    public override void BuildDictionary()
    {
        dict.Clear();
        foreach(var anim in anims)
        {
            // Keys each clip by its name, so Set finds animations by that string.
            dict.Add(anim.name, anim);
        }
    }
    
    protected override Behaviors BuildBehaviors()
    {
        return new Behaviors();
    }

    protected override void OnAwake()
    {
        InvokeRepeating("FrameUpdate", 0, 1.0f / 30);
    }

    protected override void Update()
    {
        if(currentAnim == null && animQueue.Count > 0)
        {
            SetAnimation(animQueue.Dequeue(), 0);
        }
        base.Update();
    }

    public void SetAnimation(string animation, int frame = 0)
    {
        // Unlike SetAnim, this also unpauses the animator.
        Set(animation, new RootAnimator.FloatState(frame));
        TogglePause(false);
    }

    public void SetAnim(string animation)
    {
        Set(animation, new RootAnimator.FloatState(0));
    }

    public void SetAnimFrame(int frame)
    {
        // Changes only the frame; the current animation stays the same.
        state = new RootAnimator.FloatState(frame);
    }
    
    void TogglePause(bool value)
    {
        isAnimationPaused = value;
    }

    public void Pause()
    {
        TogglePause(true);
    }

    public void Unpause()
    {
        TogglePause(false);
    }

    public void AddAnim(string anim)
    {
        animQueue.Enqueue(anim);
    }
}

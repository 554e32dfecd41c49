/*
 * Plays sprite frame lists on a fixed timer. Awake finds or creates a child SpriteRenderer and
 * schedules FrameUpdate every 1/framerate seconds. Each tick advances frame, wraps it or holds it
 * at the end, and draws frames[frame]. SetAnimation swaps the current list, subject to a lock
 * countdown and to a priority that drops to 0 on the last frame. AddAnimation queues lists, and
 * FrameUpdate starts the next one when the current list wraps to frame 0 or, when not looping,
 * reaches its end. SetFrame and Pause let callers show a chosen frame and stop the timer from
 * advancing it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimPlayer : MonoBehaviour
{
    [HideInInspector]
    public bool ready = false;
    public int framerate = 30;
    public AnimationData currentAnim;
    protected int currentPriority;
    protected List<Sprite> frames = new List<Sprite>();

    protected int frame;
    protected int totalFrames;

    protected bool loop = true;
    protected bool paused;
    /// <summary>
    /// Remaining ticks of a LockAnimation; -1 means unlocked, and SetAnimation only runs then.
    /// </summary>
    protected int locked = -1;

    public List<AnimationData> animQueue = new List<AnimationData>();
    public SpriteRenderer sr;

    public virtual void Awake()
    {
        sr = this.GetComponentInChildren<SpriteRenderer>();
        if (!sr)
        {
            sr = new GameObject("Renderer", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            sr.transform.parent = this.transform;
            sr.transform.localPosition = Vector3.zero;
        }
        // framerate is read only here, so editing it later does not change the tick rate; ready
        // tells other components that sr now exists.
        InvokeRepeating("FrameUpdate", 0f, 1f / framerate);
        ready = true;
    }

    public bool Loop { get { return loop; } }
    public int Frame { get { return frame; } }
    public int TotalFrames { get { return totalFrames; } }

    void FrameUpdate()
    {
        if (paused || totalFrames < 1)
        {
            return;
        }

        // The lock counts down one per tick from duration to -1, so LockAnimation(anim, 2) blocks
        // SetAnimation for three ticks.
        if (locked > -1)
        {
            locked--;
        }

        if (loop)
        {
            frame = (frame + 1) % totalFrames;
        }
        else
        {
            frame = Mathf.Min(frame + 1, totalFrames - 1);
        }

        // On the last frame the priority resets, so any later SetAnimation gets through.
        if (frame == totalFrames - 1)
        {
            currentPriority = 0;
        }

        if (animQueue.Count > 0)
        {
            // A looping list swaps right after wrapping to frame 0, and a one-shot swaps once its
            // held last frame is reached; the new list's first sprite is drawn this same tick
            // because the sprite is assigned below.
            if (frame == 0 || (frame == totalFrames - 1 && !loop))
            {
                SetAnimation(animQueue[0], 0, false);
                animQueue.RemoveAt(0);
            }
        }

        sr.sprite = frames[frame];
    }

    public void SetAnimation(AnimationData anim, int priority = 0, bool immediate = false, bool seamless = false)
    {
        if (locked > -1)
        {
            return;
        }
        if (immediate)
        {
            animQueue.Clear();
        }
        // A lower-priority request is ignored unless the current list is on its last frame.
        if (currentPriority > priority)
        {
            if (frame != totalFrames - 1)
            {
                return;
            }
        }
        frames = new List<Sprite>();
        frames = anim.frames;
        totalFrames = frames.Count;
        currentAnim = anim;

        // Only StateAnimation carries a loop flag; other AnimationData keep the previous value of
        // loop.
        if (anim as StateAnimation != null)
        {
            loop = (anim as StateAnimation).loop;
        }
        currentPriority = priority;

        // seamless keeps the current index, so playback continues at the same position in the new
        // list.
        if (!seamless)
        {
            frame = 0;
        }
    }

    public void AddAnimation(AnimationData anim, StateAnimation.Type overrideAnim = StateAnimation.Type.Default)
    {
        if (animQueue.Contains(anim))
        {
            return;
        }

        // When a type is given, the first queued entry of that type (or the first queued entry
        // that is not a StateAnimation) is replaced in place; if nothing matches, anim is not
        // queued.
        if (overrideAnim != StateAnimation.Type.Default)
        {
            int queued = GetQueueOf(overrideAnim);
            if (queued > -1)
            {
                animQueue[queued] = anim;
            }
        }
        else
        {
            animQueue.Add(anim);
        }
    }

    public void LockAnimation(AnimationData anim, int duration)
    {
        // Priority 1 with immediate clears the queue before the lock is set, so the locked list
        // plays with nothing waiting behind it.
        SetAnimation(anim, 1, true);
        locked = duration;
    }

    int GetQueueOf(StateAnimation.Type anim)
    {
        for (int i = 0; i < animQueue.Count; i++)
        {
            StateAnimation sa = animQueue[i] as StateAnimation;
            if (sa == null || sa.animationType == anim)
            {
                return i;
            }
        }

        return -1;
    }
    public void SetFrame(AnimationData anim, int index, bool triggerPause = true)
    {
        if(index > anim.frames.Count - 1)
        {
            return;
        }
        if (!paused)
        {
            if (triggerPause)
            {
                Pause();
            }
        }
        // Only currentAnim, frame and the sprite change here; frames and totalFrames stay as
        // SetAnimation set them, and an index past the end is ignored.
        currentAnim = anim;
        frame = index;
        sr.sprite = anim.frames[frame];
    }

    public void Pause()
    {
        paused = true;
    }

    public void Unpause()
    {
        paused = false;
    }
}

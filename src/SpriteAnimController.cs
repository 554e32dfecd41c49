/*
 * Lets a sprite object pick AnimPlayer animations by name. Start builds the name map, and the
 * first Update after AnimPlayer's Awake starts the starting animation once. Every Update mirrors
 * flipX onto the renderer and steps an optional CloakTrail.
 */
using System.Collections.Generic;
using UnityEngine;
[RequireComponent(typeof(AnimPlayer))]
public class SpriteAnimController : MonoBehaviour
{
    public string startingAnimation;
    public List<AnimationData> animList = new List<AnimationData>();
    Dictionary<string, AnimationData> anims = new Dictionary<string, AnimationData>();
    public bool flipX = false;
    public CloakTrail trail;

    AnimPlayer ap;

    private void Start()
    {
        ap = GetComponent<AnimPlayer>();
        for (int i = 0; i < animList.Count; i++)
        {
            anims.Add(animList[i].name, animList[i]);
            // Each frame sprite is assigned in turn, leaving the child renderer on the last frame
            // of the last list entry.
            for (int f = 0; f < animList[i].frames.Count; f++)
            {
                transform.GetComponentInChildren<SpriteRenderer>().sprite = animList[i].frames[f];
            }
        }
    }
    private void Update()
    {
        if (ap.ready)
        {
            // An empty name falls back to the first list entry, so animList needs at least one
            // item; clearing ready keeps this to a single run.
            if (startingAnimation.Length < 1)
            {
                startingAnimation = animList[0].name;
            }
            SetAnim(startingAnimation);
            ap.ready = false;
        }

        if(trail)
        {
            trail.Step(transform.position, -1f, 1f);
            trail.facingRight = flipX;
        }

        ap.sr.flipX = flipX;
    }

    public void SetAnim(string anim)
    {
        // Shorthand that also clears the queue.
        SetAnim(anim, 0, true);
    }

    public void AddAnim(string anim)
    {
        AddAnim(anim, "");
    }

    public void SetAnimFrame(int frame)
    {
        ap.SetFrame(ap.currentAnim, frame, false);
    }

    public void SetAnim(string anim, int priority = 0, bool clearQueue = false, bool reset = false, bool seamless = false)
    {
        if (ap.currentAnim != anims[anim] || reset)
        {
            ap.SetAnimation(anims[anim], priority, clearQueue, seamless);
        }
    }

    public void AddAnim(string anim, string overrideAnim = "")
    {
        ap.AddAnimation(anims[anim], StateAnimation.Type.Default);
    }

    public bool AnimIs(string anim)
    {
        return ap.currentAnim == anims[anim];
    }

    public bool AnimContains(string anim)
    {
        // Matches by substring of the asset name.
        return ap.currentAnim.name.Contains(anim);
    }

    public void ToggleRenderer(bool on)
    {
        if (!ap || !ap.sr)
        {
            return;
        }
       ap.sr.enabled = on;
    }
}

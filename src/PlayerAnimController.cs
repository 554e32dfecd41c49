/*
 * Drives the player's sprite on top of AnimPlayer. Awake maps the inspector list by name, and
 * FixedUpdate samples player contact, cloaking and facing into fields. Update eases the sprite's
 * rotation toward the contact surface and, while cloaking, shows a direction frame of CloakFast
 * instead. The string methods look animations up by name and forward them to the matching
 * AnimPlayer methods.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class PlayerAnimController : AnimPlayer
{
    Player p;
    public List<StateAnimation> animList = new List<StateAnimation>();
    Dictionary<string, StateAnimation> anims = new Dictionary<string, StateAnimation>();
    [HideInInspector]
    public bool facingRight = true;
    bool onWall;
    bool isCloaking;

    public int dirMod = 0; //whether you're running in the direction you're currently facing, opposite it, or not running.

    public override void Awake()
    {
        base.Awake();
        p = GetComponentInParent<Player>();
        for (int i = 0; i < animList.Count; i++)
        {
            // Dictionary.Add throws on a duplicate name, so names in animList must be unique.
            anims.Add(animList[i].name, animList[i]);
        }
        // Alpha 0 here is what lets the material check in Update run.
        GetComponentInChildren<SpriteRenderer>().color = new Color(0, 0, 0, 0); //start out black
        SetAnim("Idle");
    }

    private void Update()
    {
        if(anims.Count == 0)
        {
            Awake();
        }

        // Color.black and Color.white both have alpha 1, so this block runs on one Update
        // whichever branch it takes, unless alpha is changed elsewhere.
        if (sr.color.a != 1)//checking for material; this should only run at the very beginning!
        {
            if (LayerManager.Manager.PlayerLayer.PolygonParent.childCount >= 1)
            {
                sr.sharedMaterial = LayerManager.Manager.PlayerLayer.PolygonParent.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
                sr.color = Color.white;
            }
            else
            {
                sr.color = Color.black;
            }

        }

        float angle = 0;
        float easeRate = 5;
        // Ground contact tilts to the surface angle at rate 5; a wall while Dashing follows the
        // wall angle at rate 30; other walls ease upright at 15; any other contact, or none, eases
        // upright at 5.
        if (p.Contact.Exists)
        {
            angle = (float)(double)p.Contact.Angle;
            if (p.Contact.GetKind == Vector.Kind.Ground)
            {
                easeRate = 5;
            }
            else if(onWall && AnimIs("Dashing")){
                easeRate = 30;
            }
            else if (onWall)
            {
                easeRate = 15;
                angle = 0;
            }
            else
            {
                angle = 0;
            }
        }
        // t is deltaTime times easeRate, so at 60 frames per second and rate 5 about a twelfth of
        // the remaining turn is closed each frame.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, angle), Time.deltaTime * easeRate);

        if (isCloaking)
        {
            CloakAnimation();
        }
    }

    void CloakAnimation()
    {
        // Velocity direction in 0..360 degrees; frames are 10 degrees apart, and the leftover
        // under 10 becomes the sprite's own tilt. Example: 47 degrees shows frame 4 rotated by 7.
        float angle = (Mathf.Atan2((float)p.Velocity.y, (float)p.Velocity.x) * Mathf.Rad2Deg + 360) % 360;
        int frameIndex = Mathf.FloorToInt(angle / 10);
        // This pauses normal playback and replaces the rotation Update has just set.
        SetFrame(anims["CloakFast"], frameIndex, true);

        float euler = angle % 10f;
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, euler);
    }

    private void FixedUpdate()
    {
        UpdateVars();
    }

    void UpdateVars()
    {
        if (anims.Count == 0)
        {
            Awake();
        }

        // Only Left or Right contacts count as a wall.
        onWall = p.Contact.Exists && (p.Contact.GetKind == Vector.Kind.Right || p.Contact.GetKind == Vector.Kind.Left);

        isCloaking = p.Cloaking && MasterController.GetPlayer().Modules.sceneStart.p_canCloak;

        // Facing is copied while moving sideways; at rest 0 > 0 is false, so it is copied only
        // when the player faces left.
        if ((p.Velocity.x != 0f || p.facingRight == p.Velocity.x > 0)) facingRight = p.facingRight;

        if(p.Velocity.x == 0)
        {
            dirMod = 0;
        }
        else
        {
            // 1 when moving the way the player faces, -1 when moving against it.
            if (p.Velocity.x > 0 == p.facingRight)
            {
                dirMod = 1;
            }
            else
            {
                dirMod = -1;
            }
        }
    }

    public void SetAnim(string anim, int priority = 0, bool immediate = false, bool reset = false, bool seamless = false)
    {
        // An unknown name throws KeyNotFoundException; the current animation restarts only when
        // reset is set.
        if (currentAnim != anims[anim] || reset)
        {
            SetAnimation(anims[anim], priority, immediate, seamless);
        }
    }

    public void AddAnim(string anim, StateAnimation.Type overrideAnim = StateAnimation.Type.Default)
    {
        AddAnimation(anims[anim], overrideAnim);
    }

    public void SetFrame(string anim, int index)
    {
        SetFrame(anims[anim], index);
    }

    public void SetDirectionAnim(string animB, string anim, string animF, StateAnimation.Type overrideAnim = StateAnimation.Type.Default)
    {
        
    }
    
    public void LockAnim(string anim, int d)
    {
        LockAnimation(anims[anim], d);
    }

    public void SetFlip(bool right)//easier method to consolidate spots where I check for this pattern
    {
        sr.flipX = !right;
    }
    public void SetCloakOrdering(bool playerFront)
    {
        if (playerFront)
        {
            sr.sortingOrder = 1;
        }
        else
        {
            sr.sortingOrder = -1;
        }
    }

    public bool AnimIs(string anim)
    {
        // Unity's object check is false for null or destroyed assets.
        if (!currentAnim)
        {
            return false;
        }
        return currentAnim == anims[anim];
    }

    public bool AnimType(StateAnimation.Type animType)
    {
        if (!currentAnim)
        {
            return false;
        }
        if (currentAnim as StateAnimation == null)
        {
            return false;
        }
        bool result = (currentAnim as StateAnimation).animationType == animType;
        if (!Loop)
        {
            if (result)
            {
                result = Frame < TotalFrames;
            }
        }

        return result;
    }
}

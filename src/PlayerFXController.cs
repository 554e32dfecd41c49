/*
 * Spawns the player's visual effects: a cloak trail that follows a point set by the animation, and
 * short-lived particles for landing, dashing, jumping, losing and regaining the cloak. Setup must
 * run first. It fills any unassigned prefab from Resources, creates the SpawnedFX parent and the
 * trail, and starts the spawn list. Every particle goes through SpawnBasic, which parents it,
 * gives it a velocity and records it in the list that Clear destroys. Each public effect method
 * except TrailStep and Clear returns without spawning while the player is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerFXController : PlayerModule
{
    [HideInInspector]
    public CloakTrail cloakTrail;
    /// <summary>
    /// Handed to each spawned particle's TabulateSelf through SetList as well as filled here.
    /// </summary>
    private List<GameObject> spawnList;
    public GameObject trailPrefab;
    public GameObject particlePrefab;
    public GameObject landPrefab;
    public GameObject burstPrefab;
    public GameObject dashPrefab;
    public GameObject dirtPrefab;
    public GameObject jumpPrefab;
    public GameObject antiBurstPrefab;
    private GameObject fxParent;
    [HideInInspector]
    public Transform overrideFollow;

    /// <summary>
    /// Both read through to the player, so each call sees its current contact and hitbox.
    /// </summary>
    private Vector Contact { get { return player.Contact; } }
    private IShape Hitbox { get { return player.Hitbox; } }

    public override void Setup()
    {
        Load(ref trailPrefab, "FX/CloakTrail");
        Load(ref particlePrefab, "FX/FlowParticle");
        Load(ref landPrefab, "FX/FlowLand");
        Load(ref burstPrefab, "FX/BurstParticle");
        Load(ref antiBurstPrefab, "FX/AntiBurstParticle");
        Load(ref dashPrefab, "FX/DashParticle");
        Load(ref dirtPrefab, "DirtDash");
        Load(ref jumpPrefab, "FX/JumpParticle");
        fxParent = new GameObject("SpawnedFX");
        cloakTrail = Instantiate(trailPrefab, fxParent.transform).GetComponent<CloakTrail>();
        // Start is called directly, so the trail is set up at once rather than on Unity's later
        // Start call.
        cloakTrail.Start();
        spawnList = new List<GameObject>();
    }
    void Load(ref GameObject destination, string name)
    {
        if(destination == null)
            destination = Resources.Load<GameObject>(name);
    }
    GameObject SpawnBasic(GameObject prefab, Vector3 position, Vector3 velocity)
    {
        // The prefab must carry ParticleVelocity and TabulateSelf, since both are fetched without
        // null checks.
        var result = Instantiate(prefab, position, Quaternion.identity, fxParent.transform);
        result.GetComponent<ParticleVelocity>().velocity = velocity;
        result.GetComponent<TabulateSelf>().SetList(spawnList);
        spawnList.Add(result);
        return result;
    }
    void SpawnLand(Vector3 position, Vector3 velocity, bool flip)
    {
        var result = SpawnBasic(landPrefab, position, velocity);
        result.SetActive(true);
        // Negating both the turn rate and the trail angle mirrors the particle's curl for
        // particles sent the other way.
        if (flip)
        {
            result.GetComponent<ParticleVelocity>().rotate *= -1;
            result.GetComponent<FlowTrail>().angle *= -1;
        }
        result.GetComponent<FlowTrail>().Step();
    }
    GameObject SpawnDash(Vector3 position, Vector3 velocity, bool flip)
    {
        var result = SpawnBasic(dashPrefab, position, velocity);
        result.SetActive(true);
        if (flip)
        {
            result.GetComponent<ParticleVelocity>().rotate *= -1;
            result.GetComponent<FlowTrail>().angle *= -1;
        }
        result.GetComponent<FlowTrail>().Step();
        return result;
    }
    void SpawnBurst(Vector3 position, Vector3 velocity, bool random = true)
    {
        var result = SpawnBasic(burstPrefab, position, velocity);
        result.SetActive(true);
        if(random)
            result.GetComponent<FlowTwirl>().vel *= (Random.value > 0.5f ? -1 : 1) * (Random.value * 0.4 + 0.6);
    }
    void SpawnAntiBurst(Vector3 position, Vector3 velocity, bool random = true)
    {
        var result = SpawnBasic(antiBurstPrefab, position, velocity);
        result.SetActive(true);
        if (random)
            result.GetComponent<FlowTwirl>().vel *= (Random.value > 0.5f ? -1 : 1) * (Random.value * 0.4 + 0.6);
    }

    public void TrailStep(float multiplier = -1, float sputter = -1)
    {
        if (cloakTrail != null)
        {
            // Alpha is set back to 0.55 on every step, before either follow branch runs.
            cloakTrail.alpha = 0.55f;
            if (overrideFollow == null)
            {
                // Without an override, the trail follows the current frame's cloak point. The
                // point is mirrored in x when the sprite is flipped and turned into world space by
                // the renderer's transform. It is then moved from the player's transform position
                // to its logical Position.
                var anim = player.Modules.anim.CurrentAnimData as PlayerAnimation;
                Vector3 cloakPoint = Vector3.zero;
                // When the current animation is not a PlayerAnimation, the point stays at zero,
                // which is the renderer's origin.
                if(anim != null)
                    cloakPoint = (Vector2)anim.cloakPoint[player.Modules.anim.CurrentFrame];
                if (player.Modules.anim.Renderer.flipX)
                    cloakPoint = new Vector3(-cloakPoint.x, cloakPoint.y);
                cloakTrail.Step(player.Modules.anim.Renderer.transform.TransformPoint(cloakPoint) - player.transform.position + (Vector3)(Vector2)player.Position, multiplier: multiplier, sputter: sputter);
                cloakTrail.facingRight = player.facingRight;
            }
            else
                cloakTrail.Step(overrideFollow.position, multiplier: multiplier, sputter: sputter);
        }
    }
    public GameObject DashFX(double finalSpeed, Vector contact, double intent, IShape hitbox = null)
    {
        if (player.Hidden)
            return null;
        if (hitbox == null)
            hitbox = Hitbox;
        // The spawn starts at the hitbox point on the contact. It moves 32 units along the contact
        // times intent, and for Left or Right contacts a further -64 times intent. With intent 1,
        // a Left contact nets 32 - 64 = -32 units along the contact, while other kinds give +32.
        Coord hbPos = contact.Position(hitbox.PositionOnVector(contact));
        Coord fadeout = contact.Normalized * intent;
        Coord change = contact.Normalized * (((contact.GetKind == Vector.Kind.Left || contact.GetKind == Vector.Kind.Right) ? -intent * 64 : 0));
        Coord normal = contact.Normalized.TurnLeft;
        // The velocity runs 8 units against intent plus 2 along the left-hand normal; positive
        // intent flips the curl.
        return SpawnDash((Vector2)(hbPos + fadeout * 32 + change), (Vector2)(-fadeout * 8 + normal * 2), intent > 0);
    }
    public void LandFX()
    {
        if (player.Hidden)
            return;
        Coord hbPos = Contact.Position(Hitbox.PositionOnVector(Contact));
        // Four pairs leave the contact point in opposite directions. Pair i moves at 32 minus (4
        // to 8) times i, so pair 0 moves at 32 and pair 3 at 8 to 20. Each adds a random Angle
        // term whose range grows with i, and the second particle of each pair is flipped.
        for (int i = 0; i < 4; i++)
        {
            SpawnLand((Vector2)hbPos, (Vector2)(Contact.Normalized * (32f - ((4f + Random.value * 4f) * i)) + new Angle(Random.value * 8d * i)), false);
            SpawnLand((Vector2)hbPos, (Vector2)(-Contact.Normalized * (32f - ((4f + Random.value * 4f) * i)) + new Angle(-Random.value * 8d * i)), true);
        }
    }
    public void EndCloakFX(Coord? position = null, Coord? velocity = null)
    {
        if (player.Hidden)
            return;
        if (position == null)
            position = player.Position;
        if (velocity == null)
            velocity = player.Velocity;
        // Ten bursts are spaced 36 degrees apart; each moves outward at 16 units with the player's
        // velocity subtracted.
        for (int n = 10, i = 0; i < n; i++)
        {
            SpawnBurst((Vector2)position.Value, Quaternion.Euler(0, 0, (360f / n) * i) * Vector3.up * 16 - (Vector3)(Vector2)velocity.Value);
        }
    }
    public void RegainCloakFX()
    {
        if (player.Hidden)
            return;
        // Two anti-burst particles start 64 units from the player, on opposite sides at a random
        // angle. Each moves at 32 units, turned 90 degrees from its offset, so both circle the
        // same way; random spin is off.
        int n = 2;
        Vector2 vec;
        float offset = Random.value * 360;
        for (int i = 0; i < n; i++)
        {
            vec = (Quaternion.Euler(0, 0, offset + (360f / n) * i) * Vector3.up);
            SpawnAntiBurst((Vector2)player.Position + vec * 64, Quaternion.Euler(0, 0, 90) * (Vector3)vec * 32, false);
        }
    }
    public void JumpFX(Vector3 velocity, Vector contact)
    {
        if (player.Hidden)
            return;
        // Starts 64 units back from the contact point against the jump direction and moves forward
        // at 48 units.
        Coord hbPos = contact.Position(Hitbox.PositionOnVector(contact)) - (Coord)(velocity.normalized * 64);
        SpawnBasic(jumpPrefab, (Vector2)hbPos, velocity.normalized * 48).GetComponent<FlowTrail>().Step();
    }
    public void Clear()
    {
        FlowShaderProcessor.ClearAllFlowLayers();
        // Destroying works from a copy, so the shared list itself is not walked while objects are
        // destroyed.
        List<GameObject> removal = new List<GameObject>(spawnList);
        foreach (GameObject go in removal)
        {
            Destroy(go);
        }

        cloakTrail.Clear();
    }
}

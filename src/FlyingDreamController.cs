/*
 * Runs a dream in which four flying copies circle the arena, and the player catches each one by
 * coming within 32 units of it. The copies share the base-class clamps and airborne behaviour with
 * the player. Each catch calls LightningBolt, which picks a sound and a music layer by how many
 * copies remain and triggers a colour change. When none remain, falling starts: the player sinks,
 * the fader darkens, rubble spawns more often, and after a fixed count the end point advances.
 * Rubble falls 4 units per step throughout, and MakeRubble recycles a piece that has left the
 * bottom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class FlyingDreamController : DreamController
{
    public AnimationData flyingAnim;
    public AnimationData flyingSlow;
    public GameObject flyingPrefab;
    public List<Sprite> rubbleSprites;
    public AudioClip setup1, setup2, layer1, layer2, layer3, kill1, kill2, kill3, kill4, finalTrigger;
    public Image fader;

    const int copyCount = 4;

    class Copy : IAppliable
    {
        SpriteRenderer renderer;
        FlowTrail trail;

        public bool stolen = false;

        public Coord Position { get; set; }
        public Coord Velocity { get; set; }
        public Coord Gravity => new Coord(0, -0.4);

        public void Make(FlyingDreamController dream)
        {
            var copyObj = Instantiate(dream.flyingPrefab);
            renderer = copyObj.GetComponent<SpriteRenderer>();
            trail = copyObj.GetComponentInChildren<FlowTrail>();
            // The copy shares the player renderer's material and is drawn at half scale.
            renderer.sharedMaterial = dream.player.Modules.anim.Renderer.sharedMaterial;

            renderer.transform.localScale = Vector3.one * 0.5f;
        }

        public void Update(FlyingDreamController dream)
        {
            // Stolen copies stop moving once they pass the grid's Dimensions on either axis, so
            // they stay where they left off.
            if (!this.stolen || (this.Position.Abs.x < dream.GridHitbox.Dimensions.x && this.Position.Abs.y < dream.GridHitbox.Dimensions.y))
            {
                Velocity += Gravity;
                Position += Velocity;
                renderer.transform.position = this.Position.V3;

                if (!this.stolen)
                {
                    // The velocity's angle picks one of 72 frames of 5 degrees each, with 360 as a
                    // full turn. Adding 72 before the modulo wraps negative angles, so −90 gives
                    // frame 54 and 45 gives frame 9.
                    renderer.sprite = dream.flyingAnim.frames[(int)((((double)new Angle(Velocity) * 72 / 360) + 72) % 72)];
                }
                else
                {
                    renderer.sprite = dream.flyingSlow.frames[(int)((((double)new Angle(Velocity) * 72 / 360) + 72) % 72)];
                }
                trail.Step();
            }
        }

        public void Steal(FlyingDreamController dream)
        {
            // The stolen flag makes the cloak effect and LightningBolt fire only once per copy.
            if (!stolen)
            {
                stolen = true;
                trail.gameObject.SetActive(false);
                dream.player.Modules.fx.EndCloakFX(this.Position, this.Velocity);
                dream.LightningBolt();
            }
        }
    }

    List<Copy> copies;
    List<SpriteRenderer> rubble;

    /// <summary>
    /// lightning counts down from 20 after each catch. falling stays 0 until all copies are caught,
    /// then counts steps toward the end.
    /// </summary>
    int lightning = -1;
    int falling = 0;

    protected override void OnStart()
    {
        base.OnStart();

        if (NO_MUSIC)
        {
            setup1 = setup2 = layer1 = layer2 = layer3 = kill1 = kill2 = kill3 = kill4 = null;
        }

        this.copies = new List<Copy>();
        for (int i = 0; i < copyCount; i++)
        {
            Copy c = new Copy();
            c.Make(this);
            // Copies start 400 units out at 45, 135, 225 and 315 degrees, each moving at speed 6
            // in the direction 90 degrees further round.
            c.Position = new Coord(new Angle(i * 90.0 + 45), 400);
            c.Velocity = new Coord(new Angle(i * 90.0 + 135), 6);
            copies.Add(c);
        }
        rubble = new List<SpriteRenderer>();
        StartAudio();
    }

    void LightningBolt()
    {
        // Runs after the caught copy is marked stolen, so the first catch sees 3 and the last sees
        // 0. The last catch starts the final trigger and requests every loop again, with the first
        // two volume arguments reversed from the calls that started or raised them.
        switch (copies.Where(x => !x.stolen).Count())
        {
            case 3:
                AudioPool.PlayOneShot(kill1, 1, 1);
                AudioPool.PlayLoop(layer1, "Layer1", 0.01f, 1, 1);
                break;
            case 2:
                AudioPool.PlayOneShot(kill2, 1, 1);
                AudioPool.PlayLoop(layer2, "Layer2", 0.01f, 1, 1);
                break;
            case 1:
                AudioPool.PlayOneShot(kill3, 1, 1);
                AudioPool.PlayLoop(layer3, "Layer3", 0.01f, 1, 1);
                break;
            case 0:
                AudioPool.PlayOneShot(kill4, 1, 1);
                AudioPool.PlayLoop(finalTrigger, "Trigger", 1, 0, 15, false);
                AudioPool.PlayLoop(setup1, "Setup1", 1, 0.01f, 15);
                AudioPool.PlayLoop(setup2, "Setup2", 1, 0.01f, 15);
                AudioPool.PlayLoop(layer1, "Layer1", 1, 0.01f, 15);
                AudioPool.PlayLoop(layer2, "Layer2", 1, 0.01f, 15);
                AudioPool.PlayLoop(layer3, "Layer3", 1, 0.01f, 15);
                break;
        }
        ColorChangeManager.instance.ActivateWithTimer(3, 10);
        lightning = 20;
    }

    void LightningUpdate()
    {
        lightning--;
        // A second colour change fires 20 steps after a catch, unless falling has begun.
        if (lightning == 0 && falling == 0)
        {
            ColorChangeManager.instance.ActivateWithTimer(1, 10);
        }
    }
    void StartAudio()
    {
        AudioPool.PlayLoop(setup1, "Setup1", 0.01f, 1, 1);
        AudioPool.PlayLoop(setup2, "Setup2", 0.01f, 1, 1);
        AudioPool.PlayLoop(layer1, "Layer1", 0.01f, 0.01f, 1);
        AudioPool.PlayLoop(layer2, "Layer2", 0.01f, 0.01f, 1);
        AudioPool.PlayLoop(layer3, "Layer3", 0.01f, 0.01f, 1);
    }

    protected override void OnFixedUpdate()
    {
        // While falling, the vertical clamp and airborne behaviour are skipped so the player can
        // sink.
        if (falling == 0)
        {
            ApplyVerticalClamp(player);
        }
        ApplyHorizontalClamp(player);
        if (falling == 0)
        {
            ApplyAirborneBehavior(player, 0.25);
        }

        // A copy caught during this loop was still free when it was checked, so falling begins on
        // the step after the last catch.
        bool end = true;
        LightningUpdate();
        foreach (var c in copies)
        {
            if (!c.stolen)
            {
                ApplyVerticalClamp(c);
                ApplyHorizontalClamp(c);
                ApplyAirborneBehavior(c, 0.25);
                // Free copies keep moving sideways: at zero x speed they are pushed 0.1 toward x =
                // 0, and below speed 6 they gain 0.1 in their current direction.
                if (c.Velocity.x == 0)
                {
                    c.Velocity += new Coord(-Math.Sign(c.Position.x) * 0.1, 0);
                }
                else if (Math.Abs(c.Velocity.x) < 6)
                {
                    c.Velocity += new Coord(Math.Sign(c.Velocity.x) * 0.1, 0);
                }
                end = false;
            }
            else
            {
                // Cancels three quarters of gravity, so after Update adds the full 0.4 a stolen
                // copy's velocity drops by only 0.1 per step.
                c.Velocity += c.Gravity * -0.75;
            }
            c.Update(this);
            if ((c.Position - player.Position).Length < 32)
            {
                c.Steal(this);
            }
        }
        foreach (var r in rubble)
        {
            r.transform.position += new Vector3(0, -4);
        }

        if (end && falling == 0)
        {
            falling = 1;
            ColorChangeManager.instance.ActivateWithTimer(2, 1);
        }
        if (falling > 0)
        {
            fader.color = fader.color.LinearLerp(Color.black, 0.002f);
            // Roughly one rubble piece every five steps while falling, against about one in 120
            // before.
            if (UnityEngine.Random.value * 5 < 1)
            {
                MakeRubble();
            }
            falling++;
            // falling reaches 800 after 799 falling steps, which is when the end point advances.
            if (falling == 800)
            {
                this.end.GoToNext(-1);
            }
            // The player keeps a quarter of its gravity, loses 1% of its speed per step, and is
            // held at the bottom edge.
            player.Velocity += player.Gravity * -0.75;
            player.Velocity *= 0.99;
            if (player.Position.y < -GridHitbox.Dimensions.y)
            {
                player.Position = new Coord(player.Position.x, -GridHitbox.Dimensions.y);
                player.Velocity = Coord.Zero;
            }
        }
        else
        {
            if (UnityEngine.Random.value * 120 < 1)
            {
                MakeRubble();
            }
        }
    }

    void MakeRubble()
    {
        // Each call destroys at most one piece that has dropped below the bottom edge before
        // adding a new one.
        SpriteRenderer rend = null;
        foreach (var piece in this.rubble)
        {
            if (piece.transform.position.y < -GridHitbox.Dimensions.y)
            {
                rend = piece;
                break;
            }
        }
        if (rend != null)
        {
            this.rubble.Remove(rend);
            GameObject.Destroy(rend.gameObject);
        }
        // Random.value can return 1, which would index one past the end of the list, so the index
        // is held to the last sprite.
        rend = Utils.MakeSpriteGameObject(rubbleSprites[Mathf.Min((int)(rubbleSprites.Count * UnityEngine.Random.value), rubbleSprites.Count - 1)]);
        rend.sharedMaterial = LayerManager.Manager.PlayerLayer.Material;
        // New rubble starts at a random x between the grid's A and B edges, at height
        // Dimensions.y, with a random rotation.
        rend.transform.position = new Vector3((float)Calc.Lerp(UnityEngine.Random.value, GridHitbox.A.x, GridHitbox.B.x), (float)(GridHitbox.Dimensions.y * 1));
        rend.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.value * 360);
        this.rubble.Add(rend);
    }
}

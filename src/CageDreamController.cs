/*
 * Runs a dream scene in which the player is eventually held inside a shrinking circular cage. Each
 * fixed step applies the base-class clamps and airborne movement, shows the text panel that
 * matches an odd Stage value, and fades the tutorial sprites in or out. When Stage reaches 7 the
 * cage starts: the ring shrinks every step and ApplyCageBehavior holds the airborne player inside
 * its radius. Once the ring is small, the fader darkens toward black and the end point advances
 * once.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CageDreamController : DreamController
{
    /// <summary>
    /// Set from outside this class; odd values 1, 3 and 5 select texts 0, 1 and 2, and any value of
    /// 7 or more starts the cage.
    /// </summary>
    public int Stage { get; set; } = 0;

    bool started;
    public bool ended;
    /// <summary>
    /// Starts at 2500 and loses 3.1 per fixed step once the cage starts, never dropping below 1, so
    /// it passes under 100 after about 775 steps.
    /// </summary>
    double cageRadius = 2500, radiusStart = 2500;
    bool jumped;
    /// <summary>
    /// Reads the alpha of the first tutorial sprite only but writes the colour to all of them, so
    /// tutorials needs at least one entry.
    /// </summary>
    Color TutorialColor
    {
        get => tutorials[0].color;
        set
        {
            foreach (var tut in tutorials)
            {
                tut.color = value;
            }
        }
    }
    /// <summary>
    /// idleTime counts fixed steps while the cage has not started; after 500 of them a grounded
    /// player sees the tutorials fade in.
    /// </summary>
    double idleTime = 0, idleTimer = 500;

    SpriteRenderer ringVisual;
    SpriteRenderer[] tutorials;

    public NineSliceTextFitter[] texts;
    public Image fader;
    public AudioClip setup, trigger1, trigger2;
    protected override void OnStart()
    {
        base.OnStart();
        this.ringVisual = this.transform.GetChild(0).Find("CageRing").GetComponent<SpriteRenderer>();
        this.tutorials = GetComponentsInChildren<PeripheralToggle>(true).Select(x => x.GetComponentInChildren<SpriteRenderer>(true)).ToArray();
        this.TutorialColor = TutorialColor.NewAlpha(0f);
        started = false;
        ended = false;
        if (NO_MUSIC)
        {
            setup = trigger1 = trigger2 = null;
            foreach (var text in texts)
            {
                text.GetComponent<Image>().enabled = false;
                text.transform.GetChild(0).GetComponent<Text>().enabled = false;
            }
        }
        AudioPool.PlayLoop(setup, "Music", 0.01f, 1, 2);
        foreach (var cageText in texts)
        {
            cageText.Color = new Color(1, 1, 1, 0);
        }
    }

    /// <summary>
    /// Splits velocity into a radial part along the offset from the grid centre and a sideways
    /// part. Outward radial speed is capped at a tenth of the remaining gap minus the extra
    /// distance the sideways motion adds, and inward speed is left alone. For radius 2500, distance
    /// 2400 and sideways speed 300: the gap gives 10 and sqrt(2400²+300²)−2400 ≈ 18.7, so radial
    /// speed becomes at most −8.7, pulling the player inward. Sideways speed is capped at a tenth
    /// of the radius, and the position is pulled back onto the circle.
    /// </summary>
    public void ApplyCageBehavior(Player other)
    {
        Coord displace = other.Position - GridHitbox.Center;
        Coord posVel = other.Velocity.Project(displace);
        Coord backVel = other.Velocity.Project(displace.TurnRight);
        posVel = displace.NormOrZero * Math.Min(posVel.Dot(displace.NormOrZero), (cageRadius - displace.Length) * 0.1 - (Math.Sqrt(displace.LengthSqr + backVel.LengthSqr) - displace.Length));
        backVel = backVel.NormOrZero * Math.Min(backVel.Length, cageRadius * 0.1);
        other.Velocity = posVel + backVel;
        other.Position = GridHitbox.Center + displace.NormOrZero * Math.Min(displace.Length, cageRadius);
    }

    protected override void OnFixedUpdate()
    {
        if (!player.Grounded)
        {
            if (!jumped)
            {
                jumped = true;
                AudioPool.PlayLoop(trigger1, "Trigger", 0.01f, 1, 2);
            }
            player.Velocity *= 0.98;
            ApplyVerticalClamp(player);
            ApplyHorizontalClamp(player);
            ApplyAirborneBehavior(player, 0.25);
            // Hysteresis: while border is 0.35 it flips to −0.35 when the player drops below
            // centre − 0.35·height. It returns to 0.35 only once the player rises above centre +
            // 0.35·height.
            if (player.Position.y < GridHitbox.Center.y - GridHitbox.Dimensions.y * border)
            {
                border = -0.35;
            }
            else
            {
                border = 0.35;
            }
            if (started)
            {
                ApplyCageBehavior(player);
            }
        }
        else if (player.Contact.GetKind != Vector.Kind.Ground)
        {
            ApplyVerticalClamp(player);
            ApplyHorizontalClamp(player);
            ApplyAirborneBehavior(player, 0.25, player.Gravity.Project(player.Contact.Nonzero));
        }

        for (int i = 0; i < texts.Length; i++)
        {
            // Only the text where i*2+1 equals Stage fades in, text 0 through ColorSlower and the
            // others through ColorSlow; every other text fades out.
            if (i * 2 + 1 == Stage)
            {
                if (i == 0)
                {
                    texts[i].ColorSlower = new Color(1f, 1f, 1f, 1f);
                }
                else
                {
                    texts[i].ColorSlow = new Color(1f, 1f, 1f, 1f);
                }
            }
            else
            {
                texts[i].ColorSlow = new Color(1f, 1f, 1f, 0f);
            }
        }

        if (started)
        {
            ringVisual.gameObject.SetActive(true);

            cageRadius = Math.Max(1, cageRadius - 3.1);
            // At radius 2500 the scale is 2500·650/1600+16 ≈ 1031.6; at radius 1 it is about 16.4.
            ringVisual.transform.localScale = Vector3.one * ((float)cageRadius * 650f / 1600f + 16);
            TutorialColor = TutorialColor.NewAlpha(Mathf.Clamp01(TutorialColor.a - 0.01f));

            if (cageRadius < 100)
            {
                fader.color = fader.color.LinearLerp(Color.black, 0.05f);
                if (fader.color.a == 1 && !ended)
                {
                    ended = true;
                    end.GoToNext(120);
                }
            }
        }
        else
        {
            ringVisual.gameObject.SetActive(false);
            idleTime++;
            if (idleTime >= idleTimer && player.Grounded)
            {
                TutorialColor = TutorialColor.NewAlpha(Mathf.Clamp01(TutorialColor.a + 0.02f));
            }
            else
            {
                TutorialColor = TutorialColor.NewAlpha(Mathf.Clamp01(TutorialColor.a - 0.01f));
            }
        }

        // Runs once: trigger2 plays, and both loops are requested again with their first two
        // volume arguments swapped from their earlier calls.
        if (Stage >= 7 && !started)
        {
            AudioPool.PlayOneShot(trigger2, 1, 1);
            AudioPool.PlayLoop(setup, "Music", 1, 0.01f, 12);
            AudioPool.PlayLoop(trigger1, "Trigger", 1, 0.01f, 12);
            started = true;
        }
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        BoxObject.GizmoColor = Color.black;
        Gizmos.DrawWireSphere(transform.position, (float)cageRadius);
    }
}

/*
 * Camera zones are stitched boxes that steer the camera while the player is inside one, or inside
 * the joining area between a zone and a stitched neighbour. CollideAction is given one zone or
 * null per call and advances a warmup value that lives in two shared static modifiers. Warmup
 * climbs from 0 to 1 while the same zone stays active, and it runs from -1 back up to 0 after the
 * player leaves. The pre-modifier uses warmup to pull the followed position toward the zone's
 * panned point and to ease back afterwards. The modifier uses it to blend zoom and, where
 * containment applies, the camera rectangle clamped by Contain.
 */
using UnityEngine;
using System;

public class CameraZone : StitchableBox
{
    /// <summary>
    /// Rewrites the position and velocity the camera follows, using the zone and warmup that
    /// CollideAction copies in on each call.
    /// </summary>
    public class CameraPreModifier : CameraController.CameraPreModifier
    {
        public CameraZone zone;
        public float      warmup;

        /// <summary>
        /// Last position this modifier produced, used to derive velocity as a per-call difference.
        /// It is null until the first blended call, and again after Reset or after a call with no
        /// zone.
        /// </summary>
        Coord            ?savedPosition;

        public CameraPreModifier()
        {
            zone   = null;
            warmup = 0f;
        }

        /// <summary>
        /// Returns true whenever a zone and player are set, even if it leaves both outputs at the
        /// player's own values. This happens when the zone does not collide and warmup is not
        /// negative, or when it collides while warmup is still negative.
        /// </summary>
        public override bool Modify(Player player, out Coord position, out Coord velocity, ref double minLerp)
        {
            position = player.Position;
            velocity = player.Velocity;

            if (zone != null && player != null)
            {
                if (zone.CollisionCondition(player))
                {
                    if (warmup >= 0f)
                    {
                        CameraZone    other;

                        // Blend is 0 in the main box, so force is just this zone's strength there;
                        // in a joining area it moves toward the neighbour's strength.
                        float         blend = (float)zone.Lerp(player.Position, out other);
                        // Example: with strengths 1 and 0.5 and a blend of 0.5, force is 0.75.
                        float         force = Mathf.LerpUnclamped(zone.strength, other.strength, blend);

                        // The pull toward the panned point grows with the eased warmup and is
                        // scaled by force, so a force of 0 keeps the raw player position.
                        position = Coord.Lerp
                        (
                            player.Position,
                            zone.Pan(player.Position),
                            Calc.SineTween(warmup) * force
                        );
                        // Velocity is the movement of the output point since the previous call,
                        // not the player's own velocity, so the camera sees motion that matches
                        // the shifted position.
                        velocity = savedPosition.HasValue ? position - savedPosition.Value :
                                   player.Velocity;
                        // Saving here makes the later cooldown start from the last blended point
                        // rather than jumping back to the player.
                        savedPosition = position;
                    }
                }
                else if (warmup < 0f)
                {
                    // A cooldown that starts before any blended call has nothing saved, so it
                    // starts from the player's position.
                    if (!savedPosition.HasValue)
                    {
                        savedPosition = player.Position;
                    }
                    // Warmup + 1 runs from 0 to 1 during cooldown. Example: at warmup -0.75 the
                    // point moves a quarter of the way from the saved point toward the player on
                    // this call.
                    Coord delta   = Coord.Lerp(savedPosition.Value, player.Position, warmup + 1f);
                    // Adds part of the player's velocity. With strength 1 at warmup -0.75, 0.75 of
                    // it is added on top of the step just taken.
                    velocity      = (delta - savedPosition.Value) +
                                    player.Velocity * (1f - (warmup + 1f) * zone.strength);
                    savedPosition = delta;
                    position      = savedPosition.Value;
                }
                return true;
            }
            else
            {
                // Clearing here means the next blend starts its velocity from the player's
                // velocity instead of a stale point.
                savedPosition = null;
                return false;
            }
        }

        public override void Reset()
        {
            savedPosition = null;
        }
    }

    /// <summary>
    /// Adjusts the camera offset and zoom by comparing the camera state before and after this
    /// zone's zoom and containment are applied.
    /// </summary>
    public class CameraModifier : CameraController.CameraModifier
    {
        public CameraZone zone;
        public Player     player;
        public float      warmup;

        public CameraModifier()
        {
            zone   = null;
            player = null;
            warmup = 0f;
        }

        public override bool Modify
        (
            CameraController.CameraState state, ref Coord offset, ref float zoom
        )
        {
            if (zone != null && player != null)
            {
                // Only a zone that collides while warming drives the camera; a colliding zone with
                // negative warmup leaves offset and zoom untouched.
                if (zone.CollisionCondition(player))
                {
                    if (warmup >= 0f)
                    {
                        CameraZone other;

                        float blend = (float)zone.Lerp(player.Position, out other);
                        float force = Mathf.LerpUnclamped(zone.strength, other.strength, blend);
                        // Zoom blends between the two zones' maxZoom by the same blend value used
                        // for strength.
                        float blendedZoom = Mathf.LerpUnclamped(zone.maxZoom,  other.maxZoom,  blend);

                        // Old holds the incoming position and field of view; the offset and zoom
                        // targets are differences measured against it.
                        var old     = state;

                        state.AreaZoom = blendedZoom;

                        // The containment flag comes from the zone or joining area holding the
                        // player, not always from this zone.
                        if (zone.AppliesContainment(player.Position))
                        {
                            // Contain is given the camera rectangle after AreaZoom is set, and its
                            // result replaces both the camera centre and its raw height.
                            BoxCover target = zone.Contain(player.Position, (BoxCover)state.Rectangle);
                            state.Position  = target.Center;
                            state.RawHeight = (float)target.Dimensions.y;
                        }

                        // Warmup is not negative here, so Mathf.Abs(warmup) is warmup itself. At
                        // full warmup and force 1, offset jumps straight to the position
                        // difference.
                        offset
                            = Coord.Lerp(offset, state.Position - old.Position,
                                         force * Mathf.Abs(warmup));
                        // Zoom moves only 0.15 of the way per call even at full force and warmup,
                        // so zoom changes settle over several calls.
                        zoom
                            = Mathf.LerpUnclamped(zoom, state.RawFOV - old.RawFOV,
                                                  0.15f * force * Mathf.Abs(warmup));
                    }
                }
                else if (warmup < 0f)
                {
                    // During cooldown, 1 + warmup rises from 0 to 1. At warmup -1 the offset is
                    // kept, and as warmup nears 0 it is pulled fully to zero.
                    offset = Coord.Lerp(offset, Coord.Zero, Mathf.Abs(1f + warmup));
                    zoom = Mathf.LerpUnclamped(zoom, 0f, 0.15f * Mathf.Abs(1f + warmup));
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        public override void Reset()
        {
            // After a reset the modifier starts at full strength if its zone still collides with
            // the player, and at zero otherwise.
            warmup = zone != null && zone.CollisionCondition(player) ? 1 : 0;
        }
    }

    /// <summary>
    /// Shared by every zone and created lazily by CollideAction, so only one zone at a time drives
    /// the camera.
    /// </summary>
    [HideInInspector]
    public static        CameraModifier modifier;

    [HideInInspector]
    public static        CameraPreModifier preModifier;

    [Tooltip("Whether the zone attempts to contain the camera to its blue box."
           + " Also applies to intermediate areas attached to it.")]
    public               bool contain;

    [Tooltip("Time in frames for the zone to warm up to full strength.")]
    public               float warmupTime;
    [Tooltip("Time in frames for the zone to cool down to zero."
           + " Unaffected by strength, so it needs a bigger number than Warmup Time for the same speed.")]
    public               float cooldownTime;

    [Tooltip("The zoom the zone will set the camera to, unless contained in a smaller zoom."
           + " Bigger zoom is wider camera.")]
    public               float maxZoom                             = 1f;
    [Tooltip("The amount the zone modifies the camera behavior (1 is full and instant, 0 is nothing).")]
    public               float strength                            = 1f;
    [Tooltip("The priority level that this CamerZone will be active for."
           + " Give it a negative value for it to be active regardless.")]
    public               float priority                            = -1f;

    /// <summary>
    /// Readonly and false, so the debug drawing in OnDrawGizmos does not run.
    /// </summary>
    readonly             bool  showDebug                           = false;

    #region Helper Methods
    /// <summary>
    /// Reads the active zone through the shared modifier, so it needs modifier and its zone to be
    /// set. Example: a warmupTime of 30 gives 1/30 per call, and 0 or less gives 1 (instant).
    /// </summary>
    static float          WarmupDelta
    {
        get => 1f / Mathf.Max(modifier.zone.warmupTime, 1f);
    }
    /// <summary>
    /// Same as WarmupDelta but using cooldownTime. Example: a cooldownTime of 20 takes warmup from
    /// -1 to 0 in 20 calls.
    /// </summary>
    static float          CooldownDelta
    {
        get => 1f / Mathf.Max(modifier.zone.cooldownTime, 1f);
    }

    /* Map the given Coord into the panned space of this zone or the area attached to it. */
    Coord                 Pan                          (Coord source)
    {
        // Inside the main box, the point keeps its fractional position but is moved from the
        // hitbox rectangle onto the Offset rectangle.
        if (Calc.PointBox(source, GridHitbox.A, GridHitbox.B))
        {
            Coord    fraction = new Coord
            (
                Calc.Along(source.x, GridHitbox.X1, GridHitbox.X2),
                Calc.Along(source.y, GridHitbox.Y1, GridHitbox.Y2)
            );
            Rectangle other = Offset;
            return new Coord
            (
                Calc.Lerp(fraction.x, other.X1, other.X2),
                Calc.Lerp(fraction.y, other.Y1, other.Y2)
            );
        }
        // Sides are tried in the order Right, Up, Left, Down, and the first joining area that maps
        // the point wins.
        if (Pan(ref source, Side.Right))
        {
            return source;
        }
        if (Pan(ref source, Side.Up))
        {
            return source;
        }
        if (Pan(ref source, Side.Left))
        {
            return source;
        }
        if (Pan(ref source, Side.Down))
        {
            return source;
        }
        // A point in no box or joining area comes back unchanged.
        return source;
    }

    /* Check all sides for zone lerp amount at the given coord. */
    double                Lerp                         (Coord source, out CameraZone other)
    {
        /* Check the main body. */
        if (Calc.PointBox(source, GridHitbox.A, GridHitbox.B))
        {
            other = this;
            // A return of 0 with other set to this zone means no blend. Outside every area other
            // ends the down neighbour or null; callers only reach this while CollisionCondition
            // holds.
            return 0.0;
        }
        /* Check all the sides. */
        other = GetChecked(Side.Right) as CameraZone;
        // The cast to CameraZone makes a neighbour that is not a zone count as no neighbour.
        if (other != null && SideContains(source, Side.Right))
        {
            // The returned value is the fraction of the way across the joining area that holds
            // the point, from this zone's edge toward the neighbour.
            return GetOrtho              (source, Side.Right, other);
        }
        other = GetChecked(Side.Up)    as CameraZone;
        if (other != null && SideContains(source, Side.Up))
        {
            return GetOrtho              (source, Side.Up,    other);
        }
        other = GetChecked(Side.Left)  as CameraZone;
        if (other != null && SideContains(source, Side.Left))
        {
            return GetOrtho              (source, Side.Left,  other);
        }
        other = GetChecked(Side.Down)  as CameraZone;
        if (other != null && SideContains(source, Side.Down))
        {
            return GetOrtho              (source, Side.Down,  other);
        }
        /* Actually we're nowhere at all. */
        return 0.0;
    }

    /* Cast in the given direction recursively, stopping when extending would leave the zone system. */
    Coord                 Raycast                      (Coord source, Side side)
    {
        // Uses the same search order as Lerp: the main box first, then the joining areas.
        if      (BoxContains    (source))
        {
            return BoxRaycast   (source, side);
        }
        else if (SideContains   (source, Side.Right))
        {
            return SideRaycast  (source, Side.Right, side);
        }
        else if (SideContains   (source, Side.Up))
        {
            return SideRaycast  (source, Side.Up,    side);
        }
        else if (SideContains   (source, Side.Left))
        {
            return SideRaycast  (source, Side.Left,  side);
        }
        else if (SideContains   (source, Side.Down))
        {
            return SideRaycast  (source, Side.Down,  side);
        }
        else
        {
            // A point outside the whole system is its own hit point.
            return              source;
        }
    }

    /* Clamp the camera box within the lines that are within reasonable distance of the given Coord. */
    BoxCover              Contain                      (Coord source, BoxCover original)
    {
        // Starts from a zero-size box at the source, then combines it with the hit point from each
        // of the four directions.
        BoxCover result = new BoxCover(source, source);

        result |= Raycast(source, Side.Right);
        result |= Raycast(source, Side.Up);
        result |= Raycast(source, Side.Left);
        result |= Raycast(source, Side.Down);
        // The camera rectangle is fitted into the combined box by BoxCover.ContainIn.
        return original.ContainIn(result);
    }

    /* Get the relevant orthogonal position in this zone's space. */
    double                GetOrtho                     (Coord source, Side side, StitchableBox other)
    {
        // Returns the source's coordinate along the axis that crosses the gap, measured from this
        // zone's facing edge to the neighbour's opposite edge. Example: for Right it runs from
        // this zone's X2 to the neighbour's X1.
        switch (side)
        {
            case Side.Right:
            {
                return Calc.Along(source.x, GridHitbox.X2, other.GridHitbox.X1);
            }
            case Side.Up:
            {
                return Calc.Along(source.y, GridHitbox.Y2, other.GridHitbox.Y1);
            }
            case Side.Left:
            {
                return Calc.Along(source.x, GridHitbox.X1, other.GridHitbox.X2);
            }
            case Side.Down:
            {
                return Calc.Along(source.y, GridHitbox.Y1, other.GridHitbox.Y2);
            }
        }
        return -1.0;
    }

    /* Get the relevant lerp amount in this zone's space. */
    double                GetLerped                    (Coord source, double ortho, Side side, StitchableBox other)
    {
        // Finds the joining area's cross-axis bounds at depth ortho by interpolating between the
        // two zones' bounds, then locates the source between them. Example: with Y ranges 0 to 100
        // and 50 to 250 at ortho 0.5, the bounds are 25 and 175.
        switch (side)
        {
            case Side.Right:
            {
                return Calc.Along(source.y,
                                  Calc.Lerp(ortho, GridHitbox.Y1, other.GridHitbox.Y1),
                                  Calc.Lerp(ortho, GridHitbox.Y2, other.GridHitbox.Y2));
            }
            case Side.Up:
            {
                return Calc.Along(source.x,
                                  Calc.Lerp(ortho, GridHitbox.X1, other.GridHitbox.X1),
                                  Calc.Lerp(ortho, GridHitbox.X2, other.GridHitbox.X2));
            }
            case Side.Left:
            {
                return Calc.Along(source.y,
                                  Calc.Lerp(ortho, GridHitbox.Y1, other.GridHitbox.Y1),
                                  Calc.Lerp(ortho, GridHitbox.Y2, other.GridHitbox.Y2));
            }
            case Side.Down:
            {
                return Calc.Along(source.x,
                                  Calc.Lerp(ortho, GridHitbox.X1, other.GridHitbox.X1),
                                  Calc.Lerp(ortho, GridHitbox.X2, other.GridHitbox.X2));
            }
        }
        return -1.0;
    }

    bool                  MakeLerp                     (ref Coord source, double ortho, double lerped, Side side, StitchableBox other)
    {
        // Both fractions must lie in the unit range. Otherwise source is left unchanged and false
        // is returned.
        if (!Calc.Outside(ortho, 0.0, 1.0) && !Calc.Outside(lerped, 0.0, 1.0))
        {
            // Rebuilds the joining area from the two Offset rectangles and places the point at the
            // same ortho and lerped fractions inside it.
            Rectangle own       = Offset;
            Rectangle neighbour = other.Offset;

            switch (side)
            {
                case Side.Right:
                {
                    source = new Coord
                    (
                        Calc.Lerp(ortho,  own.X2, neighbour.X1), 
                        Calc.Lerp(lerped, Calc.Lerp(ortho, own.Y1, neighbour.Y1),
                                          Calc.Lerp(ortho, own.Y2, neighbour.Y2))
                    );
                    return true;
                }
                case Side.Up:
                {
                    source = new Coord
                    (
                        Calc.Lerp(lerped, Calc.Lerp(ortho, own.X1, neighbour.X1), 
                                          Calc.Lerp(ortho, own.X2, neighbour.X2)),
                        Calc.Lerp(ortho,  own.Y2, neighbour.Y1)
                    );
                    return true;
                }
                case Side.Left:
                {
                    source = new Coord
                    (
                        Calc.Lerp(ortho,  own.X1, neighbour.X2), 
                        Calc.Lerp(lerped, Calc.Lerp(ortho, own.Y1, neighbour.Y1),
                                          Calc.Lerp(ortho, own.Y2, neighbour.Y2))
                    );
                    return true;
                }
                case Side.Down:
                {
                    source = new Coord
                    (
                        Calc.Lerp(lerped, Calc.Lerp(ortho, own.X1, neighbour.X1), 
                                          Calc.Lerp(ortho, own.X2, neighbour.X2)),
                        Calc.Lerp(ortho,  own.Y1, neighbour.Y2)
                    );
                    return true;
                }
            }
        }
        return false;
    }

    bool                  Pan                          (ref Coord source, Side side)
    {
        // Combines GetOrtho, GetLerped and MakeLerp so that a point in this joining area keeps its
        // fractions in Offset space.
        StitchableBox other = GetChecked(side);
        if (other != null)
        {
            double ortho    = GetOrtho    (source, side,  other);
            double lerped   = GetLerped   (source, ortho, side, other);

            if (MakeLerp    (ref source, ortho, lerped, side, other))
            {
                return true;
            }
        }
        return false;
    }

    bool                  SideContains                 (Coord source, Side side)
    {
        // Uses the same two fraction tests as MakeLerp, so SideContains is true exactly when Pan
        // on that side would map the point.
        StitchableBox other = GetChecked(side);
        if (other != null)
        {
            double ortho    = GetOrtho    (source, side,  other);
            double lerped   = GetLerped   (source, ortho, side, other);
            if (!Calc.Outside               (ortho,  0.0, 1.0) &&
                !Calc.Outside               (lerped, 0.0, 1.0))
            {
                return true;
            }
        }
        return false;
    }

    bool                  BoxContains                  (Coord source)
        => Calc.PointBox  (source, GridHitbox.A, GridHitbox.B);

    /// <summary>
    /// Inside the main box this zone's own flag decides. Inside a joining area the neighbour's flag
    /// decides, checked in the order Right, Up, Left, Down.
    /// </summary>
    bool                  AppliesContainment           (Coord source)
    {
        if (BoxContains               (source))
        {
            return contain;
        }
        else if (SideContains         (source, Side.Right))
        {
            return ((CameraZone)GetUnsafe(Side.Right)).contain;
        }
        else if (SideContains         (source, Side.Up))
        {
            return ((CameraZone)GetUnsafe(Side.Up)).contain;
        }
        else if (SideContains         (source, Side.Left))
        {
            return ((CameraZone)GetUnsafe(Side.Left)).contain;
        }
        else if (SideContains         (source, Side.Down))
        {
            return ((CameraZone)GetUnsafe(Side.Down)).contain;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Place is the joining area holding the source, and direction is the cast direction. The two
    /// match, are opposite, or are perpendicular.
    /// </summary>
    Coord                 SideRaycast                  (Coord source, Side place, Side direction)
    {
        if (place       == direction)
        {
            // A cast away from this zone through its own joining area continues into the
            // neighbour.
            return SideParallelRaycast(source, place);
        }
        else
        {
               CameraZone other = (CameraZone)GetUnsafe(place); 

            if (place   == Inverse(direction))
            {
                // A cast back toward this zone starts from the neighbour's side of the joining
                // area.
                return other.             SideParallelRaycast(source, direction);
            }
            else
            {
                double   ortho = GetOrtho(source, place, other);

                // Each of the eight perpendicular pairs matches exactly one of these two tests.
                // Down and Left casts use lerped 0, and Up and Right casts use lerped 1.
                if (place  == Side.Right && direction == Side.Down  ||
                    place  == Side.Up    && direction == Side.Left  ||
                    place  == Side.Left  && direction == Side.Down  ||
                    place  == Side.Down  && direction == Side.Left)
                {
                    // Moves the source to the low edge of the joining area at the same ortho
                    // depth, as MakeLerp builds it from the Offset rectangles.
                    MakeLerp(ref source, ortho, 0.0, place, other);
                }
                if (place  == Side.Right && direction == Side.Up    ||
                    place  == Side.Up    && direction == Side.Right ||
                    place  == Side.Left  && direction == Side.Up    ||
                    place  == Side.Down  && direction == Side.Right)
                {
                    MakeLerp(ref source, ortho, 1.0, place, other);
                }
                // If MakeLerp rejects the fractions, the source comes back as given.
                return source;
            }
        }
    }

    /// <summary>
    /// Casts from this zone's edge across the joining area on the given side. It continues inside
    /// the neighbour if the cast line meets it; otherwise it stops on a slanted side of the joining
    /// area.
    /// </summary>
    Coord                 SideParallelRaycast          (Coord source, Side side)
    {
        double    fraction = -1.0;

        CameraZone other = (CameraZone)GetUnsafe(side);

        switch (side)
        {
            case Side.Right:
            case Side.Left:
            {
                // Locates the source on the neighbour's cross-axis span, so values in the unit
                // range mean the cast line runs straight into the neighbour.
                fraction = Calc.Along(source.y, other.GridHitbox.Y1, other.GridHitbox.Y2);
                break;
            }
            case Side.Up:
            case Side.Down:
            {
                fraction = Calc.Along(source.x, other.GridHitbox.X1, other.GridHitbox.X2);
                break;
            }
        }
        if (!Calc.Outside(fraction, 0.0, 1.0))
        {
            // The neighbour moves the point to its far edge and may pass it on again, so one cast
            // can run through a chain of zones until one has no neighbour that way.
            return other.BoxRaycast(source, side);
        }
        else if (fraction <= 0.0)
        {
            // Below the neighbour's span, the hit is where the cast line meets the line through
            // two points taken from the two hitboxes.
            Coord corner    = source;
            switch (side)
            {
                case Side.Right:
                {
                    Calc.PointOfIntersection(source,
                                             new Coord(other.GridHitbox.X1, source.y),
                                             GridHitbox.LR, other.GridHitbox.A, out corner);
                    break;
                }
                case Side.Up:
                {
                    Calc.PointOfIntersection(source,
                                             new Coord(source.x, other.GridHitbox.Y1),
                                             GridHitbox.UL, other.GridHitbox.A, out corner);
                    break;
                }
                case Side.Left:
                {
                    Calc.PointOfIntersection(source,
                                             new Coord(other.GridHitbox.X2, source.y),
                                             GridHitbox.A,  other.GridHitbox.LR, out corner);
                    break;
                }
                case Side.Down:
                {
                    Calc.PointOfIntersection(source,
                                             new Coord(source.x, other.GridHitbox.Y2),
                                             GridHitbox.A,  other.GridHitbox.UL, out corner);
                    break;
                }
            }
            return corner;
        }
        else if (fraction >= 1.0)
        {
            // Above the neighbour's span, the same intersection is taken against the line through
            // the opposite pair of points.
            Coord corner = source;
            switch (side)
            {
                case Side.Right:
                {
                    Calc.PointOfIntersection(source,
                                             new Coord(other.GridHitbox.X1, source.y),
                                             GridHitbox.B,  other.GridHitbox.UL, out corner);
                    break;
                }
                case Side.Up:
                {
                    Calc.PointOfIntersection(source,
                                             new Coord(source.x, other.GridHitbox.Y1),
                                             GridHitbox.B,  other.GridHitbox.LR, out corner);
                    break;
                }
                case Side.Left:
                {
                    Calc.PointOfIntersection(source,
                                             new Coord(other.GridHitbox.X2, source.y),
                                             GridHitbox.UL, other.GridHitbox.B,  out corner);
                    break;
                }
                case Side.Down:
                {
                    Calc.PointOfIntersection(source,
                                             new Coord(source.x, other.GridHitbox.Y2),
                                             GridHitbox.LR, other.GridHitbox.B,  out corner);
                    break;
                }
            }
            return corner;
        }
        else
        {
            // Reached only when fraction fails all three tests.
            throw new Exception("Bad CameraZone raycast.");
        }
    }

    /// <summary>
    /// Moves the point straight onto this zone's edge in the cast direction. If a neighbour is
    /// stitched there, it carries on through the joining area.
    /// </summary>
    Coord                 BoxRaycast                   (Coord source, Side side)
    {
        switch (side)
        {
            case Side.Right:
            {
                source = new Coord(GridHitbox.X2, source.y);
                break;
            }
            case Side.Up:
            {
                source = new Coord(source.x, GridHitbox.Y2);
                break;
            }
            case Side.Left:
            {
                source = new Coord(GridHitbox.X1, source.y);
                break;
            }
            case Side.Down:
            {
                source = new Coord(source.x, GridHitbox.Y1);
                break;
            }
        }
        if (GetChecked(side) != null)
        {
            return SideParallelRaycast(source, side);
        }
        else
        {
            return source;
        }
    }
    #endregion

    #region Event Methods
    /// <summary>
    /// Hands the collision to the generic PlayObject dispatch, with this zone as the receiving
    /// type.
    /// </summary>
    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, CameraZone>(other, this);
    }

    /// <summary>
    /// Driven with one zone or null per call, and advances the shared warmup state machine. Warmup
    /// 0 to 1 means warming or at full strength, and -1 to 0 means cooling down.
    /// </summary>
    public static void            CollideAction(CameraZone zone, Player player)
    {
        // The modifiers are created and registered only when missing. Their player is fixed to the
        // one passed on that first call.
        if (modifier == null || preModifier == null)
        {
            modifier    = new CameraModifier()
                          {
                              player = player
                          };
            preModifier = new CameraPreModifier();
            MasterController.GetCamera().AddModifier(modifier);
            MasterController.GetCamera().AddModifier(preModifier);
        }

        if (zone == null)
        {
            if (modifier.zone != null)
            {
                // The first call with no zone turns any positive warmup into -1, so cooldown
                // always starts from its full span.
                if (modifier.warmup > 0f)
                {
                    modifier.warmup = -1f;
                }
                if (modifier.warmup < 0f)
                {
                    // Example: at a CooldownDelta of 0.05, warmup climbs from -1 and reaches 0 on
                    // the twentieth such call, which releases the zone.
                    modifier.warmup += CooldownDelta;
                    if (modifier.warmup >= 0f)
                    {
                        modifier.warmup = 0f;
                        modifier.zone   = null;
                    }
                }
            }
        }
        else
        {
            // A new zone starts at warmup 0 and only gains strength from the next call with the
            // same zone.
            if (modifier.zone == null)
            {
                modifier.zone   = zone;
                modifier.warmup = 0f;
            }
            else if (modifier.zone == zone)
            {
                // Coming back to the zone during cooldown restarts warming from 0, not from the
                // cooling value.
                if (modifier.warmup < 0f)
                {
                    modifier.warmup  = 0f;
                }
                // Example: with a warmupTime of 10, warmup goes 0.1, 0.2 and so on, and is capped
                // at 1 after ten calls.
                modifier.warmup = Mathf.Min(1f, modifier.warmup + WarmupDelta);
            }
            else
            {
                // Switching straight to another zone keeps the current warmup unchanged.
                modifier.zone   = zone;
            }
        }
        // Copying last keeps both modifiers on the same zone and warmup after every call.
        preModifier.warmup = modifier.warmup;
        preModifier.zone   = modifier.zone;
    }

    protected override void       OnDrawGizmos()
    {
        base.OnDrawGizmos();

        if (showDebug)
        {
            Player    target = MasterController.GetPlayer();

            // Leaves early unless a player, a camera with its camera object, and a collision with
            // this zone are all present.
            if      (target == null                                 ||
                     MasterController.GetCamera()        == null    ||
                     MasterController.GetCamera().state.Camera == null ||
                     !CollisionCondition(target))
            {
                return;
            }

            BoxCover  original = (BoxCover)MasterController.GetCamera().state.Rectangle;
            BoxCover  contained    = Contain(target.Position, original);

            Gizmos.DrawWireCube   (original.Center.V3,  original.Dimensions.V3);
            Gizmos.DrawWireCube   (contained.Center.V3, contained.Dimensions.V3);
            Gizmos.DrawWireSphere (Raycast(target.Position, Side.Right).V3, 64f);
            Gizmos.DrawWireSphere (Raycast(target.Position, Side.Up)   .V3, 64f);
            Gizmos.DrawWireSphere (Raycast(target.Position, Side.Left) .V3, 64f);
            Gizmos.DrawWireSphere (Raycast(target.Position, Side.Down) .V3, 64f);
        }
    }

    public override bool CollisionCondition(Player other)
    {
        // A non-negative priority must match the player's checkpoint priority exactly. A player
        // with no checkpoint passes this test.
        if (priority >= 0f && other.Checkpoint != null && priority != other.Checkpoint.priority)
        {
            return false;
        }

        Coord target = other.Position;

        if (BoxContains(target))
        {
            return true;
        }

        // Only the Right and Up joining areas count here, so a point in this zone's Left or Down
        // joining area does not make it collide.
        if (SideContains(target, Side.Right))
        {
            return true;
        }

        if (SideContains(target, Side.Up))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    protected override void       OnAwake()
    {
        base.OnAwake();

        // Clearing the shared modifiers makes the next CollideAction create and register fresh
        // ones.
        modifier    = null;
        preModifier = null;
    }
    #endregion
}

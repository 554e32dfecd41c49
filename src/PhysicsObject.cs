/*
 * Moves a body through collision vectors in fixed steps. Each FixedUpdate runs BehaviorUpdate,
 * then a recursive PhysicsUpdate sweep, then PostPhysicsUpdate, unless physics is paused. While
 * grounded, the body keeps one Contact vector, or a multiContact list when it rests on several at
 * once. Settle snaps the hitbox onto these contacts, PreCollision and CheckDetaching keep or drop
 * them, and CullMultiContact folds a single survivor back into Contact. Each sweep finds the
 * earliest hit, spends that fraction of the step in FullCollide and recurses with the rest, up to
 * 100 times. Subclasses steer the motion through OnLand, ConserveMomentum, PickContact,
 * PickCorner, OnOffEdge and GetLeeway.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class PhysicsObject : GameplayObject
{
    /// <summary>
    /// When true, Update shows Position directly instead of interpolating from prevPosition.
    /// </summary>
    public static readonly bool SUPPRESS_SUBFRAME_UPDATE = true;

    private bool realPhysicsPaused = false;

    /// <summary>
    /// The requested state; it is copied into realPhysicsPaused only in OnLateUpdate, so a fixed
    /// step already under way is never split.
    /// </summary>
    public bool physicsPaused;

    private Coord position;

    private Coord velocity;

    private Vector contact;

    protected IShape hitbox;

    private Coord gravity;

    /// <summary>
    /// Set at the start of every PhysicsUpdate call, including recursive ones, so after recursion
    /// it holds the position at the start of the last sub-step.
    /// </summary>
    public Coord prevPosition;

    /// <summary>
    /// Cached delegates, created lazily in CalculateCollision, so each sweep does not build a new
    /// one.
    /// </summary>
    private Func<Vector, bool> multiExclusion;

    private Func<Vector, bool> singleExclusion;
    /// <summary>
    /// Used only while resting on two or more vectors; CullMultiContact moves a one-element list
    /// into Contact and empties it.
    /// </summary>
    protected List<Vector> multiContact = new List<Vector>();

    public Vector Contact
    {
        get
        {
            return contact;
        }

        protected set
        {
            contact = value;
        }
    }

    public List<Vector> MultiContact
    {
        get
        {
            return multiContact;
        }
    }

    public Coord Position
    {
        get
        {
            return position;
        }
        set
        {
            position = value;
            // The hitbox is created in OnStart, so positions set before that only update the
            // field.
            if (hitbox != null)
            {
                hitbox.RecenterSelf(value);
            }
        }
    }

    public Coord Gravity
    {
        get
        {
            return gravity;
        }
        set
        {
            gravity = value;
        }
    }

    public IShape Hitbox
    {
        get
        {
            return hitbox;
        }
    }

    public bool Grounded
    {
        get
        {
            return Contact.Exists;
        }
    }

    public Coord Velocity
    {
        get
        {
            return velocity;
        }
        set
        {
            velocity = value;
        }
    }

    protected void Start()
    {
        // Gravity is zeroed before OnStart so that subclasses can overwrite it there.
        Gravity = Coord.Zero;
        multiContact = new List<Vector>();
        OnStart();
    }

    protected override void OnFixedUpdate()
    {
        if (!realPhysicsPaused)
        {
            BehaviorUpdate();
            PhysicsUpdate();
            PostPhysicsUpdate();
        }
    }

    protected override void OnLateUpdate()
    {
        if (physicsPaused != realPhysicsPaused)
        {
            realPhysicsPaused = physicsPaused;
        }
    }

    protected override void OnUpdate()
    {
        if (!SUPPRESS_SUBFRAME_UPDATE)
        {
            // The fraction is the time elapsed since the last fixed step over the step length;
            // 0.005 s into a 0.02 s step gives 0.25 of the way from prevPosition to Position.
            transform.position = Coord.Lerp(prevPosition, Position, (Time.time - Time.fixedTime) / Time.fixedDeltaTime).V3;
        }
        else
        {
            transform.position = Position.V3;
        }
    }

    protected virtual void OnStart()
    {
        Position = Coord.Zero;
        Velocity = Coord.Zero;
        // By default the hitbox is a 16 by 64 rectangle at the origin.
        hitbox = new Rectangle(Position, 16, 64);
    }

    protected virtual void BehaviorUpdate()
    {
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            Velocity = new Coord(-16, 0);
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            Velocity = new Coord(16, 0);
        }
        // Vertical keys are checked after horizontal ones and overwrite them, so holding Right and
        // Up ends with (0, 16).
        if (Input.GetKey(KeyCode.UpArrow))
        {
            Velocity = new Coord(0, 16);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            Velocity = new Coord(0, -16);
        }
    }

    protected virtual void PostPhysicsUpdate()
    {
    }

    protected virtual bool OnOffEdge(double t, double frame)
    {
        return false;
    }

    protected virtual void OnLand(Vector previous, Vector current, Coord originalVelocity)
    {
    }

    protected virtual bool ConserveMomentum(Vector previous, Vector current)
    {
        return true;
    }

    protected virtual Coord GetLeeway(Vector v = default(Vector))
    {
        return new Coord(8d, 16d);
    }

    protected virtual void PickContact(List<Vector> multi, ref Vector def)
    {
    }

    protected virtual bool PickCorner(ref Vector ret, bool headSide)
    {
        // The head side moves to the Head vector when the velocity angle is below the flipped head
        // vertex normal; the tail side uses the opposite test, with >= 0.
        if (headSide)
        {
            if (new Angle(Velocity) - ret.HeadVertexNormal.Flip < 0)
            {
                ret = ret.Head;
                return true;
            }
        }
        else if (new Angle(Velocity) - ret.TailVertexNormal.Flip >= 0)
        {
            ret = ret.Tail;
            return true;
        }
        return false;
    }

    private VectorCollision MakeCollision(Vector v, Coord delta)
    {
        // Returns no hit, as percent 1, when the vector is missing, the body is still, or the
        // velocity does not point into the vector's right-hand side.
        if (!v.Exists || Velocity.LengthSqr == 0 || Velocity.Dot(v.Angle.TurnRight) <= 0)
        {
            return new VectorCollision(v, 1);
        }
        // A move running along the vector's own line, in either direction, cannot cross it, so it
        // also counts as no hit.
        if (Math.Abs(new Angle(delta) - v.Angle) < Calc.epsilon || Math.Abs(new Angle(delta) - v.Angle.Flip) < Calc.epsilon)
        {
            return new VectorCollision(v, 1);
        }
        return new VectorCollision(v, hitbox.VectorSweep(v, delta));
    }

    private bool Settle(Vector single = default(Vector))
    {
        // An explicit vector takes priority over the stored contacts.
        if (single.Exists)
        {
            Position = hitbox.SnapCenterTo(single);
            return true;
        }
        if (!Grounded)
        {
            return false;
        }
        if (multiContact.Count == 0)
        {
            Position = hitbox.SnapCenterTo(Contact);
            return true;
        }
        // Scans the pairs in order (0,1), (0,2) … (1,2) … for the first two contacts that are not
        // parallel. If every pair is parallel, it stops at the last pair. This needs at least two
        // entries.
        int i = 0;
        int j = 1;
        while (multiContact[i].IsParallel(multiContact[j], -1))
        {
            if (j >= multiContact.Count - 1)
            {
                if (i >= multiContact.Count - 2)
                {
                    break;
                }
                i++;
                j = i + 1;
            }
            else
            {
                j++;
            }
        }
        Position = GetSettlingPoint(multiContact[i], multiContact[j], Position);
        return true;
    }

    protected Coord GetSettlingPoint(Vector a, Vector b, Coord oldpos)
    {
        Coord result;
        Coord start;
        Coord end;
        // Each vector becomes the line of hitbox centres that rest on it, found by snapping at its
        // start and end. A point vector is stretched by Nonzero on both sides so that this line
        // has length.
        if (!a.IsPoint)
        {
            start = hitbox.SnapCenterTo(a, a.Start);
            end = hitbox.SnapCenterTo(a, a.End);
        }
        else
        {
            start = hitbox.SnapCenterTo(a, a.Start - a.Nonzero);
            end = hitbox.SnapCenterTo(a, a.End + a.Nonzero);
        }
        Coord otherStart;
        Coord otherEnd;
        if (!b.IsPoint)
        {
            otherStart = hitbox.SnapCenterTo(b, b.Start);
            otherEnd = hitbox.SnapCenterTo(b, b.End);
        }
        else
        {
            otherStart = hitbox.SnapCenterTo(b, b.Start - b.Nonzero);
            otherEnd = hitbox.SnapCenterTo(b, b.End + b.Nonzero);
        }
        // Parallel contacts are valid only if their centre lines coincide; the old position is
        // then projected onto that line. Otherwise there is no spot that touches both.
        if (a.IsParallel(b, 0))
        {
            if (Math.Abs(Calc.PointSurface(start, otherStart, otherEnd)) < Calc.epsilon)
            {
                return Calc.PointSnapped(oldpos, otherStart, otherEnd);
            }
            throw new ArgumentException("Invalid multicontact (no valid positions found)");
        }
        // The centre sits where the two lines cross, the one spot that rests on both surfaces.
        Calc.PointOfIntersection(start, end, otherStart, otherEnd, out result);
        return result;
    }

    private void SingleCollide(Vector v, bool conserve)
    {
        Settle(v);
        if (conserve)
        {
            // For a floor running along +x, a velocity of (10, -10) becomes about (14.14, 0) here,
            // keeping its speed, while the projection below gives (10, 0).
            Velocity = v.Normalized * System.Math.Sign(Velocity.Dot(v.Nonzero)) * Velocity.Length;
        }
        else
        {
            Velocity = Velocity.Project(v.Nonzero);
        }
    }

    private double FullCollide(double frame, Vector v, double percent)
    {
        Coord originalVelocity = Velocity;
        Vector contact = Contact;
        // The body first travels the part of the step that comes before the hit.
        Position += Velocity * frame * percent;
        // The body is treated as resting on both surfaces when it already has a contact at least
        // 90° from v that is not a shallow neighbour of v, and it is either still, held by both,
        // or hit at the very start of the step.
        if (contact.Exists && contact.Angle.Dot(v.Angle) <= 0 && (contact.Tail != v || v.Angle - contact.Angle >= 90) && (contact.Head != v || v.Angle - contact.Angle <= -90) && (Velocity.IsZero || ((IsStaying(contact) && IsStaying(v)) || percent <= 0)))
        {
            if (!multiContact.Contains(contact))
            {
                multiContact.Add(contact);
            }
            if (!multiContact.Contains(v))
            {
                multiContact.Add(v);
            }
            // Held by two surfaces that are not parallel means the body is wedged in a corner, so
            // it stops.
            if (IsStaying(contact, -1) && IsStaying(v, -1) && !v.IsParallel(contact, -1))
            {
                Velocity = Coord.Zero;
            }
            else
            {
                SingleCollide(v, ConserveMomentum(contact, v));
            }
            CullMultiContact();
            Settle();
            // PickContact may swap v for another entry before it becomes the contact.
            PickContact(multiContact, ref v);
            Contact = v;
        }
        else
        {
            // A lone hit joins multiContact only if the list is already in use.
            if (multiContact.Count != 0 && !multiContact.Contains(v))
            {
                multiContact.Add(v);
            }
            Contact = v;
            SingleCollide(v, ConserveMomentum(contact, v));
            CullMultiContact();
        }
        // OnLand receives the velocity from before the collision and runs only when the contact
        // actually changes.
        if (contact != v)
        {
            OnLand(contact, v, originalVelocity);
        }
        // Returns the unused part of the step; a hit at percent 0.25 of frame 1 leaves 0.75.
        return frame * (1 - percent);
    }

    protected void Detach()
    {
        Contact = Vector.Null;
        multiContact.Clear();
    }

    /// <summary>
    /// Checks whether the body stays on v over one full velocity step. The hitbox is moved to
    /// Position + Velocity to measure the distance and then put back. The velocity must not pull
    /// away from v and the hitbox must touch it. Its position along v must lie within 0 to 1, or
    /// past an end whose joint angle or velocity still holds it. An extension of -1 narrows that
    /// range by epsilon, and +1 widens it.
    /// </summary>
    private bool IsStaying(Vector v, int extension = 0)
    {
        if (!v.Exists)
        {
            return false;
        }
        Coord center = hitbox.Center;
        hitbox.RecenterSelf(Position + Velocity);
        double distance = hitbox.DistanceOverVector(v);
        hitbox.RecenterSelf(center);
        return (Velocity.Dot(v.Angle.TurnRight) > -Calc.epsilon && distance < Calc.epsilon && (hitbox.PositionOnVector(v) > -Calc.epsilon * extension || (!v.Head.Exists || Velocity.IsZero || ((new Angle(Velocity) - v.HeadVertexNormal.Flip) > 0 || v.HeadAngle > 0))) && (hitbox.PositionOnVector(v) < 1 + Calc.epsilon * extension || (!v.Tail.Exists || Velocity.IsZero || ((new Angle(Velocity) - v.TailVertexNormal.Flip) < 0 || v.TailAngle > 0))));
    }

    private bool PreCollision(double frame)
    {
        if (multiContact.Count == 0)
        {
            if (IsStaying(Contact, 0))
            {
                SingleCollide(Contact, false);
            }
        }
        else
        {
            bool allStaying = true;
            bool anyNonParallel = false;
            Vector first = multiContact[0];
            Vector contact = Contact;
            // Picks the contact whose right normal lies closest in angle to the velocity, the
            // surface being pushed into most directly.
            if (!Velocity.IsZero)
            {
                foreach (Vector candidate in multiContact)
                {
                    if (System.Math.Abs(new Angle(Velocity) - contact.Angle.TurnRight) > System.Math.Abs(new Angle(Velocity) - candidate.Angle.TurnRight))
                    {
                        contact = candidate;
                    }
                }
            }
            foreach (Vector existing in multiContact)
            {
                if (!IsStaying(existing, -1))
                {
                    allStaying = false;
                }
                if (!existing.IsParallel(first, 0))
                {
                    anyNonParallel = true;
                }
            }
            // Held by all contacts and not all parallel means the body is wedged, so it stops.
            if (allStaying && anyNonParallel)
            {
                Velocity = Coord.Zero;
            }
            else
            {
                if (Contact != contact)
                {
                    // Switching contact goes through FullCollide at percent 0; returning true
                    // makes PhysicsUpdate rerun the same step.
                    FullCollide(frame, contact, 0);
                    return true;
                }
                foreach (Vector item in multiContact)
                {
                    // On parallel contacts every one is slid along; otherwise only the ones still
                    // holding the body.
                    if (!anyNonParallel || IsStaying(item))
                    {
                        SingleCollide(item, conserve: false);
                    }
                }
            }
            if (multiContact.Count >= 2)
            {
                PickContact(multiContact, ref contact);
            }
            Contact = contact;
        }
        CullMultiContact();
        return false;
    }

    protected void CheckDetaching()
    {
        if (multiContact.Count == 0)
        {
            if (!IsStaying(Contact))
            {
                Detach();
            }
        }
        else
        {
            bool allStaying = true;
            bool anyStaying = false;
            foreach (Vector existing in multiContact)
            {
                if (!IsStaying(existing))
                {
                    allStaying = false;
                }
                else
                {
                    anyStaying = true;
                }
            }
            if (!anyStaying)
            {
                Detach();
            }
            else if (!allStaying)
            {
                CullMultiContact();
            }
        }
    }

    private void CullMultiContact()
    {
        if (multiContact.Count == 0)
        {
            return;
        }
        // Iterates over a copy because the list changes in the loop.
        foreach (Vector v in multiContact.ToArray())
        {
            if (IsStaying(v, -1))
            {
                continue;
            }
            // Before an unheld vector is removed, its head or tail neighbour is added when the
            // body moves toward that end and is held there with a widened tolerance, so the
            // contact passes across the joint.
            if (v.Exists && v.Head.Exists && (Velocity.IsZero || new Angle(Velocity) - v.HeadVertexNormal.Flip < 0) && !multiContact.Contains(v.Head) && IsStaying(v.Head, 1))
            {
                multiContact.Add(v.Head);
            }
            if (v.Exists && v.Tail.Exists && (Velocity.IsZero || new Angle(Velocity) - v.TailVertexNormal.Flip > 0) && !multiContact.Contains(v.Tail) && IsStaying(v.Tail, 1))
            {
                multiContact.Add(v.Tail);
            }
            multiContact.Remove(v);
        }
        if (multiContact.Count >= 1 && !multiContact.Contains(Contact))
        {
            // Passes the backing field, so a subclass can reassign Contact when it has dropped out
            // of the list.
            PickContact(multiContact, ref contact);
        }
        if (multiContact.Count == 1)
        {
            Contact = multiContact[0];
            multiContact.Clear();
        }
    }

    private Vector GetCollision(Coord delta, Func<Vector, bool> constraint = null)
    {
        // Sweeps the hitbox over delta against the scene's collision vectors, with a tolerance of
        // epsilon either way, keeping only the vectors that pass constraint.
        return MasterController.GetCollisionVectors().CollisionShapeSweep(hitbox, delta, constraint, -Calc.epsilon, Calc.epsilon);
    }

    private bool CalculateLeeway(double frame, ref VectorCollision col)
    {
        bool result = false;
        bool pickCorner = false;
        bool isHeadside = false;
        double positionOnVector = hitbox.PositionOnVector(col.v);
        Vector v = col.v;
        bool nearHead = col.v.Head.Exists && (col.v.Angle - col.v.Head.Angle < 0) && hitbox.DistancePastHead(col.v) < GetLeeway(col.v).Ellipse(new Angle(Velocity).TurnLeft) * col.v.Normalized.Dot(col.v.Head.Angle.TurnRight);
        bool nearTail = col.v.Tail.Exists && (col.v.Tail.Angle - col.v.Angle < 0) && hitbox.DistancePastTail(col.v) < GetLeeway(col.v).Ellipse(new Angle(Velocity).TurnLeft) * col.v.Normalized.Dot(col.v.Tail.Angle.TurnLeft);
        // When the body is near both ends, the side is chosen by its position along the vector:
        // 0.5 or less picks the head side.
        if (nearHead && (!nearTail || positionOnVector <= 0.5))
        {
            pickCorner = true;
            isHeadside = true;
        }
        if (nearTail && (!nearHead || positionOnVector > 0.5))
        {
            pickCorner = true;
            isHeadside = false;
        }
        // If PickCorner accepts the corner, the collision is recomputed against it and its percent
        // is clamped to 0..1.
        if (pickCorner && PickCorner(ref v, isHeadside))
        {
            col = MakeCollision(v, Velocity * frame);
            col.percent = Calc.Clamp(col.percent, 0, 1);
            result = true;
        }
        return result;
    }

    private bool CheckConnectedVectors(double frame, Vector v, ref VectorCollision col)
    {
        bool result = false;
        VectorCollision headCollision = MakeCollision(v.Head, Velocity * frame);
        VectorCollision tailCollision = MakeCollision(v.Tail, Velocity * frame);
        // A joint neighbour replaces the hit when it comes earlier in the step, is not behind the
        // body and meets v at a positive angle.
        if (headCollision.percent > -Calc.epsilon && headCollision.percent < col.percent && v.HeadAngle > 0)
        {
            col = headCollision;
            result = true;
        }
        if (tailCollision.percent > -Calc.epsilon && tailCollision.percent < col.percent && v.TailAngle > 0)
        {
            col = tailCollision;
            result = true;
        }
        return result;
    }

    private Func<Vector, bool> MakeExclusion(List<Vector> list)
    {
        return delegate (Vector x)
        {
            return Velocity.Dot(x.Angle.TurnRight) > Calc.epsilon && !list.Contains(x) && (!x.Head.Exists || !list.Contains(x.Head)) && (!x.Tail.Exists || !list.Contains(x.Tail));
        };
    }

    private bool MultiExclusion(Vector v)
    {
        // The grounded filter keeps only vectors the body moves into that are neither a current
        // contact nor a head or tail neighbour of one. With several contacts, it must hold for
        // every contact.
        if (multiContact.Count == 0)
        {
            return Velocity.Dot(v.Angle.TurnRight) > Calc.epsilon && v != Contact && (!v.Head.Exists || v.Head != Contact) && (!v.Tail.Exists || v.Tail != Contact);
        }
        foreach (Vector existing in multiContact)
        {
            if (Velocity.Dot(v.Angle.TurnRight) > Calc.epsilon && v != existing && (!v.Head.Exists || v.Head != existing) && (!v.Tail.Exists || v.Tail != existing))
            {
                continue;
            }
            return false;
        }
        return true;
    }

    private bool SingleExclusion(Vector v)
    {
        // Airborne, only surfaces the velocity moves into count; Nonzero gives point vectors a
        // direction as well.
        return Velocity.Dot(v.Nonzero.TurnRight) > Calc.epsilon;
    }

    private bool SpecialBehaviors(ref double frame, double percent)
    {
        if (Grounded && !Velocity.IsZero && percent > 0)
        {
            Vector contact = Contact;
            Coord center = hitbox.Center;
            hitbox.RecenterSelf(hitbox.Center + velocity * frame * percent);
            double positionOnVector = hitbox.PositionOnVector(contact);
            hitbox.RecenterSelf(center);
            // The test is true when the projected position passes the end the body moves toward:
            // moving forward with 1.2 gives 0.7, and moving backward with -0.3 gives 0.8, both
            // above 0.5.
            if (System.Math.Sign(Velocity.Dot(contact.Nonzero)) * (positionOnVector - 0.5) > 0.5)
            {
                if (positionOnVector < 0)
                {
                    // The body advances just to the edge, settles there, and the step shrinks by
                    // that fraction.
                    percent = hitbox.DistancePastHead(contact) / (Velocity.Length * frame);
                    Position += Velocity * frame * percent;
                    Settle(contact);
                    frame *= 1 - percent;
                    if (contact.Head.Exists && contact.HeadAngle < 0)
                    {
                        // At a downward joint the body carries on onto Head when it is a point
                        // vector held there, or when OnOffEdge agrees. Otherwise it may detach and
                        // fall.
                        if ((contact.IsPoint && IsStaying(contact.Head, 1)) || OnOffEdge(positionOnVector, frame))
                        {
                            frame = FullCollide(frame, contact.Head, 0);
                            // Returning true makes PhysicsUpdate rerun with the shortened frame.
                            return true;
                        }
                        CheckDetaching();
                    }
                }
                if (positionOnVector > 1)
                {
                    percent = hitbox.DistancePastTail(contact) / (Velocity.Length * frame);
                    Position += Velocity * frame * percent;
                    Settle(contact);
                    frame *= 1 - percent;
                    if (contact.Tail.Exists && contact.TailAngle < 0)
                    {
                        if ((contact.IsPoint && IsStaying(contact.Tail, 1)) || OnOffEdge(positionOnVector, frame))
                        {
                            frame = FullCollide(frame, contact.Tail, 0);
                            return true;
                        }
                        CheckDetaching();
                    }
                }
            }
        }
        return false;
    }

    private VectorCollision CalculateCollision(double frame)
    {
        // Percent 1 with Vector.Null means the body travels the whole step without a hit.
        VectorCollision result = new VectorCollision(Vector.Null, 1);
        if (Grounded)
        {
            if (multiExclusion == null)
            {
                multiExclusion = new Func<Vector, bool>(MultiExclusion);
            }
            VectorCollision sweep = MakeCollision(GetCollision(Velocity * frame, multiExclusion), Velocity * frame);
            // A grounded sweep hit is accepted only within -epsilon up to, but not including, 1;
            // joint neighbours can then supply an earlier hit.
            if (sweep.percent > -Calc.epsilon && sweep.percent < result.percent)
            {
                result = sweep;
            }
            if (multiContact.Count == 0)
            {
                CheckConnectedVectors(frame, Contact, ref result);
            }
            else
            {
                foreach (Vector existing in multiContact)
                {
                    CheckConnectedVectors(frame, existing, ref result);
                }
            }
        }
        else
        {
            if (singleExclusion == null)
            {
                singleExclusion = new Func<Vector, bool>(SingleExclusion);
            }
            result = MakeCollision(GetCollision(Velocity * frame, singleExclusion), Velocity * frame);
            // An airborne hit outside -epsilon to 1 is discarded; a valid one may be redirected to
            // a nearby corner.
            if (result.percent <= -Calc.epsilon || result.percent > 1)
            {
                result = new VectorCollision(Vector.Null, 1);
            }
            if (result.v.Exists)
            {
                CalculateLeeway(frame, ref result);
            }
        }
        return result;
    }

    private void PhysicsUpdate(double frame = 1, int count = 100)
    {
        prevPosition = position;
        if (frame <= 0)
        {
            // A step with nothing left to travel is only logged.
            Debug.LogError("too much frame: " + frame);
        }
        else if (count == 0)
        {
            // Each recursion lowers count from 100; running out throws rather than looping
            // forever.
            throw new StackOverflowException("Too many physics updates in a frame.");
        }
        else
        {
            // Settling first keeps a grounded body snapped to its contacts before it moves.
            Settle();
            if (!Velocity.IsZero)
            {
                if (Grounded && PreCollision(frame))
                {
                    PhysicsUpdate(frame, count - 1);
                    return;
                }
                VectorCollision collision = CalculateCollision(frame);
                // Nothing was hit while grounded, so the body checks whether it has walked off its
                // contacts.
                if (Grounded && !collision.v.Exists)
                {
                    CheckDetaching();
                }
                if (collision.v.Exists)
                {
                    if (!SpecialBehaviors(ref frame, collision.percent))
                    {
                        // FullCollide spends the hit fraction and the remainder is simulated
                        // again; a hit at 0.4 of frame 1 recurses with 0.6.
                        frame = FullCollide(frame, collision.v, collision.percent);
                        if (frame > 0)
                        {
                            PhysicsUpdate(frame, count - 1);
                        }
                    }
                    else
                    {
                        PhysicsUpdate(frame, count - 1);
                    }
                }
                else if (!SpecialBehaviors(ref frame, 1))
                {
                    if (!Velocity.IsZero)
                    {
                        // Free path: the body travels the whole step and, if grounded, snaps back
                        // onto its contact.
                        Position += Velocity * frame;
                    }
                    if (Grounded)
                    {
                        Settle();
                    }
                }
                else
                {
                    PhysicsUpdate(frame, count - 1);
                }
            }
        }
    }

    /// <summary>
    /// Holds the vector that was hit and the fraction of the step's displacement travelled before
    /// the hit.
    /// </summary>
    private struct VectorCollision
    {
        public Vector v;

        public double percent;

        public VectorCollision(Vector v, double percent)
        {
            this.v = v;
            this.percent = percent;
        }

        public static VectorCollision Min(params VectorCollision[] cols)
        {
            // Returns the earliest collision; the array must hold at least one entry.
            VectorCollision result = cols[0];
            if (cols.Length > 1)
            {
                for (int i = 1; i < cols.Length; i++)
                {
                    if (cols[i].percent < result.percent)
                    {
                        result = cols[i];
                    }
                }
            }
            return result;
        }
    }
}

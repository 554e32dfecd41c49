using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bird. Each fixed step it reads the input and sets its velocity for the surface it is on (or
/// the air, or its cloak flight); PhysicsObject then moves it against the level's surfaces, and
/// after that it meets the level's objects, drives the camera zones and advances its animator.
/// Velocities are in units per fixed step.
/// </summary>
public class Player : PhysicsObject, ICollidesWith<DeathZone>, ICollidesWith<DeadlyParticle>, ICollidesWith<CameraZone>, ICollidesWith<CutsceneTrigger>
{
    [Serializable]
    public class PlayerModules
    {
        public PlayerAnimator anim;
        public PlayerFXController fx;
        public SceneStart sceneStart;
    }

    [Serializable]
    public class PlayerRefs
    {
        public BossfightController boss;
        public SpriteAnimController replacement;
    }

    public class AssistState
    {
        public bool ShowMesh;
        public bool ShowPromptMesh;
    }

    /// <summary>The gravity of the dream and boss code.</summary>
    public static readonly Coord DefaultGravity = new Coord(0, -0.4);

    // Running: top speed stays under the speed at which the animator shows a slide (10).
    private const double RunSpeed = 8;
    private const double RunAcceleration = 0.8;
    private const double Friction = 0.6;
    private const double AirAcceleration = 0.5;
    private const double MaxFallSpeed = 20;

    // Jumping: the take-off waits out the animator's crouch.
    private const double JumpHeight = 160;
    private const int JumpWindup = 3;
    private const double WallJumpPush = 6;

    // Walls and ceilings hold the bird this many steps once it stops moving along them.
    private const int StickTime = 30;
    private const double WallSlideSpeed = 3;
    private const double CrawlSpeed = 3;
    private const double LedgeSpeed = 4;
    // The fastest climb that vaults a ledge: the animator's vault plays a frame a step at it.
    private const double VaultSpeed = 5.6;

    // The surface dash, and the cloak flight.
    private const double DashSpeed = 20;
    private const int DashTime = 12;
    private const double CloakSpeed = 14;
    private const double CloakSteer = 0.15;
    private const double CloakGravity = 0.25;
    private const int CloakTime = 90;
    private const int MaxCloaks = 1;

    private const int DeathTime = 60;

    public PlayerModules Modules = new PlayerModules();

    public PlayerRefs Refs = new PlayerRefs();

    public AssistState assistState = new AssistState();

    public bool ending;

    public bool facingRight = true;

    public int framesInLevel;

    private bool levelStarted;

    private Coord startPosition;

    private int jumpWindup;

    private int dashTimer;

    private int cloakTimer;

    private int deathTimer;

    private bool spritesShown = true;

    private Vector lastContact;

    private CameraZone touchedZone;

    public InputManager Input => MasterController.GetInput();

    public Checkpoint Checkpoint { get; set; }

    public bool CheckpointResetAvailable { get; set; }

    public bool Killed { get; private set; }

    public bool Hidden { get; set; }

    public Coord Dimensions => Hitbox.Bounds.Dimensions;

    public bool Cloaking { get; private set; }

    public int CloakCount { get; private set; }

    public bool CloakHidden { get; set; }

    public bool IsDashing => dashTimer > 0;

    public bool IsLedgeClimbing { get; private set; }

    public int SurfaceStick { get; private set; }

    public string TimeInLevel => Utils.FormatFrameTime(framesInLevel);

    private static double JumpSpeed => Calc.VelocityFromPeak(JumpHeight, DefaultGravity.y);

    private int InputX => Input.IsPositive(InputManager.Axis.X) ? 1 : Input.IsNegative(InputManager.Axis.X) ? -1 : 0;

    private int InputY => Input.IsPositive(InputManager.Axis.Y) ? 1 : Input.IsNegative(InputManager.Axis.Y) ? -1 : 0;

    private bool IsWall(Vector v)
    {
        return v.Exists && (v.GetKind == Vector.Kind.Right || v.GetKind == Vector.Kind.Left);
    }

    /// <summary>A press of the key within the input's recent window, taken once.</summary>
    private bool Pressed(InputManager.Key key)
    {
        return Input.IsPressedRecent(key) && Input.Catch(key);
    }

    /// <summary>The dash key, or a tap of the dash axis either way.</summary>
    private bool DashPressed()
    {
        return Pressed(InputManager.Key.Dash)
            || Input.IsPositiveRecent(InputManager.Axis.Dash) && Input.Catch(InputManager.Axis.Dash)
            || Input.IsNegativeRecent(InputManager.Axis.Dash) && Input.Catch(InputManager.Axis.Dash);
    }

    protected override void OnStart()
    {
        base.OnStart();
        Position = (Coord)transform.position;
        Gravity = DefaultGravity;
        if (Modules.anim == null)
        {
            Modules.anim = GetComponentInChildren<PlayerAnimator>();
        }
        if (Modules.fx == null)
        {
            Modules.fx = GetComponentInChildren<PlayerFXController>();
        }
        if (Modules.sceneStart == null)
        {
            Modules.sceneStart = GetComponentInChildren<SceneStart>();
        }
        if (Refs.boss == null)
        {
            Refs.boss = FindObjectOfType<BossfightController>();
        }
        Modules.anim.SetPlayer(this);
        foreach (PlayerModule module in new PlayerModule[] { Modules.fx, Modules.sceneStart })
        {
            module.player = this;
            module.Setup();
        }
        CloakCount = MaxCloaks;
        CheckpointResetAvailable = true;
        StartLevel();
    }

    /// <summary>
    /// PlayerPip places the bird at the level's entrance; in a level started on its own the
    /// management scene arrives a frame later, and the bird waits for it.
    /// </summary>
    private void StartLevel()
    {
        if (levelStarted || PlayerPip.Instance == null)
        {
            return;
        }
        levelStarted = true;
        PlayerPip.Instance.StartLevel(this);
        startPosition = Position;
        MasterController.GetCamera().ForcePosition(Position);
    }

    protected override void BehaviorUpdate()
    {
        StartLevel();
        if (!levelStarted)
        {
            return;
        }
        if (Killed)
        {
            deathTimer--;
            if (deathTimer <= 0)
            {
                Checkpoint.LoadCheckpoints(this);
            }
            return;
        }
        if (Input.IsPressed(InputManager.Key.Reset) && Input.Catch(InputManager.Key.Reset))
        {
            // The pause menu forces the key down; it is let go here.
            if (Input.HasForcible(InputManager.Key.Reset))
            {
                Input.SetForcible(InputManager.Key.Reset, false);
            }
            if (Checkpoint == null)
            {
                Checkpoint.FullResetCheckpoints(this);
                return;
            }
            if (CheckpointResetAvailable)
            {
                Checkpoint.LoadCheckpoints(this);
                return;
            }
        }

        if (InputX != 0)
        {
            facingRight = InputX > 0;
        }
        else if (Velocity.x != 0 && !IsWall(Contact))
        {
            facingRight = Velocity.x > 0;
        }

        if (Modules.sceneStart.p_canCloak && !Cloaking && CloakCount > 0 && Pressed(InputManager.Key.Cloak))
        {
            StartCloak();
        }
        if (Cloaking)
        {
            Fly();
            return;
        }
        if (!Grounded)
        {
            jumpWindup = 0;
            dashTimer = 0;
            IsLedgeClimbing = false;
            SurfaceStick = 0;
            Air();
            return;
        }
        if (CloakCount < MaxCloaks && Contact.GetKind == Vector.Kind.Ground)
        {
            CloakCount = MaxCloaks;
            Modules.fx.cloakTrail.Clear();
            Modules.fx.RegainCloakFX();
        }
        if (IsDashing)
        {
            dashTimer--;
        }
        else if (Modules.sceneStart.p_canWind && DashPressed())
        {
            Dash();
            return;
        }
        if (Modules.sceneStart.p_canJump && jumpWindup == 0 && Pressed(InputManager.Key.Jump))
        {
            if (Contact.GetKind == Vector.Kind.Ceiling)
            {
                Drop();
                return;
            }
            jumpWindup = JumpWindup;
            Modules.anim.WindupJump();
        }
        switch (Contact.GetKind)
        {
            case Vector.Kind.Ground:
                IsLedgeClimbing = false;
                Run();
                break;
            case Vector.Kind.Ceiling:
                IsLedgeClimbing = false;
                Crawl();
                break;
            default:
                Cling();
                break;
        }
        if (jumpWindup > 0 && --jumpWindup == 0)
        {
            Jump();
        }
    }

    /// <summary>
    /// Runs along the ground toward the input, up to the top speed; a dash keeps its speed until it
    /// ends, then friction brings it down.
    /// </summary>
    private void Run()
    {
        Coord along = Contact.Normalized;
        double speed = Velocity.Dot(along);
        double target = InputX * RunSpeed * Math.Sign(along.x);
        if (!IsDashing)
        {
            bool pushing = InputX != 0 && Math.Abs(speed) <= RunSpeed && Math.Sign(target) != -Math.Sign(speed);
            speed = MoveToward(speed, target, pushing ? RunAcceleration : Friction + RunAcceleration * Math.Abs(InputX));
        }
        Velocity = along * speed;
    }

    /// <summary>
    /// On a wall the bird keeps moving up while it has the speed, holds on for SurfaceStick steps once
    /// it stops, then slides down. Pushing away lets go; near the top it vaults onto the ledge.
    /// </summary>
    private void Cling()
    {
        Coord up = Contact.Normalized.y > 0 ? Contact.Normalized : -Contact.Normalized;
        Coord away = Contact.Normalized.TurnLeft;
        if (InputX != 0 && Math.Sign(InputX) == Math.Sign(away.x) && jumpWindup == 0)
        {
            Velocity = away;
            Detach();
            return;
        }
        double speed = Velocity.Dot(up);
        if (!IsDashing)
        {
            if (speed > 0)
            {
                speed = Math.Max(speed + Gravity.Dot(up), 0);
            }
            else if (SurfaceStick > 0)
            {
                if (SurfaceStick == StickTime)
                {
                    Modules.anim.StopCorner();
                }
                SurfaceStick--;
                speed = 0;
            }
            else
            {
                speed = Math.Max(speed + Gravity.Dot(up), -WallSlideSpeed);
            }
        }
        Velocity = up * speed;

        bool startOnTop = Contact.Start.y > Contact.End.y;
        Coord top = startOnTop ? Contact.Start : Contact.End;
        Vector over = startOnTop ? Contact.Head : Contact.Tail;
        double overAngle = startOnTop ? (double)Contact.HeadAngle : (double)Contact.TailAngle;
        bool climbing = speed > 0 && speed <= VaultSpeed && over.Exists && overAngle < 0 && Position.y + Dimensions.y * 0.5 > top.y;
        if (climbing && !IsLedgeClimbing)
        {
            Modules.anim.StartLedge();
        }
        IsLedgeClimbing = climbing;
    }

    /// <summary>
    /// Under a ceiling the bird crawls with the input while it holds on, then drops.
    /// </summary>
    private void Crawl()
    {
        if (SurfaceStick > 0)
        {
            SurfaceStick--;
            Velocity = Contact.Normalized * (InputX * CrawlSpeed * Math.Sign(Contact.Normalized.x));
        }
        else
        {
            Drop();
        }
    }

    private void Drop()
    {
        Velocity = Gravity;
        Detach();
    }

    private void Air()
    {
        Velocity += Gravity;
        double vx = Velocity.x;
        if (InputX != 0 && (Math.Abs(vx) < RunSpeed || Math.Sign(vx) != InputX))
        {
            vx = MoveToward(vx, InputX * RunSpeed, AirAcceleration);
        }
        Velocity = new Coord(vx, Math.Max(Velocity.y, -MaxFallSpeed));
    }

    /// <summary>
    /// Off the ground straight up from the surface; off a wall also pushed away from it.
    /// </summary>
    private void Jump()
    {
        Coord away = Contact.Normalized.TurnLeft;
        Coord velocity = IsWall(Contact) ? new Coord(away.x * WallJumpPush, JumpSpeed * 0.9) : Velocity + away * JumpSpeed;
        Vector from = Contact;
        Velocity = velocity;
        Detach();
        Modules.anim.StartJump();
        Modules.fx.JumpFX(velocity.V3, from);
    }

    /// <summary>
    /// Along the surface: the way the bird faces on floors and ceilings, up a wall (down with the
    /// dash axis held down).
    /// </summary>
    private void Dash()
    {
        Coord along = Contact.Normalized;
        int direction;
        if (IsWall(Contact))
        {
            direction = Math.Sign(along.y) * (Input.IsNegative(InputManager.Axis.Dash) ? -1 : 1);
        }
        else
        {
            direction = Math.Sign(along.x) * (facingRight ? 1 : -1);
        }
        Velocity = along * direction * DashSpeed;
        dashTimer = DashTime;
        jumpWindup = 0;
        Modules.anim.Dash();
        Modules.fx.DashFX(DashSpeed, Contact, direction);
    }

    private void StartCloak()
    {
        CloakCount--;
        Cloaking = true;
        dashTimer = 0;
        jumpWindup = 0;
        cloakTimer = CloakTime;
        Modules.anim.Fly();
    }

    /// <summary>
    /// While the cloak key is held the bird flies at the cloak speed, turning toward the input (or
    /// keeping its heading), and gravity barely pulls; on a surface it slides.
    /// </summary>
    private void Fly()
    {
        Coord aim = new Coord(InputX, InputY).NormOrZero;
        if (aim.IsZero)
        {
            aim = Velocity.IsZero ? new Coord(facingRight ? 1 : -1, 0) : Velocity.Norm;
        }
        Velocity = Coord.Lerp(Velocity, aim * CloakSpeed, CloakSteer);
        if (!Grounded)
        {
            Velocity += Gravity * CloakGravity;
        }
        Modules.anim.Fly();
        cloakTimer--;
        if (cloakTimer <= 0 || !Input.IsPressed(InputManager.Key.Cloak))
        {
            EndCloak();
        }
    }

    private void EndCloak()
    {
        Cloaking = false;
        Modules.fx.EndCloakFX();
        Modules.fx.cloakTrail.Clear();
    }

    private static double MoveToward(double value, double target, double step)
    {
        return value < target ? Math.Min(value + step, target) : Math.Max(value - step, target);
    }

    /// <summary>
    /// Dashes and flight keep their speed round corners; landing from the air keeps only the part
    /// along the surface.
    /// </summary>
    protected override bool ConserveMomentum(Vector previous, Vector current)
    {
        return IsDashing || Cloaking || (previous.Exists && !IsWall(current));
    }

    /// <summary>
    /// Past the top of a wall the bird climbing it follows round onto the ledge; off any other edge
    /// it leaves the surface.
    /// </summary>
    protected override bool OnOffEdge(double t, double frame)
    {
        return IsLedgeClimbing;
    }

    protected override void OnLand(Vector previous, Vector current, Coord originalVelocity)
    {
        if (IsLedgeClimbing && IsWall(previous) && current.GetKind == Vector.Kind.Ground)
        {
            // Onto the ledge, toward the side the wall was on.
            Velocity = current.Normalized * Math.Sign(current.Normalized.Dot(previous.Angle.TurnRight)) * LedgeSpeed;
        }
    }

    /// <summary>
    /// In a corner the bird stands on the floor, unless it pushes into the wall: then it turns the
    /// corner onto the wall.
    /// </summary>
    protected override void PickContact(List<Vector> multi, ref Vector def)
    {
        foreach (Vector v in multi)
        {
            if (IsWall(v) && Math.Sign(InputX) == Math.Sign(new Coord(v.Angle.TurnRight).x))
            {
                def = v;
                return;
            }
        }
        foreach (Vector v in multi)
        {
            if (v.GetKind == Vector.Kind.Ground)
            {
                def = v;
                return;
            }
        }
    }

    protected override void PostPhysicsUpdate()
    {
        if (!levelStarted)
        {
            return;
        }
        framesInLevel++;
        touchedZone = null;
        MasterController.GetObjects().CheckCollisions<Player>(this);
        CameraZone.CollideAction(touchedZone, this);
        if (!Killed)
        {
            Touch(lastContact, Contact);
        }
        lastContact = Contact;

        if (!Grounded && !Cloaking && !Killed)
        {
            Modules.anim.UpdateFacing(facingRight);
        }
        Modules.anim.SetCloakOrdering(!Cloaking);
        ShowSprites();
        if (!CloakHidden && !Hidden && (Cloaking || CloakCount > 0))
        {
            Modules.fx.TrailStep();
        }
        Modules.anim.FrameUpdate();
    }

    /// <summary>
    /// What a change of surface shows: a landing from the air, or a turn from the floor onto a wall.
    /// Walls and ceilings start holding the bird.
    /// </summary>
    private void Touch(Vector previous, Vector current)
    {
        if (!current.Exists || current == previous)
        {
            return;
        }
        if (previous.Exists && previous.GetKind == Vector.Kind.Ground && IsWall(current))
        {
            Modules.anim.Corner();
        }
        else
        {
            Modules.anim.Land();
        }
        if (!previous.Exists)
        {
            Modules.fx.LandFX();
        }
        SurfaceStick = current.GetKind == Vector.Kind.Ground ? 0 : StickTime;
    }

    public void CollisionAction(DeathZone other)
    {
        Kill();
    }

    public void CollisionAction(DeadlyParticle other)
    {
        if (Killed)
        {
            return;
        }
        other.ApplyKnockback(this);
        other.Consume();
        Kill();
    }

    public void CollisionAction(CameraZone other)
    {
        if (touchedZone == null)
        {
            touchedZone = other;
        }
    }

    public void CollisionAction(CutsceneTrigger other)
    {
        other.Trigger();
    }

    /// <summary>
    /// The death animation plays where the bird died; then the checkpoint is loaded.
    /// </summary>
    private void Kill()
    {
        if (Killed)
        {
            return;
        }
        Killed = true;
        deathTimer = DeathTime;
        Cloaking = false;
        dashTimer = 0;
        IsLedgeClimbing = false;
        jumpWindup = 0;
        Velocity = Coord.Zero;
        Modules.anim.Die();
    }

    /// <summary>
    /// With checkpoints disabled in the options none is kept, and a death goes back to the start.
    /// </summary>
    public void SaveCheckpoint(Checkpoint checkpoint)
    {
        if (GameObject.Find("DDCanvas").GetComponentInChildren<ValviRio.KingsBird.UI.PauseMenuSettings>().DisableCheckpoints)
        {
            return;
        }
        Checkpoint = checkpoint;
        CheckpointResetAvailable = true;
    }

    /// <summary>
    /// Back at the last checkpoint, or the start without one, at rest, with the cloak back, the
    /// effects cleared, the boss reset and the camera there at once.
    /// </summary>
    public void LoadCheckpoint()
    {
        Respawn(Checkpoint != null ? Checkpoint.FinalSpawnPosition : startPosition);
        if (Refs.boss != null)
        {
            Refs.boss.LoadCheckpoint();
        }
        MasterController.GetCamera().ForcePosition(Position);
    }

    /// <summary>
    /// The level from its start: no checkpoint, the time from zero.
    /// </summary>
    public void Restart()
    {
        Checkpoint = null;
        framesInLevel = 0;
        Respawn(startPosition);
    }

    private void Respawn(Coord position)
    {
        Position = position;
        Velocity = Coord.Zero;
        Detach();
        lastContact = Vector.Null;
        Killed = false;
        Cloaking = false;
        IsLedgeClimbing = false;
        SurfaceStick = 0;
        jumpWindup = 0;
        dashTimer = 0;
        CloakCount = MaxCloaks;
        CheckpointResetAvailable = true;
        Modules.anim.Respawn();
        Modules.fx.Clear();
    }

    public Coord GetStartPos()
    {
        return startPosition;
    }

    /// <summary>
    /// While the management scene is still the active one (a level loading from it) there is no
    /// input yet, and nothing to lock.
    /// </summary>
    public void TogglePlayerLock(bool locked)
    {
        if (Input != null)
        {
            Input.ToggleMovementLocked(locked);
        }
    }

    /// <summary>
    /// Locks the input for the rest of the scene, before a fade out or the ending.
    /// </summary>
    public void LockPlayer()
    {
        ending = true;
        TogglePlayerLock(true);
    }

    public void TogglePlayerSprites(bool show)
    {
        spritesShown = show;
        ShowSprites();
    }

    /// <summary>The bird unless hidden or stood in for; its cloak unless that is hidden too.</summary>
    private void ShowSprites()
    {
        Modules.anim.Renderer.enabled = spritesShown && !Hidden;
        Modules.fx.cloakTrail.gameObject.SetActive(spritesShown && !CloakHidden);
    }

    /// <summary>
    /// Moves the bird, with a new velocity if one is given. plantDown (negative) lowers it by up to
    /// that much onto a surface below; snapCamera puts the camera on it at once.
    /// </summary>
    public void Teleport(Coord pos, Coord? velocity = null, bool snapCamera = false, float plantDown = 0)
    {
        Position = pos;
        Velocity = velocity ?? Velocity;
        Detach();
        if (plantDown < 0)
        {
            Coord down = new Coord(0, plantDown);
            Vector ground = MasterController.GetCollisionVectors().CollisionShapeSweep(hitbox, down, null, -Calc.epsilon, Calc.epsilon);
            if (ground.Exists)
            {
                Position += down * Calc.Clamp01(hitbox.VectorSweep(ground, down));
                Contact = ground;
            }
        }
        if (snapCamera)
        {
            MasterController.GetCamera().ForcePosition(Position);
        }
    }

    /// <summary>
    /// The running velocity at top speed along the surface.
    /// </summary>
    public Coord MaxSpeed(Vector surface)
    {
        return surface.Nonzero.OfLength(RunSpeed);
    }
}

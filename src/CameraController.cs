/*
 * Moves a perspective camera each fixed step to follow the player and lets pluggable modifiers
 * bend the result. In OnFixedUpdate the private Tracker smooths its own position and velocity
 * toward the player, or toward what CameraPreModifier objects substitute. That position becomes
 * the CameraState target, CameraModifier objects report an extra offset and FOV delta, and Tick
 * commits the target while keeping the previous step. OnUpdate then calls Apply, which
 * interpolates between the previous and committed step and adds the modifier deltas.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValviRio.KingsBird;

using UnityEngine;
using UnityStandardAssets.CinematicEffects;

using UnityEngine.EventSystems;
using UnityEngine.UI;

using ValviRio.KingsBird.UI;

using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;

public class CameraController : GameplayObject {
    public PauseMenu pauseScript;
    /// <summary>
    /// Copied into state.AreaZoom every fixed step after the modifiers run, so it fixes the base
    /// FOV; modifier zoom only adds an FOV delta on top in Apply.
    /// </summary>
    public float defaultZoom = 1;
    public CameraState state;

    [NonSerialized]
    public bool disablePlaySpace = true;

    [HideInInspector]
    public float fovTarget;

    [HideInInspector]
    public bool cutsceneControlled = false;

    private Tracker tracker;
    private ParallaxMover parallaxMover;
    public const bool FORCE_BLOOM = true;

    [NonSerialized]
    public List<CameraModifier> modifiers;

    [NonSerialized]
    public List<CameraPreModifier> preModifiers;
    /// <summary>
    /// Offset and FOV delta last written by the modifiers; they persist across steps, decay while
    /// no modifier is active, and are added to the camera in Apply.
    /// </summary>
    private Coord modifierOffset;
    private float modifierZoom;

    private void Start() {
        ManagementCamera.cam.gameObject.SetActive(false);
        parallaxMover = GetComponent<ParallaxMover>();
        state = new CameraState(GetComponent<UnityEngine.Camera>());
        tracker = new Tracker(MasterController.GetPlayer());
        modifierOffset = Coord.Zero;
        modifierZoom = 0;

        if (!Utils.HasComponent<Bloom>(this.gameObject)) {
            gameObject.AddComponent<Bloom>();
        }

        PauseMenuSettings holder = GameObject.Find("DDCanvas").GetComponentInChildren<PauseMenuSettings>();
        if (holder != null) {
            //Preload graphics settings into the holder.
            holder.Bloom = holder.Bloom;
            holder.BackgroundQualityIndex = holder.BackgroundQualityIndex;
            holder.SimulatedEffectsQuality = holder.SimulatedEffectsQuality;
            holder.SimulatedEffectsAutoAdjustment = holder.SimulatedEffectsAutoAdjustment;
        }

        // Finds event systems including inactive ones and destroys each one whose parent is
        // missing or not named DontDestroyOnLoadObjects(Clone), so only those under that object
        // survive.
        EventSystem[] allEventSystems = Utils.FindObjectsOfTypeIncludingInactive<EventSystem>().ToArray();
        foreach (EventSystem current in allEventSystems) {
            if ((current.transform.parent == null || current.transform.parent.name != "DontDestroyOnLoadObjects(Clone)")) {
                UnityEngine.Object.Destroy(current.gameObject);
            }
        }
    }

    public void Restart() {
        state = new CameraState(GetComponent<UnityEngine.Camera>());
        tracker = new Tracker(MasterController.GetPlayer());
    }

    protected override void OnFixedUpdate() {
        // CameraState is a struct, so Track and every modifier receive a copy; only the tracker
        // position and the ref offset and zoom come back.
        tracker.Track(state, preModifiers, disablePlaySpace);
        state.Position = tracker.Position;
        bool modified = false;

        if (modifiers != null) {
            foreach (var modifier in modifiers) {
                // The compound |= always evaluates Modify, so every modifier runs even after one
                // returned true; the modifiers in these files assign rather than add, so the last
                // active one decides.
                modified |= modifier.Modify(state, ref modifierOffset, ref modifierZoom);
            }
        }

        if (!modified) {
            // With no active modifier the deltas fade by 1% per step; an offset of 100 falls to
            // about 37 after 100 steps.
            modifierOffset *= 0.99;
            modifierZoom *= 0.99f;
        }

        // Set after the modifiers, so their changes to a copied AreaZoom never reach this state's
        // target FOV.
        state.AreaZoom = defaultZoom;
        // A percent of 1 makes the committed values equal the targets, while the old committed
        // values move into the previous slots used for interpolation.
        state.Tick(1);
    }

    protected override void OnUpdate() {
        if (cutsceneControlled) {
            return;
        }

        state.FocalDistance = parallaxMover.perspectiveLength;

        if (!PhysicsObject.SUPPRESS_SUBFRAME_UPDATE) {
            // Fraction of the fixed step already elapsed: with a 0.02 s step and Time.time 0.005 s
            // past Time.fixedTime it is 0.25, so the camera sits a quarter of the way from the
            // previous to the committed step.
            state.Apply((Time.time - Time.fixedTime) / Time.fixedDeltaTime, modifierOffset, modifierZoom);
        } else {
            state.Apply(1, modifierOffset, modifierZoom);
        }

        parallaxMover.UpdateParallax();
    }

    public void ForcePosition(Coord pos) {
        // Sets target, committed and previous positions together so no interpolation shows; the
        // FOV is not snapped.
        state.PositionSkip = pos;
        tracker.SkipTo(pos);
        modifierOffset = Coord.Zero;
        modifierZoom = 0;

        if (preModifiers != null) {
            foreach (var modifier in preModifiers)
                modifier.Reset();
        }

        if (modifiers != null) {
            foreach (var modifier in modifiers)
                modifier.Reset();
        }
    }

    public void AddModifier(CameraModifier mod) {
        if (modifiers == null)
            modifiers = new List<CameraModifier>();
        modifiers.Add(mod);
    }

    public void AddModifier(CameraPreModifier mod) {
        if (preModifiers == null)
            preModifiers = new List<CameraPreModifier>();
        preModifiers.Add(mod);
    }

    private void OnDestroy() {
        if (ManagementCamera.cam != null) {
            ManagementCamera.cam.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Holds three copies of position and FOV: target (written by tracking and zoom), real
    /// (committed by Tick) and prev (committed one step earlier). Width, height and zoom accessors
    /// read or write targetFOV through the focal distance.
    /// </summary>
    public struct CameraState {
        private UnityEngine.Camera cam;
        private Coord targetPosition, realPosition, prevPosition;
        private float targetFOV, realFOV, prevFOV;

        public CameraState(UnityEngine.Camera cam) {
            this.cam = cam;
            targetPosition = realPosition = prevPosition = (Coord)cam.transform.position;
            targetFOV = realFOV = prevFOV = cam.fieldOfView;
        }

        private int PixelWidth => cam.pixelWidth;
        private int PixelHeight => cam.pixelHeight;

        public void Tick(float percent) {
            prevPosition = realPosition;
            prevFOV = realFOV;

            realPosition = Coord.Lerp(realPosition, targetPosition, percent);
            realFOV = Mathf.LerpUnclamped(realFOV, targetFOV, percent);
        }

        public void Apply(float frameProgress, Coord offset, float zoomoffset) {
            cam.transform.position = ((Coord.Lerp(prevPosition, realPosition, Calc.Clamp(frameProgress, 0, 1)) + offset).V3 + new Vector3(0, 0, -FocalDistance));
            cam.fieldOfView = Mathf.Lerp(prevFOV, realFOV, frameProgress) + zoomoffset;

            foreach (UnityEngine.Camera childCam in Utils.GetComponentsInImmediateChildren<UnityEngine.Camera>(cam.transform)) {
                // Half the visible height at the focal distance, so orthographic children frame
                // the same height: 60° at distance 10 gives tan 30° × 10 ≈ 5.77.
                childCam.orthographicSize = Mathf.Tan(0.5f * Mathf.Deg2Rad * cam.fieldOfView) * FocalDistance;
            }
        }

        public float FocalDistance {
            get {
                // The camera sits on negative z; a z of -10 is a focal distance of 10.
                return -cam.transform.position.z;
            }
            set {
                cam.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, -value);
            }
        }

        public UnityEngine.Camera Camera => cam;

        public Coord Position {
            get {
                return targetPosition;
            }
            set {
                targetPosition = value;
            }
        }

        public Coord PositionSkip {
            get {
                return realPosition;
            }
            set {
                // Writing all three removes any interpolation on the next Apply.
                realPosition = value;
                prevPosition = value;
                targetPosition = value;
            }
        }

        public float RawFOVSkip {
            get {
                return realFOV;
            }
            set {
                realFOV = value;
                prevFOV = value;
                targetFOV = value;
            }
        }

        public Rectangle Rectangle {
            get {
                return new Rectangle(targetPosition, RawWidth, RawHeight);
            }
            set {
                Position = value.Center;
                RawHeight = (float)value.Dimensions.y;
            }
        }

        public float RawZoom {
            get {
                return RawHeight / PixelHeight;
            }
            set {
                RawHeight = value * PixelHeight;
            }
        }

        public float RawWidth {
            get {
                return RawHeight * AspectRatio;
            }
            set {
                RawHeight = value / AspectRatio;
            }
        }

        public float RawHeight {
            get {
                return 2 * Mathf.Tan(0.5f * Mathf.Deg2Rad * targetFOV) * FocalDistance;
            }
            set {
                // Inverse of the getter: atan(h / 2d) is half the angle in radians and × 360/π
                // doubles it into degrees, so a height of 20 at distance 10 gives 90°.
                targetFOV = Mathf.Atan(value / (FocalDistance * 2)) * 360 / Mathf.PI;
            }
        }

        public float RawFOV {
            get {
                return targetFOV;
            }
            set {
                targetFOV = value;
            }
        }

        public float AreaZoom {
            get {
                // RawHeight measured in units of 1080 × RawZoomFromAspect(AspectRatio); setting 2
                // doubles the height that 1 gives, and the getter undoes the setter.
                return RawHeight / (CameraSurrogate.RawZoomFromAspect(AspectRatio) * 1080f);
            }
            set {
                RawHeight = value * CameraSurrogate.RawZoomFromAspect(AspectRatio) * 1080f;
            }
        }

        public float AspectRatio {
            get {
                return (float)PixelWidth / PixelHeight;
            }
        }
    }

    /// <summary>
    /// Follows the player with its own position and velocity, blended by two adaptive rates:
    /// strictLerp grows as the aim point nears the view edge, lerp adds terms that grow with speed.
    /// </summary>
    private struct Tracker {
        private const double defaultLerp = 0.1;

        private Player player;
        private Coord position, velocity, targetVelocity;
        private double lerp, strictLerp;

        public Tracker(Player p) {
            player = p;
            position = p.Position;
            velocity = p.Velocity;
            targetVelocity = p.Velocity;
            lerp = strictLerp = defaultLerp;
        }

        public void Track(CameraState state, List<CameraPreModifier> modifiers, bool disablePlaySpace = false) {
            // While the player is killed and playing Death or Quillsplode, the camera coasts with
            // velocity decaying 10% per step.
            if (player.Killed && (player.Modules.anim.CurrentAnim == PlayerAnimator.Anims.Death || player.Modules.anim.CurrentAnim == PlayerAnimator.Anims.Quillsplode)) {
                velocity *= 0.9;
                position += velocity;
                return;
            }

            Coord targetVelocityDelta = targetVelocity;
            Coord playerPosition = player.Position;
            targetVelocity = player.Velocity;
            double minLerp = 0.01;
            if (modifiers != null) {
                foreach (var modifier in modifiers) {
                    // Pre-modifiers assign through out, so each overwrites position and velocity
                    // and the last in the list wins; minLerp is passed along by ref.
                    modifier.Modify(player, out playerPosition, out targetVelocity, ref minLerp);
                }
            }

            position += velocity;

            targetVelocityDelta = targetVelocity - targetVelocityDelta;

            Coord plainViewDimensions = new Coord(state.RawWidth, state.RawHeight);
            Coord screenCenter = playerPosition;

            Rectangle chasingRect = new Rectangle(screenCenter, plainViewDimensions.x, plainViewDimensions.y);

            if (!disablePlaySpace) {
                screenCenter = PlaySpace.GetPlaySpace(chasingRect).Center;
            }

            // Per-axis distance from the aim point as a fraction of half the view: 480 units off
            // in a 1920-wide view gives 0.5, and 1 is the edge.
            Coord positionDelta = ((position - screenCenter) / (plainViewDimensions * 0.5)).Abs;

            strictLerp = Calc.Lerp(defaultLerp,
                                   strictLerp,
                                   Math.Pow(Calc.Clamp01(Math.Max(positionDelta.x, positionDelta.y)), 2) * defaultLerp);

        #pragma warning disable

            // The speed terms are capped at 0.2 and 0.5 before squaring, adding at most 0.04 and
            // 0.25; a target speed of 10 with no change gives (10/50)² = 0.04. A change in target
            // velocity enlarges both denominators unless the player is cloaking.
            lerp = Calc.Lerp(
                defaultLerp,
                lerp,
                minLerp
                + Calc.Clamp01(
                    strictLerp
                    + Math.Pow(Calc.Clamp(velocity.Length * (velocity - targetVelocity).Length / (200 * (targetVelocityDelta.Length * (player.Cloaking ? 0 : 4) + 1)), 0, 0.2), 2)
                    + Math.Pow(Calc.Clamp(targetVelocity.Length / (50 * (targetVelocityDelta.Length * (player.Cloaking ? 0 : 4) + 1)), 0, 0.5), 2)
                )
            );

            if (!player.Grounded) {
                Coord velocityY = new Coord(0, Calc.Clamp(((targetVelocity.y - velocity.y) / 16) + ((playerPosition.y - position.y) / plainViewDimensions.y) * 2, player.Gravity.y * 2, 0));
                velocity += velocityY;
            }

            // Steers toward the target velocity plus a lead of half that velocity capped at 12 per
            // axis and shrunk by strictLerp; a target of (30, 0) gives a lead of at most (12, 0).
            velocity += (targetVelocity + (Coord.Clamp(targetVelocity / 2, -Coord.One * 12, Coord.One * 12) * (1 - strictLerp)) - velocity) * lerp;
            velocity *= 0.99;

            // Pulls toward the aim point by the largest of: minLerp × 2 scaled down by speed (0.02
            // at rest with minLerp 0.01, 0.01 at speed 16), strictLerp, and a term rising to 0.02
            // as distance reaches 512.
            position = Coord.Lerp(position,
                                  screenCenter,
                                  Math.Max(Math.Max(
                                    minLerp * 2 / (1 + targetVelocity.Length / 16),
                                    strictLerp),
                                    Calc.Lerp(0.0, 0.02, Math.Pow(Calc.Clamp01((position - screenCenter).Length / 512), 4))));

    #pragma warning restore
        }

        public void SkipTo(Coord position, Coord? velocity = null) {
            this.position = position;
            this.velocity = velocity ?? Coord.Zero;
            this.lerp = defaultLerp;
        }

        public Coord Position => position;
    }

    public abstract class CameraModifier {
        /// <summary>
        /// Gets a copy of the state; returning true marks offset and zoom live this step and stops
        /// their decay.
        /// </summary>
        public abstract bool Modify(CameraState state, ref Coord offset, ref float zoom);

        public virtual void Reset() {
            // No-op
        }
    }

    public abstract class CameraPreModifier {
        public abstract bool Modify(Player player, out Coord position, out Coord velocity, ref double minLerp);

        public virtual void Reset() {
            // No-op
        }
    }
}

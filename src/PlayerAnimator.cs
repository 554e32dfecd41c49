/*
 * Drives the player's sprite animation as a per-tick state machine. BuildBehaviors maps every
 * animation value to a handler method. Each handler reads the player's contact surface, velocity
 * and horizontal input, advances the fractional frame counter in `state`, and switches clips
 * through Set or base.Set. Public methods such as StartJump, Land, Dash, Die, Fly, Corner and
 * StartLedge let outside code force transitions between ticks. All of them share the single
 * `state` struct, and because they dereference `state.p`, SetPlayer must run before any handler or
 * public method that reads the player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Anim = PlayerAnimator.Anims;

public class PlayerAnimator : BaseAnimator<PlayerAnimator.Anims, PlayerAnimator.PlayerAnimData, PlayerAnimator.AnimsComparer> {
	/// <summary>
	/// Selects the death path: when true, Die plays Quillsplode, Dying only advances frames, and
	/// Land leaves death frames alone.
	/// </summary>
	public static readonly bool QUILLSPLODE = true;
	
	/// <summary>
	/// Each of the 35 values has a handler registered in BuildBehaviors, and several values share
	/// one handler.
	/// </summary>
	public enum Anims {
		Idle, IdleVar1, IdleUpH, IdleDnH, Run, RunUpH, RunDnH, JumpF1, JumpU1, Death, Wall, DashG, DashC, Fly, FlySlow, Corner, Ceiling, SlideG, SlideC, RunToIdle, IdleToRun, JumpF1ToIdle, WallDown, LedgeVault, DashW, Balance, RunTurn, RunToIdleUpH, RunToIdleDnH, RunToIdleFancy, RunToBalance, JumpF1ToBalance, JumpF1ToUpH, LandDnH, Quillsplode
	};
	/// <summary>
	/// Equality and hashing both use the enum's underlying integer value.
	/// </summary>
	public struct AnimsComparer : IEqualityComparer<Anims> {
		public bool Equals(Anims x, Anims y) {
			return x == y;
		}
		
		public int GetHashCode(Anims obj) {
			return ((int)obj).GetHashCode();
		}
	}
	
	
	
	/// <summary>
	/// Per-clip animation state. The frame is a float so handlers can advance at speeds like 1.5 or
	/// 0.75 per tick, and the whole-number frame is read through Frame.
	/// </summary>
	public struct PlayerAnimData : RootAnimator.IAnimState<PlayerAnimator.PlayerAnimData> {
		public enum PivotPoint {None, BottomRight, TopRight, TopLeft, BottomLeft};
		
		/// <summary>
		/// Stays unset until SetPlayer assigns it.
		/// </summary>
		public Player p;
		/// <summary>
		/// Handlers also write this directly, for example with an Arc result or a fixed phase
		/// number such as 40 or 61.
		/// </summary>
		public float frame;
		public Angle rotation;
		public PlayerAnimData.PivotPoint pivot;
		
		public PlayerAnimData(Player p, float frame) {
			this.p = p;
			this.frame = frame;
			this.rotation = 0;
			this.pivot = PivotPoint.None;
		}
		
		public int Frame {
			get {
				// The cast truncates toward zero, so 9.9 reads as frame 9.
				return (int) frame;
			}
		}
		
		public Quaternion Rotation {
			get {
				// Only z rotation is applied, which keeps the sprite in its 2D plane.
				return Quaternion.Euler(0, 0, (float) rotation);
			}
		}
		
		public Vector2 Pivot {
			get {
				// Returns the offset from the box centre to the named corner. For Dimensions (16,
				// 32), BottomRight gives (8, -16).
				switch (pivot) {
					case PivotPoint.BottomRight:	return new Vector2((float)p.Dimensions.x * 0.5f, -(float)p.Dimensions.y * 0.5f);
					case PivotPoint.TopRight:		return new Vector2((float)p.Dimensions.x * 0.5f, (float)p.Dimensions.y * 0.5f);
					case PivotPoint.TopLeft:		return new Vector2(-(float)p.Dimensions.x * 0.5f, (float)p.Dimensions.y * 0.5f);
					case PivotPoint.BottomLeft:		return new Vector2(-(float)p.Dimensions.x * 0.5f, -(float)p.Dimensions.y * 0.5f);
					default:						return Vector2.zero;
				}
			}
		}
		
		public Vector2 Offset {
			get {
				return Vector2.zero;
			}
		}
		/// <summary>
		/// Advances one frame, working on a copy because the struct is passed by value.
		/// </summary>
		public PlayerAnimator.PlayerAnimData DefaultFunc(){ return this + 1f; }
		/// <summary>
		/// `left` is a copy, so the caller's value is unchanged until it assigns the result.
		/// </summary>
		public static PlayerAnimData operator+(PlayerAnimator.PlayerAnimData left, float right) {
			left.frame += right;
			return left;
		}
		/// <summary>
		/// Wraps the frame, for example 75 % 72 gives 3.
		/// </summary>
		public static PlayerAnimator.PlayerAnimData operator%(PlayerAnimator.PlayerAnimData left, float right) {
			left.frame %= right;
			return left;
		}
	}
	
	
	
	/// <summary>
	/// Computed from vertical speed while the ledge climb is active, then reused to play out the
	/// rest of the vault after the climb ends.
	/// </summary>
	private double ledgeSpeed;
	/// <summary>
	/// Frames advanced per tick while in the looping run clips.
	/// </summary>
	public float runspeed = 1f;
	
	
	
	private bool Grounded {
		get {
			return state.p.Contact.Exists;
		}
	}
	
	private int InputX {
		get {
			// Collapses the X axis to -1, 0 or 1.
			return state.p.Input.IsReleased(InputManager.Axis.X) ? 0 : (state.p.Input.IsPositive(InputManager.Axis.X) ? 1 : -1);
		}
	}
	
	
	
	protected override void OnAwake() {
		Set(Anim.Idle);
	}
	
	
	/// <summary>
	/// A null argument leaves that field unchanged. Passing an animation resets the frame to
	/// `frame` or 0 after base.Set, and keeps rotation and pivot unless they are given. Calling
	/// base.Set directly skips the frame reset, which is how handlers swap clips mid-play.
	/// </summary>
	private void Set(Anim? anim = null, float? frame = null, Angle? rotation = null, PlayerAnimator.PlayerAnimData.PivotPoint? pivot = null) {
		if (anim != null) {
			base.Set(anim.Value, state);
			state.frame = frame ?? 0;
		}
		else if (frame != null) {
			state.frame = frame.Value;
		}
		if (rotation != null) {
			state.rotation = rotation.Value;
		}
		if (pivot != null) {
			state.pivot = pivot.Value;
		}
	}
	
	/// <summary>
	/// Adds `amount`, then treats `max` (or the clip's Frames) as the limit. With loop set, it
	/// wraps to `newStart`, or otherwise subtracts the limit. If the frame is still at or past the
	/// limit, a transition starts the next clip at `newStart` or 0, which takes precedence over
	/// `max`. Failing that, an explicit `max` steps back by `amount`, so the frame holds just below
	/// it. For example, Increment(max: 9) at frame 8 goes to 9 and then back to 8.
	/// </summary>
	private void Increment(float amount = 1, bool loop = false, int? max = null, Anim? transition = null, int? newStart = null) {
		state.frame += amount;
		
		int atMax = max ?? Frames;
		
		if (loop && state.frame >= atMax) {
			state.frame = newStart ?? state.frame - atMax;
		}
		
		if (state.frame >= atMax) {
			if (transition != null) {
				Set(transition.Value, newStart ?? 0);
			}
			else if (max != null) {
				state.frame += -amount;
			}
		}
	}
	
	/// <summary>
	/// Maps a velocity onto frames around `peak`. In Jumping, a vertical velocity of 4 gives 4 ×
	/// -2.5 = -10, so frame 30. Rising therefore shows lower frames, and the result is clamped to
	/// peak ± width.
	/// </summary>
	private float Arc(float source, int peak, int width, float multiplier) {
		return peak + Calc.Clamp(source * multiplier, -width, width);
	}
	
	
	/// <summary>
	/// Airborne clears rotation and pivot. On a surface, diagonal quadrants pick the corner to
	/// pivot on, and the surface kind sets the rotation. Ground always gets 0 here, so the sprite
	/// stays upright on slopes.
	/// </summary>
	private void UpdateRotation() {
		if (!state.p.Contact.Exists) {
			Set(null, null, 0, PlayerAnimator.PlayerAnimData.PivotPoint.None);
		}
		else {
			switch (state.p.Contact.Angle.Quadrant) {
				case Angle.Q.Up:		case Angle.Q.Right:		case Angle.Q.Left:		case Angle.Q.Down:
					Set(null, null, null, PlayerAnimator.PlayerAnimData.PivotPoint.None);
					break;
				case Angle.Q.UpRight:
					Set(null, null, null, PlayerAnimator.PlayerAnimData.PivotPoint.BottomRight);
					break;
				case Angle.Q.UpLeft:
					Set(null, null, null, PlayerAnimator.PlayerAnimData.PivotPoint.TopRight);
					break;
				case Angle.Q.DownLeft:
					Set(null, null, null, PlayerAnimator.PlayerAnimData.PivotPoint.TopLeft);
					break;
				case Angle.Q.DownRight:
					Set(null, null, null, PlayerAnimator.PlayerAnimData.PivotPoint.BottomLeft);
					break;
			}
			
			switch (state.p.Contact.GetKind) {
				case Vector.Kind.Ground:	Set(null, null, 0, null);								break;
				case Vector.Kind.Right:		Set(null, null, state.p.Contact.Angle.TurnRight, null);	break;
				case Vector.Kind.Left:		Set(null, null, state.p.Contact.Angle.TurnLeft, null);	break;
				case Vector.Kind.Ceiling:	Set(null, null, state.p.Contact.Angle.Flip, null);		break;
			}
		}
	}
	
	/// <summary>
	/// Unlike UpdateRotation, ground uses the contact angle itself, so the sprite tilts with the
	/// slope and pivots on a bottom corner.
	/// </summary>
	private void UpdateRotationFeet() {
		if (!Grounded) {
			Set(null, null, 0, PlayerAnimator.PlayerAnimData.PivotPoint.None);
		}
		else {
			switch (state.p.Contact.GetKind) {
				case Vector.Kind.Ground:	Set(null, null, state.p.Contact.Angle,				null);	break;
				case Vector.Kind.Right:		Set(null, null, state.p.Contact.Angle.TurnRight,	null);	break;
				case Vector.Kind.Left:		Set(null, null, state.p.Contact.Angle.TurnLeft,		null);	break;
				case Vector.Kind.Ceiling:	Set(null, null, state.p.Contact.Angle.Flip,			null);	break;
			}
			
			switch (state.p.Contact.Angle.Quadrant) {
				case Angle.Q.UpRight:	case Angle.Q.Up:		Set(null, null, null, PlayerAnimator.PlayerAnimData.PivotPoint.BottomRight);	break;
				case Angle.Q.DownRight:	case Angle.Q.Down:		Set(null, null, null, PlayerAnimator.PlayerAnimData.PivotPoint.BottomLeft);		break;
				default:										Set(null, null, null, PlayerAnimator.PlayerAnimData.PivotPoint.None);			break;
			}
		}
	}
	
	private void UpdateRotationFly() {
		Set(null, null, 0, PlayerAnimator.PlayerAnimData.PivotPoint.None);
	}
	
	
	
	/// <summary>
	/// Syncs facing, then starts IdleToRun on any horizontal input, and reports whether it
	/// switched.
	/// </summary>
	private bool CheckRunning() {
		UpdateFacing(state.p.facingRight);
		
		if (InputX != 0) {
			Set(Anim.IdleToRun);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// With no input, picks the run-to-idle clip that matches the idle the slope or edge calls for.
	/// </summary>
	private bool CheckIdle() {
		if (InputX == 0) {
			PickIdleAnim(false, false);
			// Passing setOther true lets PickIdleAnim also apply the balance rotation and pivot.
			switch (PickIdleAnim(true, false)) {
				case Anim.IdleDnH:		Set(Anim.RunToIdleDnH);		break;
				case Anim.IdleUpH:		Set(Anim.RunToIdleUpH);		break;
				case Anim.Balance:		Set(Anim.RunToBalance);		break;
				default:				Set(Anim.RunToIdle);		break;
			}
			return true;
		}
		return false;
	}
	
	private bool CheckAirborne() {
		if (!Grounded) {
			// Frame 40 is the peak of Jumping's velocity-driven phase, so falling starts mid-arc.
			Set(Anim.JumpF1, 40f);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Like CheckRunning, but only reports input and never switches clips.
	/// </summary>
	private bool CheckFacing() {
		UpdateFacing(state.p.facingRight);
		
		if (InputX != 0) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns rise over run of the contact surface, signed so that positive means uphill in the
	/// facing direction. Direction (4, 2) while facing right gives 0.5, which is the uphill
	/// threshold, and facing left gives -0.5. A vertical direction gives ±1.
	/// </summary>
	private double GetSlope() {
		Coord slopeCalc = state.p.Contact.Nonzero;
		return (slopeCalc.y / Math.Abs((slopeCalc.x == 0) ? (slopeCalc.y) : slopeCalc.x)) * ((state.p.facingRight) ? 1 : -1);
	}
	
	private void SetWall() {
		if (state.p.Velocity.y < 0) {
			// Falling starts WallDown at 9. That clip's loop returns to 27, so its early frames
			// are not replayed.
			Set(Anim.WallDown, 9f);
		}
		else {
			Set(Anim.Wall);
		}
	}
	
	
	
	/// <summary>
	/// Checks in priority order: steep uphill, steep downhill, within 16 of the contact's head with
	/// a Right surface beyond it, the same at the tail with Left, then the random idle variant.
	/// Returns the current clip when none apply. setOther also applies side effects, and
	/// doVariation allows the variant.
	/// </summary>
	private Anim PickIdleAnim(bool setOther = false, bool doVariation = false) {
		double slope = GetSlope();
		if (slope >= 0.5) {
			return Anim.IdleUpH;
		}
		else if (slope <= -0.5) {
			return Anim.IdleDnH;
		}
		else if (state.p.Hitbox.DistancePastHead(state.p.Contact) < 16 && state.p.Contact.Head.GetKind == Vector.Kind.Right) {
			if (setOther) {
				// The rotation is the angle from the contact start to the box's top-left corner,
				// minus the angle of the in-box vector from (-0.1w, -0.5h) to that corner.
				// Pivoting on the top-left corner by this amount aligns that vector with the line
				// to the ledge point.
				Angle deltaAngle = new Angle(state.p.Position + state.p.Dimensions * new Coord(-0.5, 0.5) - state.p.Contact.Start) - new Angle((state.p.Dimensions * new Coord(-0.5, 0.5)) - (state.p.Dimensions * new Coord(-0.1, -0.5)));
				Set(rotation: deltaAngle, pivot: PlayerAnimator.PlayerAnimData.PivotPoint.TopLeft);
			}
			return Anim.Balance;
		}
		else if (state.p.Hitbox.DistancePastTail(state.p.Contact) < 16 && state.p.Contact.Tail.GetKind == Vector.Kind.Left) {
			if (setOther) {
				Angle deltaAngle = new Angle(state.p.Position + state.p.Dimensions * new Coord(0.5, 0.5) - state.p.Contact.End) - new Angle((state.p.Dimensions * new Coord(0.5, 0.5)) - (state.p.Dimensions * new Coord(0.1, -0.5)));
				Set(rotation: deltaAngle, pivot: PlayerAnimator.PlayerAnimData.PivotPoint.TopRight);
			}
			return Anim.Balance;
		}
		else if (doVariation) {
			switch (CurrentAnim) {
				case Anim.Idle: {
						// `value / p < 1` means `value < p`, where p = 1 - 0.5^(dt/8), giving a
						// 50% chance of the variant within any 8 seconds of Idle. At dt = 1/60, p
						// is about 0.00144 per tick.
						if (UnityEngine.Random.value / (1f - Mathf.Pow(0.5f, Time.deltaTime / 8f)) < 1) {
							if (setOther) {
								state.frame = 0;
							}
							return Anim.IdleVar1;
						}
						break;
				}
				case Anim.IdleVar1: break;
				// Any other idle-family clip, such as IdleUpH or Balance, falls back to Idle once
				// its condition no longer holds.
				default: return Anim.Idle;
			}
		}
		return CurrentAnim;
	}
	
	
	private void Idle() {
		UpdateRotation();
		// Each idle-family clip restarts as Idle when it ends, so IdleVar1 plays once.
		Increment(loop: false, transition: Anim.Idle);
		
		// The non-short-circuit `&` always runs both checks, so an airborne JumpF1 overrides an
		// IdleToRun set in the same tick.
		if (!CheckRunning() & !CheckAirborne()) {
			Set(PickIdleAnim(true, true), CurrentFrame);
		}
	}
	
	private void Running() {
		UpdateRotation();
		// Also runs during RunTurn, so RunTurn is advanced twice per tick: once by this looping
		// step and once by its own transition step below.
		Increment(runspeed, true);
		
		if (CurrentAnim == Anim.Run || CurrentAnim == Anim.RunDnH || CurrentAnim == Anim.RunUpH) {
			// These are the two foot-contact frames of the run cycle, compared as whole frames.
			if (CurrentFrame == 10 || CurrentFrame == 31) {
				PlayStepAudio();
			}
		}
		
		// flipX true means facing left, so a product of -1 means the input opposes the way the
		// sprite currently faces.
		if (((InputX * ((rend.flipX) ? -1 : 1)) == -1) && CurrentAnim != Anim.RunTurn) {
			PlayTurnAudio();
			Set(Anim.RunTurn);
		}
		else if (CurrentAnim == Anim.RunTurn) {
			Increment(transition: Anim.Run);
			if (CurrentAnim != Anim.RunTurn) {
				CheckFacing();
			}
			if (!CheckAirborne()) {
				CheckIdle();
			}
		}
		else if (!CheckFacing()) {
			Set(Anim.RunToIdle);
			CheckAirborne();
		}
		else if (!CheckAirborne()) {
			double slope = GetSlope();
			// Horizontal speed above 10, or any movement while cloaking, shows a slide instead of
			// a run.
			if (Math.Abs(state.p.Velocity.x) > 10 || (!state.p.Velocity.IsZero && state.p.Cloaking)) {
				if (CurrentAnim != Anim.SlideG) {
					Set(Anim.SlideG);
				}
			}
			else if (slope >= 0.5) {
				// Passing the current frame keeps the run cycle in step when the slope variant
				// changes.
				Set(Anim.RunUpH, CurrentFrame);
			}
			else if (slope <= -0.5) {
				Set(Anim.RunDnH, CurrentFrame);
			}
			else {
				Set(Anim.Run, CurrentFrame);
			}
		}
	}
	
	/// <summary>
	/// For the three run-to-idle clips, base.Set re-picks the variant by slope while keeping the
	/// frame. When the clip ends as Idle, Idle's logic runs in the same tick, and CheckRunning may
	/// still override it.
	/// </summary>
	private void GroundedToIdle() {
		if (!CheckAirborne()) {
			switch (CurrentAnim) {
				case Anim.RunToIdle: case Anim.RunToIdleDnH: case Anim.RunToIdleUpH: {
						double slope = GetSlope();
						if (slope >= 0.5) {
							base.Set(Anim.RunToIdleUpH, state);
						}
						else if (slope <= -0.5) {
							base.Set(Anim.RunToIdleDnH, state);
						}
						else {
							base.Set(Anim.RunToIdle, state);
						}
						break;
				}
			}
			UpdateRotation();
			Increment(transition: Anim.Idle);
			if (CurrentAnim == Anim.Idle) {
				Idle();
			}
			CheckRunning();
		}
	}
	
	private void IdleToRun() {
		UpdateRotation();
		// At 1.5 frames per tick an exact frame 35 can be skipped, so the footstep fires in the
		// window [35, 36.5), which exactly one tick lands in. For example, 34.5 goes to 36.0.
		Increment(1.5f, transition: Anim.Run);
		
		// Footsteps
		if (state.frame - 35 >= 0 && state.frame - 35 < 1.5) {
			PlayStepAudio();
		}
		
		if (!CheckAirborne()) {
			CheckIdle();
		}
	}
	
	
	/// <summary>
	/// Phases by frame. Up to 9 is a windup that holds below 9 until StartJump sets 10. Frames 10
	/// to 19 play the launch. Frames 20 to 60 follow vertical velocity, with Arc's range matching
	/// exactly. Frame 61 onward is the landing, which touching ground jumps to.
	/// </summary>
	private void Jumping() {
		UpdateRotation();
		if (state.frame <= 9) {
			UpdateRotation();
			Increment(max: 9);
		}
		else if (state.frame < 20) {
			Increment();
		}
		else if (state.frame <= 60) {
			state.frame = Arc((float) state.p.Velocity.y, 40, 20, -2.5f);
			
			if (Grounded) {
				state.frame = 61;
			}
		}
		else {
			if (CurrentAnim == Anim.JumpF1) {
				// The forward jump lands into JumpF1ToIdle, while JumpU1 goes straight to Idle.
				Increment(transition: Anim.JumpF1ToIdle);
			}
			else {
				Increment(transition: Anim.Idle);
			}
			
			if (state.frame > 70) {
				CheckRunning();
			}
			CheckAirborne();
		}
	}
	
	private void Dying() {
		if (QUILLSPLODE) {
			// Has no limit or transition, so the frame keeps growing past the clip's end.
			Increment(0.75f);
		}
		else if (state.frame <= 20) {
			Increment(2);
			if (Grounded) {
				if (state.p.Contact.GetKind == Vector.Kind.Ground) {
					state.frame = 81;
				}
			}
		}
		else if (state.frame <= 80) {
			float desiredFrame = Arc((float) state.p.Velocity.y, 50, 30, -2.5f);
			// Moves forward by at most 3 frames per tick. For example, from frame 30 toward 50,
			// (20) / 4 = 5 is clamped to 3, giving 33. When the target is behind, the clamp gives
			// 0 and Min jumps straight back to the target.
			state.frame = Math.Min(state.frame + Calc.Clamp((desiredFrame - state.frame) / 4f, 0f, 3f), desiredFrame);
			if (Grounded) {
				if (state.p.Contact.GetKind == Vector.Kind.Ground) {
					state.frame = 81;
				}
			}
		}
		else {
			UpdateRotationFeet();
			Increment();
			if (!Grounded) {
				// Leaving the ground while lying down returns to the mid-air phase.
				state.frame = 40;
			}
		}
	}
	
	private void Wall() {
		UpdateRotation();
		if (state.frame <= 10) {
			// Loops over the whole clip rather than the first 10 frames, and once the frame passes
			// 10 the velocity phase takes over.
			Increment(loop: true);
		}
		else if (state.frame <= 70) {
			// Arc(vy, 40, 30) spans 10 to 70, so the frame stays in this phase until WindupJump
			// sets 71.
			state.frame = Arc((float) state.p.Velocity.y, 40, 30, -2.5f);
		}
		else {
			Increment();
		}
		
		if (!CheckAirborne()) {
			if (state.p.Contact.GetKind == Vector.Kind.Ground) {
				Set(Anim.SlideG, 0);
			}
			else if (state.p.Contact.GetKind == Vector.Kind.Ceiling) {
				Set(Anim.SlideC, 0);
			}
		}
	}
	
	private void WallDown() {
		UpdateRotation();
		Increment(loop: true, newStart: 27);
		
		if (!CheckAirborne()) {
			if (state.p.Contact.GetKind == Vector.Kind.Ground) {
				Set(Anim.SlideG, 0);
			}
			else if (state.p.Contact.GetKind == Vector.Kind.Ceiling) {
				Set(Anim.SlideC, 0);
			}
		}
	}
	
	private void Ledging() {
		UpdateRotation();
		// Once the climb ends, the vault plays out at the stored speed. Below 1 frame per tick it
		// hands off to JumpF1 at frame 40 when frame 45 is reached, because the transition takes
		// precedence over `max`. Otherwise it plays to the end and goes to Idle.
		if (!Grounded || !state.p.IsLedgeClimbing) {
			if (ledgeSpeed < 1) {
				Increment((float) ledgeSpeed, max: 45, transition: Anim.JumpF1, newStart: 40);
			}
			else {
				Increment((float) ledgeSpeed, transition: Anim.Idle);
			}
		}
		else {
			Vector betweenHands = state.p.Contact;
			bool platformIsR = betweenHands.GetKind == Vector.Kind.Right;
			// Uses the surface end on the Right kind and the start otherwise, as the ledge point.
			Coord source = (platformIsR) ? betweenHands.End : betweenHands.Start;
			Coord head = state.p.Position + new Coord(0, state.p.Dimensions.y * 0.5);
			
			// Simplifies to 28 / (5·vy), so vy = 2 gives 2.8 frames per tick. A zero vy gives
			// infinity under double division.
			ledgeSpeed = 28 / (2 * state.p.Velocity.y / 0.4);
			
			// Maps head height, from the ledge point up to one body height above it, onto frames 0
			// to 22.
			state.frame = (int) Calc.Lerp(Calc.AlongClamp(head.y, source.y, source.y + state.p.Dimensions.y), 0, 22);
		}
	}
	
	
	private void Dashing() {
		UpdateRotation();
		if (Grounded && (state.p.Contact.GetKind == Vector.Kind.Left || state.p.Contact.GetKind == Vector.Kind.Right)) {
			CheckFacing();	// always face dash direction
		}
		// The first 14 frames of a ground dash play at double speed.
		if (CurrentAnim == Anim.DashG && CurrentFrame < 14) {
			Increment(2);
		}
		else {
			Increment();
		}
		
		// base.Set keeps the frame, so changing surfaces mid-dash continues the clip. Facing
		// follows velocity only when first entering DashG or DashC.
		if (state.p.Grounded) {
			switch (state.p.Contact.GetKind) {
				case Vector.Kind.Ground:	
					if (CurrentAnim != Anim.DashG) {
						if (state.p.Velocity.x != 0) {
							UpdateFacing(state.p.Velocity.x > 0);
						}
					}
					base.Set(Anim.DashG, state);
					break;
				case Vector.Kind.Right:		base.Set(Anim.DashW, state);		break;
				case Vector.Kind.Left:		base.Set(Anim.DashW, state);		break;
				case Vector.Kind.Ceiling:
					if (CurrentAnim != Anim.DashC) {
						if (state.p.Velocity.x != 0) {
							UpdateFacing(state.p.Velocity.x > 0);
						}
					}
					base.Set(Anim.DashC, state);	break;
			}
			
			if (!state.p.IsDashing) {
				bool landedOnFeet = false;
				switch (state.p.Contact.GetKind) {
					// Counts as landing on the ground when speed is within the surface's max speed
					// (+1 in squared terms). On a wall it must be below √2 times gravity.
					case Vector.Kind.Ground:	landedOnFeet = state.p.Velocity.LengthSqr <= state.p.MaxSpeed(state.p.Contact).LengthSqr + 1; break;
					case Vector.Kind.Left:		case Vector.Kind.Right:
						landedOnFeet = state.p.Velocity.LengthSqr < (state.p.Gravity.LengthSqr * 2);
						break;
				}
				if (landedOnFeet) {
					switch (state.p.Contact.GetKind) {
						case Vector.Kind.Ground:
							if (InputX != 0) {
								Set(Anim.Run);
							}
							else {
								Set(Anim.RunToIdleFancy);
							}
							break;
						case Vector.Kind.Left:		case Vector.Kind.Right:
							SetWall();
							UpdateFacing(state.p.facingRight);
							break;
						case Vector.Kind.Ceiling:
							Set(Anim.JumpF1, 40);
							UpdateFacing(!state.p.facingRight);
							break;
					}
				}
				else if (CurrentFrame >= Frames - 2) {
					switch (state.p.Contact.GetKind) {
						case Vector.Kind.Ground:	Set(Anim.SlideG); break;
						case Vector.Kind.Ceiling:	Set(Anim.SlideC, 40); break;
						case Vector.Kind.Left:		Set(Anim.Wall); break;
						case Vector.Kind.Right:		Set(Anim.Wall); break;
					}
				}
			}
		}
		else if (!state.p.IsDashing && CurrentFrame >= Frames * 0.3) {
			Set(Anim.JumpF1, 40f);
		}
	}
	
	private void Flying() {
		if (Grounded) {
			switch (state.p.Contact.GetKind) {
				case Vector.Kind.Ground:	
					if (CurrentAnim != Anim.SlideG) {
						Set(Anim.SlideG);
					}
					break;
				case Vector.Kind.Left:		case Vector.Kind.Right:
					Set(Anim.Fly, CurrentFrame);
					break;
				case Vector.Kind.Ceiling:
					if (CurrentAnim != Anim.SlideG) {
						Set(Anim.SlideC);
					}
					break;
			}
		}
		else {
			Set(Anim.Fly, CurrentFrame);
		}
		if (CurrentAnim == Anim.SlideC || CurrentAnim == Anim.SlideG) {
			Increment();
		}
		else {
			if (CurrentAnim == Anim.SlideC || CurrentAnim == Anim.SlideG) {
				Set(Anim.Fly);		// switch to properly facing anim
			}
			// Each of the 72 Fly frames is a 5° heading, and the velocity is mirrored when the
			// sprite is flipped.
			Angle desiredFrameRotation = new Angle(state.p.Velocity.x * ((rend.flipX) ? -1 : 1), state.p.Velocity.y);
			Angle currentFrameRotation = (Angle) (double) (state.frame * 360f / 72f);
			// Above speed 8, a heading already in Fly or within 20° snaps directly. Otherwise
			// FlySlow turns at most 5°, one frame, per tick.
			if (state.p.Velocity.Length > 8 && (CurrentAnim == Anim.Fly ||
			Math.Abs(desiredFrameRotation - currentFrameRotation) < 20)
			) {
				Set(Anim.Fly);
			}
			else {
				desiredFrameRotation = (Angle) Calc.Clamp((double) (desiredFrameRotation - currentFrameRotation), -5.0, 5.0) + currentFrameRotation;
				Set(Anim.FlySlow);
			}
			// Adding 72 before the modulo keeps negative angles in range. For example, -90° gives
			// -18 + 72 = 54, and 90° gives 18.
			state.frame = (int)(((double) desiredFrameRotation * 72 / 360 + 72) % 72);
			
			
			UpdateRotationFly();
			// When cloaking ends, the clip switches to FlySlow keeping the heading frame, and on
			// contact it drops into a landing.
			if (!state.p.Cloaking) {
				base.Set(Anim.FlySlow, state);
				if (Grounded) {
					Set(Anim.JumpF1, 40f);
					Land();
				}
			}
		}
	}
	
	private void Ceiling() {
		UpdateRotation();
		
		float speed = 4f;
		// Holds below a cycle shortened by SurfaceStick squared, but never below 45. For example,
		// a 100-frame clip with SurfaceStick 5 gives 75.
		int calcCeilingCycle = Math.Max(45, Frames - (state.p.SurfaceStick * state.p.SurfaceStick));
		Increment(speed, max: calcCeilingCycle);
		
		CheckAirborne();
	}
	
	private void Cornering() {
		UpdateFacing(state.p.facingRight);
		UpdateRotation();
		// Holds below frame 20 until StopCorner moves it to 21, then plays on into Wall at frame
		// 40.
		if (state.frame <= 20) {
			Increment(max: 20);
		}
		else {
			Increment(transition: Anim.Wall, newStart: 40);
		}
		
		CheckAirborne();
	}
	
	private void Sliding() {
		if (!Grounded) {
			Set(Anim.JumpF1, 40);
		}
		else {
			switch (state.p.Contact.GetKind) {
				// Each surface re-selects its clip with base.Set, keeping the frame. Walls show
				// Wall while moving up and WallDown otherwise, facing into the wall.
				case Vector.Kind.Ground:	base.Set(Anim.SlideG, state);
					if (state.p.Velocity.x != 0) {
						UpdateFacing(state.p.Velocity.x > 0);
					}
					UpdateRotationFeet();
					break;
				case Vector.Kind.Right:		base.Set((state.p.Velocity.y > 0) ? Anim.Wall : Anim.WallDown, state); UpdateFacing(true); UpdateRotation(); break;
				case Vector.Kind.Left:		base.Set((state.p.Velocity.y > 0) ? Anim.Wall : Anim.WallDown, state); UpdateFacing(false); UpdateRotation(); break;
				case Vector.Kind.Ceiling:	base.Set(Anim.SlideC, state);
					if (state.p.Velocity.x != 0) {
						UpdateFacing(state.p.Velocity.x > 0);
					}
					UpdateRotationFeet();
					break;
			}
			
			Increment();
			
			CheckAirborne();
			
			// Ending cloaking overrides everything above with RunToIdle.
			if (!state.p.Cloaking) {
				Set(Anim.RunToIdle);
			}
		}
	}
	
	protected override Behaviors BuildBehaviors() {
		Behaviors result = new Behaviors();
		
		result.Add(Anim.Idle, Idle);
		result.Add(Anim.Run, Running);
		result.Add(Anim.RunToIdle, GroundedToIdle);
		result.Add(Anim.IdleToRun, IdleToRun);
		result.Add(Anim.JumpF1, Jumping);
		result.Add(Anim.JumpU1, Jumping);
		result.Add(Anim.Death, Dying);
		result.Add(Anim.Wall, Wall);
		result.Add(Anim.DashG, Dashing);
		result.Add(Anim.DashC, Dashing);
		result.Add(Anim.DashW, Dashing);
		result.Add(Anim.Fly, Flying);
		result.Add(Anim.FlySlow, Flying);
		result.Add(Anim.Corner, Cornering);
		result.Add(Anim.Ceiling, Ceiling);
		result.Add(Anim.IdleVar1, Idle);
		result.Add(Anim.IdleUpH, Idle);
		result.Add(Anim.IdleDnH, Idle);
		result.Add(Anim.RunUpH, Running);
		result.Add(Anim.RunDnH, Running);
		result.Add(Anim.SlideG, Sliding);
		result.Add(Anim.SlideC, Sliding);
		result.Add(Anim.JumpF1ToIdle, GroundedToIdle);
		result.Add(Anim.WallDown, WallDown);
		result.Add(Anim.LedgeVault, Ledging);
		result.Add(Anim.Balance, Idle);
		result.Add(Anim.RunTurn, Running);
		result.Add(Anim.RunToIdleUpH, GroundedToIdle);
		result.Add(Anim.RunToIdleDnH, GroundedToIdle);
		result.Add(Anim.RunToIdleFancy, GroundedToIdle);
		result.Add(Anim.RunToBalance, GroundedToIdle);
		result.Add(Anim.JumpF1ToBalance, GroundedToIdle);
		result.Add(Anim.JumpF1ToUpH, GroundedToIdle);
		result.Add(Anim.LandDnH, GroundedToIdle);
		result.Add(Anim.Quillsplode, Dying);

		return result;
	}
	
	public void SetPlayer(Player player) {
		state.p = player;
	}
	
	public void UpdateFacing(bool facing) {
		// The flip is the inverse of facing right, and Running and Flying read rend.flipX with
		// that meaning.
		SetFlip(!facing);
	}
	
	public void WindupJump() {
		switch (state.p.Contact.GetKind) {
			case Vector.Kind.Ground:
				CheckFacing();
				if (InputX != 0) {
					// The clip starts at frame 0, where Jumping holds the windup until StartJump.
					Set(Anim.JumpF1);
				}
				else {
					Set(Anim.JumpU1);
				}
				break;
			case Vector.Kind.Left:	case Vector.Kind.Right:
				// Frame 71 is past Wall's velocity phase, so its final jump-off section plays.
				Set(Anim.Wall, frame: 71);
				if (Grounded) {
					UpdateFacing(state.p.Contact.GetKind == Vector.Kind.Right);
				}
				else {
					UpdateFacing(state.p.facingRight);
				}
				break;
		}
	}
	
	/// <summary>
	/// Ignored while dying. An existing jump skips to the launch at 10 and keeps its clip. From a
	/// wall it faces away from the surface.
	/// </summary>
	public void StartJump() {
		switch(CurrentAnim) {
			case Anim.Death: case Anim.Quillsplode:
				break;
			case Anim.JumpF1:	case Anim.JumpU1:
				CheckFacing();
				state.frame = 10;
				break;
			default:
				Set(Anim.JumpF1, 10);
				if (Grounded) {
					switch (state.p.Contact.GetKind) {
						case Vector.Kind.Right:	UpdateFacing(false);	break;
						case Vector.Kind.Left:	UpdateFacing(true);		break;
					}
				}
				else {
					CheckFacing();
				}
				break;
		}
	}
	
	public void Land() {
		switch (state.p.Contact.GetKind) {
			case Vector.Kind.Ground:
				switch (CurrentAnim) {
					case Anim.JumpF1:
						// The defaults give no rotation side effects. The default branch resumes
						// the jump's landing phase at 61.
						switch (PickIdleAnim()) {
							case Anim.IdleUpH:
								Set(Anim.JumpF1ToUpH);
								break;
							case Anim.IdleDnH:
								Set(Anim.LandDnH);
								break;
							case Anim.Balance:
								Set(Anim.JumpF1ToBalance);
								break;
							default:
								Set(Anim.JumpF1, 61);
								break;
						}
						break;
					case Anim.JumpU1:
						switch (PickIdleAnim()) {
							case Anim.IdleUpH:
								Set(Anim.JumpF1ToUpH);
								break;
							case Anim.IdleDnH:
								Set(Anim.LandDnH);
								break;
							case Anim.Balance:
								Set(Anim.JumpF1ToBalance);
								break;
							default:
								Set(Anim.JumpU1, 61);
								break;
						}
						break;
					case Anim.Death: case Anim.Quillsplode:
						if (QUILLSPLODE) {
							// do nothing
						}
						else if (state.p.Contact.GetKind == Vector.Kind.Ground) {
							// Skips ahead to the lying-down phase but never moves backward.
							state.frame = Math.Max(state.frame, 81f);
						}
						break;
					case Anim.Idle:
					case Anim.IdleVar1:
					case Anim.IdleUpH:
					case Anim.IdleDnH:
					case Anim.Run:
					case Anim.RunUpH:
					case Anim.RunDnH:
					case Anim.DashG:
					case Anim.DashC:
					case Anim.SlideG:
					case Anim.SlideC:
					case Anim.RunToIdle:
					case Anim.IdleToRun:
					case Anim.JumpF1ToIdle:
					case Anim.LedgeVault:
					case Anim.DashW:
					case Anim.Balance:
					case Anim.RunToIdleUpH:
					case Anim.RunToIdleDnH:
					case Anim.RunToIdleFancy:
					case Anim.RunToBalance:
					case Anim.JumpF1ToBalance:
					case Anim.JumpF1ToUpH:
					case Anim.LandDnH:
						break;
					// The remaining clips (Wall, WallDown, Fly, FlySlow, Corner, Ceiling and
					// RunTurn) land through JumpU1's landing phase.
					default:
						Set(Anim.JumpU1, 61);
						break;
				}
				break;
			case Vector.Kind.Right:		case Vector.Kind.Left:
				switch (CurrentAnim) {
					case Anim.Death:	case Anim.DashG:	case Anim.DashC:	case Anim.DashW: case Anim.Quillsplode:
						break;
					default:
						SetWall();
						if (Grounded) {
							UpdateFacing(state.p.Contact.GetKind == Vector.Kind.Right);
						}
						else {
							UpdateFacing(state.p.facingRight);
						}
						break;
				}
				break;
			case Vector.Kind.Ceiling:
				switch (CurrentAnim) {
					case Anim.Death:	case Anim.DashG:	case Anim.DashC: case Anim.Ceiling: case Anim.SlideG:	case Anim.SlideC: case Anim.DashW: case Anim.Quillsplode:
						break;
					default:			Set(Anim.Ceiling);		break;
				}
				break;
		}
	}
	
	/// <summary>
	/// Only acts on contact, so dashing in the air leaves the current clip.
	/// </summary>
	public void Dash() {
		if (Grounded) {
			UpdateFacing(state.p.facingRight);
			switch (state.p.Contact.GetKind) {
				case Vector.Kind.Ground:	Set(Anim.DashG);		break;
				case Vector.Kind.Right:		Set(Anim.DashW);		break;
				case Vector.Kind.Left:		Set(Anim.DashW);		break;
				case Vector.Kind.Ceiling:	Set(Anim.DashC);		break;
			}
		}
	}
	
	public void Die() {
		Set(QUILLSPLODE ? Anim.Quillsplode : Anim.Death);
	}
	
	public void Respawn() {
		Set(Anim.Idle);
	}
	
	/// <summary>
	/// On a surface, dash, slide and fly clips are kept. In the air, only Fly and FlySlow are, and
	/// anything else restarts FlySlow at frame 0.
	/// </summary>
	public void Fly() {
		if (Grounded) {
			switch (CurrentAnim) {
				case Anim.DashG: case Anim.DashC: case Anim.Fly: case Anim.FlySlow: case Anim.SlideG: case Anim.SlideC: case Anim.DashW:
					break;
				default:
					Set(Anim.FlySlow, frame: 0);
					break;
			}
		}
		else {
			switch (CurrentAnim) {
				case Anim.Fly:	case Anim.FlySlow:
					break;
				default:
					Set(Anim.FlySlow, frame: 0);
					break;
			}
		}
	}
	
	public void Corner() {
		Set(Anim.Corner);
	}
	
	public void StopCorner() {
		if (CurrentAnim == Anim.Corner && state.frame < 21) {
			state.frame = 21;
		}
	}
	
	/// <summary>
	/// Unity draws higher sortingOrder on top, so 2 puts the player in front and -1 behind other
	/// renderers in its sorting layer.
	/// </summary>
	public void SetCloakOrdering(bool playerFront) {
		if (playerFront) {
			rend.sortingOrder = 2;
		}
		else {
			rend.sortingOrder = -1;
		}
	}
	
	public void StartLedge() {
		Set(Anim.LedgeVault, CurrentFrame);
	}
	
	
	private void PlayStepAudio() {
		// Picks one of two footstep clips at random.
		AudioPool.PlayOneShot(SoundEffects.SFX[Utils.ChooseRandom(new string[]{"FootStep1", "FootStep2"})], 0.8f);
	}
	private void PlayTurnAudio() {
		AudioPool.PlayOneShot(SoundEffects.SFX["FootSlide"], 0.4f);
	}

	protected override void Update() {
		Layer layer = LayerManager.Manager.PlayerLayer;
		
		// These writes go to the shared material, so they reach every renderer using it, and they
		// run each frame before the base update. The secondary colour follows the player layer's
		// main colour.
		rend.sharedMaterial.SetInt("_DualColor", 1);
		rend.sharedMaterial.SetColor("_MainColor", Color.white);
		rend.sharedMaterial.SetColor("_SecondaryColor", layer.Main);
		
		base.Update();
	}
}

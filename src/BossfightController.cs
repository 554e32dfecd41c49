/*
 * Runs a four-phase boss fight. Each update eases the hit-pop scale, counts down frame-based
 * timers, updates the tutorial hint sprites and runs the movement routine for the current phase.
 * Attacks form a chain: ContinueRotation advances a per-phase iterator one step, each step
 * schedules one attack or pause on the timer list, and that timer's action calls Pause or
 * ContinueRotation to schedule the next step. DeadlyParticle hits, totem rebounds and FinalHit
 * lower health or raise phase, then call ResetRotation, which drops the iterator and all pending
 * timers so the next step fits the new state. Two camera modifiers and ColorChangeManager follow
 * this state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// phase (0 to 3) selects both the per-update movement and the attack sequence. health counts the
/// hits left in the current phase and is refilled to 4 each time phase advances.
/// </summary>
public class BossfightController : PhysicsObject, ICollidesWith<DeadlyParticle> {

	/// <summary>
	/// flyTo steps by 3 modulo 7, visiting indices 0, 3, 6, 2, 5, 1, 4 and then repeating. Since
	/// ElementAt indexes the sorted fly points with these values, at least seven FlyPoint objects
	/// must exist.
	/// </summary>
	private const int flyIncrement = 3;
	private const int flyMaximum = 7;
	private Coord startPosition;
	public Player player;
	public int health;
	public int phase;
	/// <summary>
	/// Time-scale factor. StartSlowMotion drops it to 0.1 and BehaviorUpdate raises it by 0.02 per
	/// update back to 1, which takes about 45 updates. Time.timeScale is set each update to this
	/// value times 0.8.
	/// </summary>
	private float slomo;
	private Timers timers = new Timers();
	/// <summary>
	/// Phase-1 flight tuning: flyLerp is the blend rate toward the wanted velocity, flySpeed turns
	/// distance into a wanted speed, and flyMaxSpeed caps that speed.
	/// </summary>
	private double flyLerp = 0.05;
	private double flySpeed = 0.1;
	private double flyMaxSpeed = 30;
	public BossfightAnimator animator;
	public BossfightSoundController sound;
	/// <summary>
	/// Hit-pop scale. Pop pushes 2, and every update pushes the current value minus 0.01, floored
	/// at 1. Above 1 it drives BossModifier, and above 1.6 it collapses otherZone.
	/// </summary>
	private Utils.UpdateLerping<float> scale = new Utils.UpdateLerping<float>(Mathf.Lerp);
	/// <summary>
	/// Each assignment moves the three hint sprites only 10% of the way to the new color, so
	/// callers set it every update. Going from alpha 0 toward 1, alpha reaches about 0.65 after 10
	/// updates.
	/// </summary>
	private Color TutorialColor {
		set {
			tut1.color = Utils.LinearLerp(tut1.color, value, 0.1f);
			tut2.color = Utils.LinearLerp(tut2.color, value, 0.1f);
			tut3.color = Utils.LinearLerp(tut3.color, value, 0.1f);
		}
	}
	public SpriteRenderer tut1, tut2, tut3;
	private Vector2 tutStartPos;
	/// <summary>
	/// Offset of the hint sprites from tutStartPos. Reads come from tut1 alone; writes move all
	/// three sprites together.
	/// </summary>
	private Vector2 TutorialPosition {
		get {
			return (Vector2)tut1.transform.position - tutStartPos;
		} set {
			tut1.transform.position = tutStartPos + value;
			tut2.transform.position = tutStartPos + value;
			tut3.transform.position = tutStartPos + value;
		}
	}

	/// <summary>
	/// Current attack sequence. When it is null, ContinueRotation builds a new one from
	/// PickRotation on its next call.
	/// </summary>
	private IEnumerator rotation;

	private GameObject clapFX;
	private GameObject lobFX;
	private GameObject burnFX;
	private GameObject battery;

	private CameraZone otherZone;
	
	protected override void OnStart() {
		base.OnStart();
		phase = 0;
		health = 4;
		animator = GetComponentInChildren<BossfightAnimator>();
		animator.state.boss = this;
		sound = GetComponent<BossfightSoundController>();
		otherZone = GameObject.FindObjectOfType<CameraZone>();
		Position = (Coord)transform.position;
		startPosition = Position;
		hitbox = new Rectangle(Position, 32, 96);
		player = MasterController.GetPlayer();

		slomo = 1;
		scale = 1f;

		//Add all available flypoints to a list
		flyPoints = MasterController.GetObjects().ListOutAllObjects<FlyPoint>();

		// burnFX must be found before ResetRotation below, because ResetRotation calls
		// burnFX.SetActive when clearing.
		burnFX = transform.parent.Find("BurnVisuals").gameObject;
		burnFX.SetActive(false);

		// Clears state and sets colors quickly but schedules no pause, so no attack runs until
		// Begin calls ContinueRotation.
		ResetRotation(false, true, true);

		// tutStartPos is still zero here, so the getter returns tut1's world position. That
		// position becomes the origin that later offsets are measured from.
		tutStartPos = TutorialPosition;

		// Every receptacle starts with a count of 1.
		foreach (FightReceptacle receptacle in MasterController.GetObjects().GetObjects<FightReceptacle>()) {
			receptacle.Count = 1;
		}

		if (phase == 2 && health > 0) {
			foreach (FightReceptacle receptacle in MasterController.GetObjects().GetObjects<FightReceptacle>()) {
				receptacle.UseForPhaseTwo(player);
			}
		}
		// Both camera modifiers hold this boss: BossModifier reacts to scale, and BossPreModifier
		// forwards the player's motion.
		MasterController.GetCamera().AddModifier(new BossModifier() {
			boss = this
		});
		MasterController.GetCamera().AddModifier(new BossPreModifier() {
			boss = this
		});
		battery = GameObject.Find("WindBattery");
		// Starts easing the hints toward transparent; BehaviorUpdate keeps setting the color every
		// update after this.
		TutorialColor = new Color(1f, 1f, 1f, 0f);
	}

	/// <summary>
	/// Starts the attack chain after OnStart, which left rotation null and scheduled nothing. This
	/// picks the phase's sequence and runs its first step.
	/// </summary>
	public void Begin() {
		ContinueRotation();
	}

	private void Pop() {
		scale.Push(2f);
	}

	/// <summary>
	/// Order matters here. Timers fire before collisions and before phase movement, so an attack or
	/// hit changes state that the same update's behavior then reads.
	/// </summary>
	protected override void BehaviorUpdate() {
		scale.Push(Mathf.Max(1, scale - 0.01f));
		// While the pop is above 1.6, otherZone is collapsed to zero scale; otherwise it gets a
		// fixed 5000 by 4000 scale.
		otherZone.transform.localScale = scale > 1.6f ? Vector3.zero : new Vector3(5000f, 4000f, 0f);
		timers.Decrement();
		if (slomo < 1) {
			slomo = Math.Min(1, slomo + 0.02f);
		}
		// Normal play runs at a 0.8 time scale, and slow motion scales that further.
		Time.timeScale = slomo * 0.8f;
		MasterController.GetObjects().CheckCollisions(this);
		// Phase 0 hint: it shows when the player meets any receptacle's CollisionCondition. It is
		// fully opaque if a LobOrb is also within that receptacle's radius plus 64, and faint at
		// 0.1 alpha otherwise.
		if (phase == 0) {
			bool tutShown = false;
			bool tutColor = false;
			LobOrb orb = MasterController.GetObjects().GetAny<LobOrb>();
			foreach (FightReceptacle receptacle in MasterController.GetObjects().GetObjects<FightReceptacle>()) {
				if (receptacle.CollisionCondition(player)) {
					tutShown = true;
					if (orb != null) {
						if ((orb.position - receptacle.Position).Length < receptacle.Radius + 64) {
							tutColor = true;
						}
					}
				}
			}
			if (!tutShown) {
				TutorialColor = new Color(1f, 1f, 1f, 0f);
			} else {
				if (tutColor) {
					TutorialColor = new Color(1f, 1f, 1f, 1f);
				} else {
					TutorialColor = new Color(1f, 1f, 1f, .1f);
				}
			}
		} else if (phase == 2 && health == 0) {
			// Phase 2 at health 0 has its own hint rules, which depend on receptacle counts, the
			// player's cloak direction and the targeted slam.
			bool tutShown = false;
			bool tutColor = false;
			bool tutIn = false;
			bool tutAll = false;
			foreach (FightReceptacle receptacle in MasterController.GetObjects().GetObjects<FightReceptacle>()) {
				// tutAll records that some receptacle is full, which draws the hint toward the
				// boss further down.
				if (receptacle.Count == Receptacle.MaxCount) {
					tutAll = true;
				}
				if (receptacle.CollisionCondition(player)) {
					if (receptacle.Count == 1) {
						tutShown = true;
					}
					if (receptacle.Count == 1) {
						tutIn = true;
						tutColor = false;
					}
					// The hint is fully opaque when CloakDirection is negative while a slam
					// targets another receptacle; the break stops later receptacles from changing
					// that. It is also fully opaque when CloakDirection is positive into a full
					// receptacle, unless a count-1 receptacle containing the player was met
					// earlier in the loop or is this one.
					if (receptacle.CloakDirection(player) < 0 && targetSlam != null && targetSlam.nearest != receptacle) {
						tutShown = true;
						tutColor = true;
						break;
					} else if (receptacle.CloakDirection(player) > 0 && receptacle.Count == Receptacle.MaxCount && !tutIn) {
						tutShown = true;
						tutColor = true;
					}
				}
			}
			// The hint drifts 5% per update toward 128 above the boss when the player has no
			// cloaks and some receptacle is full. Otherwise its offset shrinks 5% per update
			// toward tutStartPos, for example from 100 to 95.
			if (player.CloakCount == 0 && tutAll) {
				TutorialPosition += 0.05f * ((Vector2)transform.position + new Vector2(0f, 128f) - tutStartPos - TutorialPosition);
			} else {
				TutorialPosition *= 0.95f;
			}
			if (!tutShown) {
				TutorialColor = new Color(1f, 1f, 1f, 0f);
			} else {
				if (tutColor) {
					TutorialColor = new Color(1f, 1f, 1f, 1f);
				} else {
					TutorialColor = new Color(1f, 1f, 1f, .1f);
				}
			}
		} else {
			// Every other case hides the hint and snaps it back to its start.
			TutorialColor = new Color(1f, 1f, 1f, 0f);
			TutorialPosition = new Vector2(0f, 0f);
		}
		// phase is zero-based while the routine names count from one: phase 0 runs
		// PhaseOneBehavior, and so on up to phase 3, which runs EndOfFightBehavior. Any other
		// value runs nothing.
		switch (phase) {
		case 0:
			PhaseOneBehavior();
			break;
		case 1:
			PhaseTwoBehavior();
			break;
		case 2:
			PhaseThreeBehavior();
			break;
		case 3:
			EndOfFightBehavior();
			break;
		}
	}

	protected override void PostPhysicsUpdate() {
		animator.FrameUpdate();
	}

	private void PhaseOneBehavior() {
		// Damped spring toward startPosition: each update adds 0.001 of the offset, then applies
		// 5% damping. From 1000 units away this adds 1 to velocity.
		Velocity += (startPosition - Position) * 0.001;
		Velocity *= 0.95;
	}

	/// <summary>
	/// Fly points are gathered in OnStart. PhaseTwoBehavior sorts them by distance to the player
	/// each time it retargets.
	/// </summary>
	private List<FlyPoint> flyPoints;
	private int flyTo;
	private FlyPoint flyTarget;

	/// <summary>
	/// Seconds spent flying toward the current target, counted at a fixed 60 updates per second.
	/// Reaching 1 forces a retarget.
	/// </summary>
	private float flyTime;
	private const float framesPerSecond = 60;

	/// <summary>
	/// Slam point of the slam in progress. SlamAttack sets it, and it is cleared when the boss
	/// lifts off again.
	/// </summary>
	[HideInInspector]
	public SlamPoint targetSlam;
	/// <summary>
	/// True while PhaseThreeBehavior steers toward targetSlam or the start position. It is false
	/// between landing and lift-off, when velocity is damped instead.
	/// </summary>
	private bool flyingToSlam;
	/// <summary>
	/// Slam point chosen by CheckWillSlam and consumed by TrySlam at the next rotation step.
	/// </summary>
	[HideInInspector]
	public SlamPoint trySlam;
	public Sprite replace;

	private void PhaseTwoBehavior() {
		// Retargets when there is no target, the target is within 32 units, speed drops below 4, a
		// second has passed, or the boss did not move since the previous update.
		if (flyTarget == null || (((Coord)flyTarget.transform.position - Position).Length < 32 || Velocity.Length < 4 || flyTime >= 1 || prevPosition == Position)) {
			flyTo = (flyTo + flyIncrement) % flyMaximum;
			// Picks the flyTo-th nearest fly point to the player, so successive picks cycle
			// between near and far points.
			flyTarget = flyPoints.OrderBy(x => ((Coord)x.transform.position - player.Position).LengthSqr).ElementAt(flyTo);
			flyTime = 0;
		}
		flyTime += 1f / framesPerSecond;
		// Steering applies only while airborne; grounded motion is left to the physics and to
		// OnLand.
		if (flyTarget != null && !Grounded) {
			Coord goHere = (Coord)flyTarget.transform.position - Position;
			// While any timer other than the plain continueDelegate pause is pending, velocity is
			// scaled by 1 minus the square of the first timer's remaining time over 400. With 120
			// remaining, that factor is 0.91 per update.
			Velocity *= (timers.Any(x => x.Action != continueDelegate) ? 1 - (timers.First().Time / 400.0) * (timers.First().Time / 400.0) : 1);
			if (!goHere.IsZero) {
				// Wanted speed is 0.1 of the distance, capped at 30, but never below the current
				// speed. From 200 units away this gives 20, or 25 if the boss is already moving at
				// 25.
				double target = Math.Max(Velocity.Length, Math.Min(goHere.Length * flySpeed, flyMaxSpeed));
				if (!Velocity.IsZero) {
					double ourStrength = 0.005;
					double maxAngle = 0.3;
					Angle angleNow = new Angle(Velocity);
					Angle angleNext;
					// Inside the ±800 by ±360 box the boss heads for its target; outside it, the
					// boss heads back toward the origin.
					if (Position.y > -360 && Position.y < 360 && Position.x > -800 && Position.x < 800) {
						angleNext = new Angle(goHere);
					} else {
						angleNext = new Angle(-Position);
					}
					// Unless the wanted heading is exactly opposite, it is limited to 90 either
					// side of the current heading.
					if (angleNext != angleNow.Flip) {
						angleNext = Calc.Clamp(angleNext - angleNow, -90, 90) + angleNow;
					}
					// Rescales the Dot of the two headings from -1..1 to 0..1, so a heading that
					// barely agrees yields a weak turn.
					double fac = angleNext.Dot(angleNow) * 0.5 + 0.5;
					// The turn is capped both by 0.005 times speed and by 0.3 times fac. At speed
					// 20 with fac 1 that is min(0.1, 0.3) = 0.1.
					Angle change = angleNow.Lerp(angleNow.Lerp(angleNext, fac), Calc.Clamp(ourStrength * Velocity.Length, 0, fac * maxAngle)) - angleNow;
					Velocity += change;
					// Speed may grow toward the wanted speed by at most 1 per blend, and the clamp
					// never lowers it.
					Velocity = Coord.Lerp(Velocity, Velocity.OfLength(Calc.Clamp(target, Velocity.Length, Velocity.Length + 1)), flyLerp);
				}
				// Direct pull toward the target, weakened by speed: the blend is 0.05 at rest and
				// 0.0025 at speed 19.
				Velocity = Coord.Lerp(Velocity, goHere.OfLength(target), flyLerp / (1 + Velocity.Length));
			}
			if (!Velocity.IsZero) {
				// Gravity of 0.4 changes only the speed along the current heading. Moving straight
				// down adds 0.4, straight up removes 0.4, and moving sideways changes nothing.
				Velocity = Velocity.OfLength(Velocity.Length + Velocity.Norm.Dot(new Coord(0, -0.4)));
			} else {
				Velocity += new Coord(0, -0.4);
			}
		}
		// Landing on a FightDeathZone starts it at the contact point with 120.
		if (Grounded) {
			foreach (FightDeathZone fdz in MasterController.GetObjects().GetObjects<FightDeathZone>()) {
				if (fdz.Contains(Contact)) {
					fdz.BeginParticularOn(120, Contact);
				}
			}
		}
		// Receptacles with a positive count act as solid circles. The boss is pushed out to radius
		// plus 1, and any remaining inward velocity is projected onto the tangent.
		foreach (FightReceptacle fo in MasterController.GetObjects().GetObjects<FightReceptacle>()) {
			if (fo.Count <= 0) {
				continue;
			}
			if ((Position - fo.Position).Length < fo.Radius) {
				Position = fo.Position + (Position - fo.Position).OfLength(fo.Radius + 1);
				if (Velocity.Dot(fo.Position - Position) > 0) {
					Velocity = Velocity.Project((fo.Position - Position).TurnRight);
				}
			}
		}
	}

	private void PhaseThreeBehavior() {
		if (flyingToSlam) {
			// Without a target slam point, the boss returns to its start position.
			Coord flyTarget = startPosition;
			if (targetSlam != null) {
				flyTarget = targetSlam.transform.position;
			}
			Coord calculatedAdd = flyTarget - Position;
			// Adds a sideways push perpendicular to the offset: turned right when the target lies
			// to the right, left when it lies to the left, and none when the target is directly
			// above or below.
			if (calculatedAdd.x == 0) {
				calculatedAdd = Coord.Zero;
			} else {
				calculatedAdd = calculatedAdd.x > 0 ? calculatedAdd.TurnRight : calculatedAdd.TurnLeft;
			}
			// Push strength is the distance over 100, capped at 32.
			Velocity += calculatedAdd.NormOrZero * Math.Min((flyTarget - Position).Length / 100, 32);
			// Velocity moves 25% toward 0.1 of the offset each update. From 500 units away, that
			// aim is a speed of 50.
			Velocity += ((flyTarget - Position) * 0.1 - Velocity) * 0.25;
		} else {
			// Between landing and lift-off, the boss slows by 10% per update.
			Velocity *= 0.9;
		}
		// Looks for a slam point only while none is targeted, so trySlam waits for TrySlam at the
		// next rotation step.
		if (targetSlam == null) {
			CheckWillSlam();
		}
	}

	private void EndOfFightBehavior() {
		// Makes the player face the boss.
		player.facingRight = Position.x - player.Position.x > 0;
		// When the player is airborne or touching a non-ground contact, horizontal speed keeps 99%
		// per update and the player's Gravity is added scaled by -0.9. Falling faster than 1 is
		// also damped by 10% per update.
		if (!player.Grounded || player.Contact.GetKind != Vector.Kind.Ground) {
			player.Velocity = player.Velocity * new Coord(0.99, 1) + player.Gravity * -0.9;
			if (player.Velocity.y < -1) {
				player.Velocity *= new Coord(1, 0.9);
			}
		}
		// Once the player drops below -500 or the animation reaches its last frame, health is set
		// to -1, so GoToNext runs only once.
		if (player.Position.y < -500 || animator.CurrentFrame >= animator.Frames - 1) {
			if (health >= 0) {
				health = -1;
				Utils.FindObjectOfTypeIncludingInactive<EndPoint>().GoToNext(-1, false);
			}
		}
		if (battery != null) {
			// The battery sinks 1 unit per update.
			battery.transform.position += new Vector3(0, -1, 0);
		}
	}

	/// <summary>
	/// Momentum is kept only in phase 1. The default case covers every other phase, and the case 2
	/// label returns the same value.
	/// </summary>
	protected override bool ConserveMomentum(Vector previous, Vector current) {
		switch (phase) {
		case 1:
			return true;
		default:
			return false;
		case 2:
			return false;
		}
	}

	/// <summary>
	/// Returns false above speed 10. Otherwise it returns true only at the head end (t at most 0)
	/// or the tail end (t at least 1), and only when that end's angle exceeds -90.
	/// </summary>
	protected override bool OnOffEdge(double t, double frame) {
		if (Velocity.Length > 10) {
			return false;
		}
		if (t <= 0) {
			if (Contact.HeadAngle > -90) {
				return true;
			}
		}
		if (t >= 1) {
			if (Contact.TailAngle > -90) {
				return true;
			}
		}
		return false;
	}

	protected override void OnLand(Vector previous, Vector current, Coord originalVelocity) {
		switch (phase) {
		case 1:
			// In phase 1, landing from the air bounces the boss off the surface.
			if (!previous.Exists) {
				Coord jumpDir;
				// The launch direction is the incoming velocity projected onto the surface
				// direction. When the two are perpendicular, it is the surface direction at the
				// incoming speed.
				if (originalVelocity.Dot(current.Nonzero) != 0) {
					jumpDir = originalVelocity.Project(current.Nonzero);
				} else {
					jumpDir = current.Nonzero.OfLength(originalVelocity.Length);
				}
				// Low down (y at most -240), a mostly downward launch is reversed.
				if (Position.y <= -240 && jumpDir.y < 0 && Math.Abs(jumpDir.x) < Math.Abs(jumpDir.y)) {
					jumpDir *= -1;
				}
				// Speed is recomputed so that, under gravity -0.4, the peak is 128 higher than the
				// launch speed alone would reach.
				Velocity = jumpDir.Norm * Calc.VelocityFromPeak(Calc.PeakFromVelocity(jumpDir.Length, -0.4) + 128, -0.4);
				GameObject fx = player.Modules.fx.DashFX(Velocity.Length, current, Math.Sign(jumpDir.Dot(current.Nonzero)), Hitbox);
				if (fx != null) {
					// The dash effect, if one was made, goes to layer 12.
					fx.layer = 12;
				}
			} else {
				// Moving between surfaces keeps the incoming speed along the new surface, signed
				// by the direction it ran along the previous one.
				Velocity = current.Nonzero.OfLength(originalVelocity.Length * Math.Sign(originalVelocity.Dot(previous.Nonzero)));
			}
			break;
		case 2:
			// A landing faster than 20 after a slam has landed activates the slam point's
			// receptacle against the player.
			if (targetSlam != null && !flyingToSlam && originalVelocity.Length > 20) {
				targetSlam.nearest.BossActivate(player, this);
			}
			break;
		}
	}

	/// <summary>
	/// All attack methods share this shape. Windup effects start now, and a Timer fires the action
	/// after time updates. With continueRotation, the action then either pauses for pauseAfter
	/// updates, which ends in ContinueRotation, or continues at once when pauseAfter is 0.
	/// </summary>
	private void BoomAttack(int time, int pauseAfter = 0, bool continueRotation = true) {
		Action action = delegate {
			// The push direction runs from boss to player, blended halfway with the surface
			// tangent when the player is grounded.
			Coord left = (player.Position - (Coord)transform.position);
			if (player.Grounded) {
				left = Coord.Lerp(left.NormOrZero, player.Contact.Normalized.TurnLeft, 0.5);
			}
			// The player's velocity gains 15 along that direction and loses half its current
			// value. At (10, 0), moving straight away from the boss, it becomes (20, 0).
			player.Velocity += left.NormOrZero * 15 - (player.Velocity) * 0.5;
			ClapDo();
			AudioPool.PlayOneShot(sound.clap);
			if (continueRotation) {
				if (pauseAfter > 0) {
					Pause(pauseAfter);
				} else {
					ContinueRotation();
				}
			}
		};
		animator.WindupClap(time);
		ClapWindup(time);
		// The windup sound is given the windup length in seconds, which is time times
		// fixedDeltaTime.
		Utils.PlayOneShotFromEnd(sound.clapWindup, time * Time.fixedDeltaTime);
		timers.Add(new Timer(time, action));
	}

	private void SpawnAttack(int time, int spawnCount, int pauseAfter = 0, bool continueRotation = true) {
		Action action = delegate {
			// spawns holds only the latest batch of orbs.
			spawns.Clear();
			for (int i = 0; i < spawnCount; i++) {
				// Orbs are spaced 360 / spawnCount apart around the boss, starting at 271 and
				// placed 64 units out. With 4 orbs the angles are 271, 361, 451 and 541.
				Coord dir = new Coord(new Angle(271 + (double)i / spawnCount * 360));
				spawns.Add(ChaseOrb.Spawn(player, (Coord)transform.position + dir * 64, dir));
			}
			double count = 0;
			// The nearest orb gets homingPhase 0 and each farther one 0.1 less.
			foreach (ChaseOrb orb in spawns.OrderBy(x => (player.Position - x.Position).Length)) {
				orb.homingPhase = count;
				count -= 0.1;
			}
			if (continueRotation) {
				if (pauseAfter > 0) {
					Pause(pauseAfter);
				} else {
					ContinueRotation();
				}
			}
		};
		Action countdown = delegate {
			AudioPool.PlayOneShot(sound.snap);
		};
		animator.WindupSpawn(time);
		timers.Add(new Timer(time, action));
		// The snap sound plays 7 updates before the orbs appear.
		timers.Add(new Timer(time - 7, countdown));
	}

	private void LobAttack(int time, int pauseAfter = 0, bool continueRotation = true) {
		Action action = delegate {
			// Aims at the player or, if the player meets a receptacle's CollisionCondition,
			// halfway between the player and that receptacle. If several match, the last one wins.
			Coord target = player.Position;
			foreach (FightReceptacle rec in MasterController.GetObjects().GetObjects<FightReceptacle>()) {
				if (rec.CollisionCondition(player)) {
					target = Coord.Lerp(player.Position, rec.Position, 0.5);
				}
			}
			// The orb leaves at speed 16.
			LobOrb.Spawn(player, (Coord)transform.position, ((target - (Coord)transform.position).Norm) * 16);
			LobDo();
			AudioPool.PlayOneShot(sound.lobShoot);
			AudioPool.PlayLoop(null, "LobWindup", 0.25f, 0f, 0.25f, false);
			animator.state.speed = 1;
			animator.SetAngle(new Angle(player.Position - (Coord)transform.position));
			if (continueRotation) {
				if (pauseAfter > 0) {
					Pause(pauseAfter);
				} else {
					ContinueRotation();
				}
			}
		};
		LobWindup(time);
		AudioPool.PlayLoop(sound.lobWindup, "LobWindup", 0f, 0.25f, 1f, false);
		animator.WindupLob(time);
		timers.Add(new Timer(time, action));
	}

	private void ArrowAttack(int time, int pauseAfter = 0, bool continueRotation = true, int overrideTimer = -1, float extraOffset = 0f) {
		Action action = delegate {
			// When overrideTimer is above 0, the arrow aims extraOffset to the side of the player,
			// perpendicular to the boss-to-player line, and passes overrideTimer on. Phase 2 at
			// health 1 alternates offsets of 0, 200, 0 and -200.
			if (overrideTimer > 0) {
				ArrowStrike.Spawn(player, (Coord)transform.position, player.Position + (player.Position - (Coord)transform.position).NormOrZero.TurnRight * extraOffset, this, overrideTimer);
			} else {
				ArrowStrike.Spawn(player, (Coord)transform.position, player.Position, this);
			}
			if (continueRotation) {
				if (pauseAfter > 0) {
					Pause(pauseAfter);
				} else {
					ContinueRotation();
				}
			}
		};
		animator.WindupArrow(time);
		timers.Add(new Timer(time, action));
	}

	private void BeamAttack(int time, int pauseAfter = 0, bool continueRotation = true) {
		Action action = delegate {
			BeamSweep.Spawn(player, (Coord)transform.position);
			if (continueRotation) {
				if (pauseAfter > 0) {
					Pause(pauseAfter);
				} else {
					ContinueRotation();
				}
			}
		};
		animator.WindupBeam(time);
		timers.Add(new Timer(time, action));
	}

	private void FlashAttack(int time, int pauseAfter = 0, bool continueRotation = true) {
		Action action = delegate {
			// Every death zone starts with 30, and the burn visuals shown during the windup are
			// hidden.
			FightDeathZone.AllBeginAllOn(30);
			if (burnFX != null) {
				burnFX.SetActive(false);
			}
			AudioPool.PlayLoop(null, "BurnWindup", 1f, 0f, 0.5f, false);
			AudioPool.PlayOneShot(sound.burnDo);
			if (continueRotation) {
				if (pauseAfter > 0) {
					Pause(pauseAfter);
				} else {
					ContinueRotation();
				}
			}
		};
		AudioPool.PlayLoop(sound.burnWindup, "BurnWindup", 0f, 1f, 0.5f, false);
		animator.WindupBurn(time);
		if (burnFX != null) {
			burnFX.SetActive(true);
		}
		timers.Add(new Timer(time, action));
	}

	/// <summary>
	/// A slam chains four timer actions: animate after 30 updates, land after time updates,
	/// giveLeeway pauseAfter updates later, and then startFlying, possibly after 120 more updates.
	/// </summary>
	private void SlamAttack(SlamPoint point, int time, int pauseAfter = 0, bool continueRotation = true) {
		Action startFlying = delegate {
			bool damageReceived = false;
			flyingToSlam = true;
			if (targetSlam != null) {
				targetSlam.nearest.BossDeactivate();
				targetSlam = null;
				// A totem rebound costs health only while health is above 0. ReboundFromTotemHit
				// resets the rotation from inside this timer action, so the step taken below
				// starts a fresh sequence for the lowered health.
				if (health > 0) {
					ReboundFromTotemHit();
					if (health == 0) {
						damageReceived = true;
					}
				}
			}
			animator.EndBigSlam();
			if (continueRotation) {
				if (damageReceived) {
					// When this rebound brought health to 0, a 90-update pause comes before the
					// next step.
					Pause(90);
				} else {
					ContinueRotation();
				}
			}
		};
		Action giveLeeway = delegate {
			// At health 0, if the player has no cloaks and is inside the receptacle, the boss
			// stays down 120 more updates.
			if (health == 0 && player.CloakCount == 0 && targetSlam.nearest.CollisionCondition(player)) {
				timers.Add(new Timer(120, startFlying));
			} else {
				startFlying();
			}
		};
		Action land = delegate {
			if (targetSlam != null) {
				// Snaps onto the slam point with a downward speed of 100, which is above the 20
				// that OnLand needs to activate the receptacle.
				Position = targetSlam.transform.position;
				Velocity = new Coord(0, -100f);
			}
			// Clearing flyingToSlam lets PhaseThreeBehavior damp the boss while it is down.
			flyingToSlam = false;
			timers.Add(new Timer(pauseAfter, giveLeeway));
		};
		Action animate = delegate {
			// Windups longer than 100 use the big slam. Either animation ends on the landing, 30
			// updates after this action runs.
			if (time > 100) {
				animator.WindupBigSlam(time - 30);
			} else {
				animator.WindupSlam(time - 30);
			}
		};
		targetSlam = point;
		flyingToSlam = true;
		timers.Add(new Timer(30, animate));
		timers.Add(new Timer(time, land));
	}

	private int LobCount() {
		return MasterController.GetObjects().ObjectCount<LobOrb>();
	}

	/// <summary>
	/// Shows message in a BasicText object placed at 128 above the world origin, for time updates.
	/// </summary>
	private void Anticipate(int time, string message, bool continueRotation = false) {
		TextMesh text = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("AddableObjects/BasicText")).GetComponent<TextMesh>();
		Action action = delegate {
			UnityEngine.Object.Destroy(text);
			if (continueRotation) {
				ContinueRotation();
			}
		};
		text.gameObject.AddComponent<ClearOnLoadCheckpoint>();
		text.transform.localPosition = new Vector3(0, 128, 0);
		text.text = message;
		text.transform.localScale = Vector3.one * 32;
		timers.Add(new Timer(time, action));
	}

	/// <summary>
	/// A single cached delegate for plain pauses, so BehaviorUpdate can tell them apart from attack
	/// timers by reference.
	/// </summary>
	private Action continueDelegate;

	/// <summary>
	/// Schedules end, or ContinueRotation by default, after time updates.
	/// </summary>
	private void Pause(int time, Action end = null) {
		if (end == null) {
			if (continueDelegate == null) {
				continueDelegate = delegate {
					ContinueRotation();
				};
			}
			end = continueDelegate;
		}
		timers.Add(new Timer(time, end));
	}

	private void StartSlowMotion() {
		slomo = 0.1f;
	}

	/// <summary>
	/// A DeadlyParticle hit knocks the boss 16 units away from it and clears pending timers and
	/// particles. The rotation resumes after 180 updates through its own delegate, so the phase 1
	/// slowdown applies during that pause.
	/// </summary>
	public void CollisionAction(DeadlyParticle other) {
		Action endPause = delegate {
			ContinueRotation();
		};
		player.CheckpointResetAvailable = false;
		Velocity += ((Position - (Coord)other.transform.position).NormOrZero * 16);
		animator.GetHit();
		// Colors switch ahead to the next phase when this hit ends the current one.
		SetColors(health <= 1 ? phase + 1 : phase);
		Pop();
		ResetRotation(false, true, false, false);
		Pause(180, endPause);
		// Four hits end a phase. At health 1, this hit resets health to 4 and advances phase, so
		// the rotation picked after the pause belongs to the next phase.
		health--;
		if (health <= 0) {
			health = 4;
			phase++;
		}
	}

	/// <summary>
	/// Costs one health and restarts the rotation after 60 updates, without clearing particles or
	/// effects.
	/// </summary>
	private void ReboundFromTotemHit() {
		health += -1;
		ResetRotation(true, false, false, true);
	}

	/// <summary>
	/// The phase parameter hides the field, but the phase 2 case still reads the health field: it
	/// chooses ramp 4 at health 0 and ramp 3 otherwise. fast passes 100 in place of 2.
	/// </summary>
	private void SetColors(int phase, bool fast = false) {
		switch (phase) {
		case 0:
			ColorChangeManager.instance.ActivateWithTimer(1, fast ? 100 : 2);
			ColorChangeManager.instance.OverrideCheckpointRamp(1);
			break;
		case 1:
			ColorChangeManager.instance.ActivateWithTimer(2, fast ? 100 : 2);
			ColorChangeManager.instance.OverrideCheckpointRamp(2);
			break;
		case 2:
			ColorChangeManager.instance.ActivateWithTimer(health == 0 ? 4 : 3, fast ? 100 : 2);
			ColorChangeManager.instance.OverrideCheckpointRamp(3);
			break;
		case 3:
			ColorChangeManager.instance.ActivateWithTimer(5, fast ? 100 : 2);
			ColorChangeManager.instance.OverrideCheckpointRamp(5);
			break;
		}
	}

	public void GetHitByReceptacle(FightReceptacle other) {
		// Pushes the boss out to the receptacle's radius plus 1 and launches it straight away from
		// the receptacle at speed 30.
		Position = other.Position + (Position - other.Position).OfLength(other.Radius + 1);
		Velocity = (Position - other.Position).OfLength(30);
	}
	public void FinalHit(FightReceptacle other) {
		animator.FinalBlow();
		// Phase 3 has no rotation, and ResetRotation is told not to start one.
		phase = 3;
		ResetRotation(false, true, false, true);
		// Adds five cloak trail steps at the receptacle and one at the player.
		for (int i = 0; i < 5; i++) {
			player.Modules.fx.cloakTrail.Step(other.transform.position, -1, 1);
		}
		player.Modules.fx.cloakTrail.Step(player.transform.position, -1, 1);
		// Halves the player's horizontal speed and gives at least the upward speed needed to peak
		// at y = 250 under gravity -0.04. A player at y = -100 gets the speed for a 350 rise.
		player.Velocity = new Coord(player.Velocity.x * 0.5, Math.Max(player.Velocity.y, Calc.VelocityFromPeak(Math.Max(-player.Position.y + 250, 0), -0.04)));
		player.LockPlayer();
		ColorChangeManager.instance.ActivateWithTimer(5, 0.01f);
		if (battery != null) {
			battery.layer = 10;
		}
	}

	public void SaveCheckpoint(Checkpoint checkpoint, Player other) {
		
	}

	public void LoadCheckpoint() {
		// Restores the current phase, not the fight start: phase is kept, and the boss returns to
		// its start position with a 60-update pause before the first attack.
		ResetRotation(true, true, true);
		Position = startPosition;
		Velocity = Coord.Zero;
		Contact = Vector.Null;
		flyTarget = null;
		flyTo = 0;
		flyTime = 0;
		animator.WindDown();
		AudioPool.PlayLoop(null, "Beam", 0f, 0f, 0f, true);
		AudioPool.PlayLoop(null, "LobConstant", 0f, 0f, 0f, true);
		AudioPool.PlayLoop(null, "LobWindup", 0f, 0f, 0f, true);
		AudioPool.PlayLoop(null, "BurnWindup", 0f, 0f, 0f, true);
		// In phase 2, receptacles are emptied and health is refilled.
		if (phase == 2) {
			foreach (FightReceptacle receptacle in MasterController.GetObjects().GetObjects<FightReceptacle>()) {
				receptacle.UseForPhaseTwo(player);
				receptacle.Count = 0;
			}
			targetSlam = null;
			flyingToSlam = false;
			health = 4;
		}
		burnFX.SetActive(false);
		if (clapFX != null) {
			UnityEngine.Object.Destroy(clapFX);
		}
		if (lobFX != null) {
			UnityEngine.Object.Destroy(lobFX);
		}
	}

	/// <summary>
	/// start schedules a 60-update pause that ends in ContinueRotation; clear removes particles,
	/// looping sounds and effects; fast and colors go to SetColors. The iterator and every pending
	/// timer are dropped in all cases.
	/// </summary>
	private void ResetRotation(bool start = true, bool clear = true, bool fast = false, bool colors = true) {
		if (colors) {
			SetColors(phase, fast);
		}
		if (clear) {
			foreach (DeadlyParticle dp in MasterController.GetObjects().GetObjects<DeadlyParticle>()) {
				dp.LoadCheckpoint();
			}
			AudioPool.PlayLoop(null, "Beam", 0f, 0f, 0f, true);
			AudioPool.PlayLoop(null, "LobConstant", 0f, 0f, 0f, true);
			AudioPool.PlayLoop(null, "LobWindup", 0f, 0f, 0f, true);
			AudioPool.PlayLoop(null, "BurnWindup", 0f, 0f, 0f, true);
			if (clapFX != null) {
				UnityEngine.Object.Destroy(clapFX);
			}
			if (lobFX != null) {
				UnityEngine.Object.Destroy(lobFX);
			}
			burnFX.SetActive(false);
		}
		rotation = null;
		// Clearing timers also cancels the continuation of any attack in progress, so the chain
		// stops unless something schedules a new step, as the pause below does.
		timers.Clear();
		if (start) {
			Pause(60);
		}
	}

	private void ContinueRotation() {
		// Advances the sequence one step; each step schedules one timer whose action calls back
		// here. When the sequence ends, the field resets so the next call picks a fresh one.
		if (rotation == null) {
			rotation = PickRotation();
		}
		if (!rotation.MoveNext()) {
			rotation = null;
		}
	}
	
	private IEnumerator PickRotation() {
		// Phase 3 and above give null.
		switch (phase) {
		case 0:
			return PhaseOneRotation();
		case 1:
			return PhaseTwoRotation();
		case 2:
			return PhaseThreeRotation();
		}
		return null;
	}
	
	/// <summary>
	/// The sequence is chosen by health when it is built. Each yield follows exactly one scheduling
	/// call, so one continuation is pending at a time. A lob is added only while no LobOrb exists,
	/// and health outside 1 to 4 ends the sequence at once.
	/// </summary>
	private IEnumerator PhaseOneRotation() {
		switch (health) {
		case 4:
			while (true) {
				if (LobCount() == 0) {
					LobAttack(120, 60);
					yield return null;
				}
				SpawnAttack(60, 4, 180);
				yield return null;
				BoomAttack(60, 60);
				yield return null;
			}
		case 3:
			while (true) {
				BoomAttack(60, 30);
				yield return null;
				BeamAttack(60, 300);
				yield return null;
				SpawnAttack(60, 5, 180);
				yield return null;
				if (LobCount() == 0) {
					LobAttack(120, 60);
					yield return null;
				}
			}
		case 2:
			while (true) {
				FlashAttack(90, 60);
				yield return null;
				SpawnAttack(60, 6, 180);
				yield return null;
				BoomAttack(30, 30);
				yield return null;
				BeamAttack(60, 300);
				yield return null;
				if (LobCount() == 0) {
					LobAttack(120, 60);
					yield return null;
				}
			}
		case 1:
			while (true) {
				ArrowAttack(60, 120);
				yield return null;
				SpawnAttack(60, 7, 180);
				yield return null;
				BoomAttack(30, 30);
				yield return null;
				BeamAttack(60, 300);
				yield return null;
				FlashAttack(90, 60);
				yield return null;
				if (LobCount() == 0) {
					LobAttack(120, 60);
					yield return null;
				}
			}
		}
		yield break;
	}

	private IEnumerator PhaseTwoRotation() {
		switch (health) {
		case 4:
			while (true) {
				SpawnAttack(60, 7, 180);
				yield return null;
				BoomAttack(30, 60);
				yield return null;
				if (LobCount() == 0) {
					LobAttack(120, 60);
					yield return null;
				}
			}
		case 3:
			while (true) {
				SpawnAttack(60, 3, 0);
				yield return null;
				BoomAttack(15, 15);
				yield return null;
				SpawnAttack(15, 2, 0);
				yield return null;
				BoomAttack(30, 60);
				yield return null;
				if (LobCount() == 0) {
					LobAttack(120, 60);
					yield return null;
				}
			}
		case 2:
			while (true) {
				SpawnAttack(60, 5, 0);
				yield return null;
				ArrowAttack(30, 180);
				yield return null;
				BoomAttack(30, 60);
				yield return null;
				if (LobCount() == 0) {
					LobAttack(120, 60);
					yield return null;
				}
			}
		case 1:
			while (true) {
				SpawnAttack(60, 2, 0);
				yield return null;
				BoomAttack(15, 15);
				yield return null;
				SpawnAttack(15, 3, 0);
				yield return null;
				BoomAttack(15, 15);
				yield return null;
				SpawnAttack(15, 2, 0);
				yield return null;
				ArrowAttack(60, 0);
				yield return null;
				ArrowAttack(60, 180);
				yield return null;
				BoomAttack(15, 60);
				yield return null;
				if (LobCount() == 0) {
					LobAttack(120, 60);
					yield return null;
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Attacks here use a pauseAfter of 0 and continue as soon as they fire. Each is followed by a
	/// slam whenever CheckWillSlam has chosen one, and at health 0 slams and 60-update pauses
	/// alternate.
	/// </summary>
	private IEnumerator PhaseThreeRotation() {
		switch (health) {
		case 4:
			// On first entry the boss flies back and waits 60 updates.
			flyingToSlam = true;
			Pause(60);
			yield return null;
			while (true) {
				SpawnAttack(30, 7);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
				Pause(30);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
				Pause(30);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
				Pause(30);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
			}
		case 3:
			while (true) {
				SpawnAttack(30, 4);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
				SpawnAttack(30, 3);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
			}
		case 2:
			while (true) {
				ArrowAttack(30, 30, true, 30);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
				SpawnAttack(30, 5);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
			}
		case 1:
			while (true) {
				ArrowAttack(30, 15, true, 15, 0);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
				ArrowAttack(30, 15, true, 15, 200);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
				ArrowAttack(30, 15, true, 15, 0);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
				ArrowAttack(30, 15, true, 15, -200);
				yield return null;
				if (TrySlam()) {
					yield return null;
				}
			}
		case 0:
			while (true) {
				if (TrySlam()) {
					yield return null;
				}
				Pause(60);
				yield return null;
			}
		}
		yield break;
	}

	/// <summary>
	/// Consumes trySlam. At health 0 it uses a 240-update windup and stays down 240 updates;
	/// otherwise 50 and 60.
	/// </summary>
	private bool TrySlam() {
		if (trySlam != null) {
			if (health == 0) {
				SlamAttack(trySlam, 240, 240);
				trySlam = null;
				return true;
			} else {
				SlamAttack(trySlam, 50, 60);
				trySlam = null;
				return true;
			}
		} else {
			trySlam = null;
		}
		return false;
	}

	private void CheckWillSlam() {
		// At health 0, the slam point whose receptacle is nearest the player is chosen every
		// update. Otherwise it picks the first one whose receptacle contains the player and is not
		// Available.
		if (health == 0) {
			SlamPoint closest = null;
			foreach (SlamPoint sp in MasterController.GetObjects().GetObjects<SlamPoint>()) {
				if (closest == null || (sp.nearest.Position - player.Position).LengthSqr < (closest.nearest.Position - player.Position).LengthSqr) {
					closest = sp;
				}
			}
			trySlam = closest;
		} else {
			foreach (SlamPoint sp in MasterController.GetObjects().GetObjects<SlamPoint>()) {
				if ((sp.nearest.Position - player.Position).Length < sp.nearest.Radius && !sp.nearest.Available) {
					trySlam = sp;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Animator speed is 60 divided by the windup, so a 30-update windup plays at double speed. The
	/// effect stays parented to the boss until ClapDo detaches it in place.
	/// </summary>
	private void ClapWindup(float windupTime) {
		GameObject fx = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Bossfight/ClapFX"));
		fx.transform.position = Position.V3;
		fx.transform.SetParent(transform, true);
		fx.GetComponent<Animator>().PlayInFixedTime(0, 0, 0);
		fx.GetComponent<Animator>().speed = framesPerSecond / windupTime;
		clapFX = fx;
	}

	private void ClapDo() {
		if (clapFX != null) {
			clapFX.transform.SetParent(null, true);
		}
	}

	private void LobWindup(float windupTime) {
		// Copies the first child of the LobOrb prefab to 90 above the boss, with its scale
		// starting at zero. The QuickScaleAnimator is given the prefab scale, linear 0-to-1 curves
		// and a duration of windupTime / 60 seconds.
		GameObject fx = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Bossfight/LobOrb").transform.GetChild(0).gameObject);
		fx.transform.SetParent(transform, true);
		fx.transform.localPosition = new Vector3(0f, 90f);
		QuickScaleAnimator qsa = fx.AddComponent<QuickScaleAnimator>();
		qsa.startPos = fx.transform.localScale;
		qsa.duration = windupTime / framesPerSecond;
		qsa.xCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		qsa.yCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		qsa.zCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		fx.transform.localScale = Vector3.zero;
		lobFX = fx;
	}

	private void LobDo() {
		if (lobFX != null) {
			UnityEngine.Object.Destroy(lobFX);
		}
	}

	/// <summary>
	/// Orbs from the latest SpawnAttack, ordered by distance to receive their homingPhase values.
	/// </summary>
	private List<ChaseOrb> spawns = new List<ChaseOrb>();

	/// <summary>
	/// Frame-counted timers, decremented once per BehaviorUpdate.
	/// </summary>
	private class Timers : List<Timer> {

		public Timers() {
			
		}
		
		public void Decrement() {
			// Count is read on every iteration, so timers that an action appends are decremented
			// in the same pass.
			for (int i = 0; i < Count; i++) {
				Timer timer = this[i];
				// Adding -1 fires the action when the time crosses zero, and that action may add,
				// clear or replace entries.
				Timer next = timer + -1;
				// An action that cleared the list has left another timer at i, or none: the spent
				// one is then not written back.
				if (i < Count && this[i].Equals(timer)) {
					this[i] = next;
				}
			}
			Verify();
		}
		
		/// <summary>
		/// Removes done timers one at a time and restarts the scan after each removal, since
		/// removing inside foreach would invalidate the enumerator.
		/// </summary>
		private void Verify() {
			bool removed = true;
			while (removed) {
				removed = false;
				foreach (Timer timer in this) {
					if (timer.Done) {
						Remove(timer);
						removed = true;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// A value type, so Decrement must write each new copy back into the list.
	/// </summary>
	private struct Timer : IEquatable<Timer> {
		
		private int time;
		private Action action;
		private bool done;
		
		public Timer(int time, Action action) {
			this.time = time;
			this.action = action;
			done = false;
		}
		
		public Action Action {
			get {
				return action;
			}
		}

		public int Time {
			get {
				return time;
			}
		}

		/// <summary>
		/// Fires the action only on the step from above 0 to 0 or below, and marks the timer done.
		/// A timer created at 0 or below never fires; a timer of 1 fires on the first Decrement.
		/// </summary>
		public static Timer operator+ (Timer left, int right) {
			Timer returnTimer = new Timer() {time = left.time + right, action = left.action, done = left.done};
			if (returnTimer.time <= 0 && left.time > 0 && !returnTimer.done) {
				returnTimer.done = true;
				returnTimer.action();
			}
			return returnTimer;
		}

		public bool Done {
			get {
				return done;
			}
		}

		/// <summary>
		/// Equality over all three fields lets Decrement check that slot i still holds the timer it
		/// read.
		/// </summary>
		public bool Equals (Timer other) {return time == other.time && action == other.action && done == other.done;}
	}

	private class BossModifier : CameraController.CameraModifier {
		public BossfightController boss;
		/// <summary>
		/// While the pop lasts, the offset moves 10% per update toward a point between boss and
		/// player weighted by 2 - scale: the boss at scale 2, halfway at 1.5. The zoom term
		/// measures RawFOV's change from the new AreaZoom and eases toward that change times (scale
		/// - 1).
		/// </summary>
		public override bool Modify(CameraController.CameraState state, ref Coord offset, ref float zoom) {
			if (boss.scale > 1) {
				offset = Coord.Lerp(offset, Coord.Lerp(boss.Position * 0.3 - state.Position, boss.player.Position * 0.3 - state.Position, 2 - boss.scale), 0.1);
				float oldFOV = state.RawFOV;
				state.AreaZoom = Mathf.Lerp(state.AreaZoom, 0.85f, 2f - boss.scale);
				zoom = Mathf.Lerp(zoom, Mathf.Lerp(state.RawFOV - oldFOV, 0, 2 - boss.scale), 0.1f);
				return true;
			}
			return false;
		}
	}

	private class BossPreModifier : CameraController.CameraPreModifier {
		public BossfightController boss;
		/// <summary>
		/// Passes the player's position and velocity through unchanged and returns false.
		/// </summary>
		public override bool Modify(Player player, out Coord position, out Coord velocity, ref double minLerp) {
			position = player.Position;
			velocity = player.Velocity;
			return false;
		}
	}
}

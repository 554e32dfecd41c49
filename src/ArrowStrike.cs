/*
 * Boss arrow attack that runs in two phases on timer. While timer counts down, the aim point
 * chases a forecast of the player's position, the arrow stays at the boss, and the boss animator
 * turns toward the aim. When timer reaches zero the arrow flies along the fixed direction target
 * minus startPosition at 256 units per fixed tick, and lights death zone lines that it strikes.
 * OnUpdate copies these fixed-step results to the transform and the sub-beam, using an
 * interpolated aim for rotation.
 */
using System;
using UnityEngine;

public class ArrowStrike : DeadlyParticle, ICollidesWith<DeathZone>, ICollisionCondition<DeathZone>
{
	private const int maxTimer = 60;
	
	private const float speed = 256;
	
	/// <summary>
	/// Spawn sets this to newTimer / 60. For example, a 30-tick windup gives 0.5, so the lead and
	/// the aim easing are scaled by 0.25.
	/// </summary>
	private float strength = 1;

	private Coord position;

	private Coord startPosition;

	private int timer;

	public Coord target;
	
	private Coord delta;

	private Player player;

	private BossfightController boss;
	
	private Transform subbeam;

	/// <summary>
	/// Records target on each fixed tick so that OnUpdate can read an aim interpolated between
	/// ticks.
	/// </summary>
	private Utils.UpdateLerping<Coord> updateTarget = new Utils.UpdateLerping<Coord>((a, b, i) => Coord.Lerp(a, b, i));

	protected override void OnAwake()
	{
		base.OnAwake();
		updateTarget = target;
		subbeam = transform.Find("SubBeam");
	}

	protected override void OnFixedUpdate()
	{
		if(timer > 0)
		{
			timer--;
			// The lead is the player's velocity times at most 8 ticks, scaled by strength squared,
			// so it shrinks in the last ticks of the windup.
			Coord playTarget = player.Position + player.Velocity * Math.Min(timer, 8) * strength * strength;
			// Caps how far the aim may move from this tick's target, for example 27 units at timer
			// 30 and 9 at timer 10, so the aim settles before firing.
			double limitDistance = Math.Min(timer, 30) * 0.9d;
			delta = Coord.Lerp(delta, (playTarget - target).ClampRadius(limitDistance), 0.1d * strength * strength);
			target += delta;
			position = boss.Position;
			startPosition = position;
			boss.animator.SetAngle(new Angle(target - startPosition));
			// Starts the windup clip when the remaining ticks equal its length in fixed steps
			// minus 8. A 1 s clip at 1/60 s steps starts at timer 52.
			if(timer == (int)(boss.sound.arrowWindup.length / Time.fixedDeltaTime) - 8)
			{
				AudioPool.PlayOneShot(boss.sound.arrowWindup);
			}
			if(timer <= 0)
			{
				boss.animator.WindDown();
				AudioPool.PlayOneShot(boss.sound.arrowShoot);
			}
		}
		else
		{
			// The ray covers exactly the distance this tick moves, so a wall crossed during the
			// step is found.
			Vector check = MasterController.GetCollisionVectors().CollisionRay(position, position + (target - startPosition).OfLength(speed));
			position += (target - startPosition).OfLength(speed);
			if(check.Exists)
			{
				// A windup of at least 60 ticks (strength 1 or more) lights every zone containing
				// the hit vector for 10 ticks. A shorter one lights only the struck vector, and
				// only when the arrow's direction has a positive dot product with that vector
				// turned right.
				if(strength >= 1)
				{
					foreach(FightDeathZone d in MasterController.GetObjects().GetObjects<FightDeathZone>())
					{
						if(d.Contains(check))
						{
							d.BeginAllOn(10);
						}
					}
				}
				else if(check.Delta.TurnRight.Dot(target - startPosition) > 0)
				{
					foreach(FightDeathZone d in MasterController.GetObjects().GetObjects<FightDeathZone>())
					{
						if(d.Contains(check))
						{
							d.BeginParticularOn(10, check);
						}
					}
				}
			}
		}

		MasterController.GetObjects().CheckCollisions<ArrowStrike>(this);
		updateTarget.Push(target);
	}

	protected override void OnUpdate()
	{
		transform.position = position.V3;
		Vector3 scale = subbeam.transform.localScale;
		// The sub-beam has height 0 during the windup and 32 once the arrow has fired.
		scale.y = timer > 0 ? 0 : 32;
		subbeam.transform.localScale = scale;
		// Skipped when the aim equals startPosition, because the direction is then zero and gives
		// no angle.
		if(updateTarget.GetInUpdate() != startPosition)
		{
			transform.rotation = Quaternion.Euler(0, 0, (float)new Angle(updateTarget.GetInUpdate() - startPosition) + 90);
		}
	}

	public static ArrowStrike Spawn(Player player, Coord position, Coord target, BossfightController boss, int newTimer = maxTimer)
	{
		ArrowStrike beam = Instantiate(Resources.Load<GameObject>("Bossfight/ArrowStrike")).GetComponent<ArrowStrike>();
		beam.position = position;
		beam.player = player;
		beam.target = target;
		beam.boss = boss;
		beam.timer = newTimer;
		beam.strength = newTimer / (float)maxTimer;
		beam.GetComponent<Animator>().PlayInFixedTime(0, 0, 0);
		beam.GetComponent<Animator>().speed = 120f / newTimer;
		return beam;
	}

	public override bool CollisionCondition(Player other)
	{
		// Hits only after firing, testing the segment from the drawn position to one step ahead.
		return !used && timer <= 0 &&
		Calc.SegBox(transform.position, transform.position + (target - startPosition).OfLength(speed), other.Hitbox.Bounds.A, other.Hitbox.Bounds.B);
	}

	public void CollisionAction(DeathZone other)
	{
		Destroy(gameObject);
	}

	public bool CollisionCondition(DeathZone other)
	{
		// The arrow is removed once its path segment no longer overlaps a whole-box death zone (kind 0).
		return other.kind == 0 && timer <= 0 && 
		!Calc.SegBox(transform.position, transform.position + (target - startPosition).OfLength(speed), other.GridHitbox.A, other.GridHitbox.B);
	}

	public override void ApplyKnockback(Player other)
	{
		// Pushes the player 8 units along the arrow, plus 4 along the contact surface when
		// grounded.
		other.Velocity += (target - startPosition).OfLength(8);
		if(other.Grounded)
		{
			other.Velocity += other.Contact.Normalized.TurnLeft * 4;
		}
	}
}

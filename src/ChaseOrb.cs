/*
 * Homing orb that steers toward the player while nothing lies between them, with a pulsing speed.
 * It is destroyed when it lands, or when the line to the player crosses an odd number of collision
 * vectors.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ChaseOrb : PhysicsObject
{
	private const double freq = 1.0d / 120;

	private const double maxSpd = 24.0d;
	public double homingPhase;
	
	private Player player;
	
	public static ChaseOrb Spawn(Player player, Coord position, Coord velocity)
	{
		ChaseOrb orb = Instantiate(Resources.Load<GameObject>("Bossfight/ChaseOrb")).GetComponent<ChaseOrb>();
		orb.player = player;
		orb.Position = position;
		orb.Velocity = velocity;
		orb.hitbox = new Rectangle(orb.Position, 16, 16);
		orb.transform.position = position.V3;
		orb.gameObject.SetActive(true);
		return orb;
	}

	protected override void OnStart()
	{
		
	}

	protected override void BehaviorUpdate()
	{
		GetComponent<ChaseOrbCollider>().on = true;
		collisions.Clear();
		// Static list shared by all orbs; it is cleared first so that results from an earlier call
		// do not carry over.
		MasterController.GetCollisionVectors().CollisionRayAll(Position, player.Position, collisions);
		// An odd count destroys the orb, a count of zero allows homing, and any other even count
		// leaves the velocity unchanged.
		if(collisions.Count % 2 == 1)
		{
			Destroy(gameObject);
		}
		else if(collisions.Count == 0)
		{
			homingPhase += freq;
			// Homing strength pulses on a 120-tick cosine cycle from 0 to 1; a negative phase delays
			// homing.
			double strength = homingPhase < 0 ? 0 : 0.5 - 0.5 * Math.Cos(homingPhase * (2 * Math.PI));
			// Speed runs from 1.2 (0.05 × 24) at strength 0 up to 24 at strength 1.
			double velDirStrength = 0.05d + 0.95 * strength;
			if(homingPhase > 0)
			{
				if(Velocity.IsZero)
				{
					Velocity = (player.Position - Position).NormOrZero * velDirStrength * maxSpd;
				}
				else
				{
					double angleStrength = Calc.Clamp01(0.9958333333333333d);
					Velocity += (new Angle(player.Position - Position) - new Angle(Velocity)) * Calc.Lerp(strength, 0.1d, 0.01d) * angleStrength;
					// Renormalizing after the turn keeps the speed tied to the pulse rather than
					// to the added turn.
					Velocity = Velocity.NormOrZero * velDirStrength * maxSpd;
				}
			}
		}
	}

	protected override void OnLand(Vector previous, Vector current, Coord originalVelocity)
	{
		Destroy(gameObject);
	}

	private static List<Vector> collisions = new List<Vector>();
}

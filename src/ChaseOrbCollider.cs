/*
 * Lethal part of a ChaseOrb on the same object. Each fixed tick it tests the orb's last movement
 * segment against the player and against death zones, and either hit destroys the whole object. It
 * also counts as touching a death zone once the orb is more than 1100 units sideways or 700
 * vertically from the camera.
 */
using UnityEngine;

public class ChaseOrbCollider : DeadlyParticle, ICollidesWith<Player>, ICollidesWith<DeathZone>, ICollisionCondition<DeathZone>
{
	/// <summary>
	/// Stays false until ChaseOrb's behavior update sets it, so no hits happen before then.
	/// </summary>
	public bool on;

	private ChaseOrb _orb;
	public ChaseOrb Orb
	{
		get
		{
			if(_orb == null)
			{
				_orb = GetComponent<ChaseOrb>();
			}
			return _orb;
		}
	}

	public void CollisionAction(Player other)
	{
		Destroy(gameObject);
	}

	public void CollisionAction(DeathZone other)
	{
		Destroy(gameObject);
	}

	public override bool CollisionCondition(Player other)
	{
		if(!on)
		{
			return false;
		}
		// The two boxes differ only in the lower corner: it is offset by half of Dimensions when
		// grounded and by half the width in the air.
		if(other.Grounded)
		{
			return Calc.SegBox(Orb.prevPosition, Orb.Position, other.Position - other.Dimensions / 2, other.Position + other.Dimensions.x / 2);
		}
		else
		{
			return Calc.SegBox(Orb.prevPosition, Orb.Position, other.Position - other.Dimensions.x / 2, other.Position + other.Dimensions.x / 2);
		}
	}

	public bool CollisionCondition(DeathZone other)
	{
		Vector2 camDelta = MasterController.GetCamera().transform.position - transform.position;
		if(Mathf.Abs(camDelta.x) > 1100 || Mathf.Abs(camDelta.y) > 700)
		{
			return true;
		}
		return other.PhysicsCollisionCondition(Orb);
	}

	protected override void OnFixedUpdate()
	{
		MasterController.GetObjects().CheckCollisions<ChaseOrbCollider>(this);
	}

	/// <summary>
	/// Pushes the player by half the orb's velocity, plus 2 along the contact surface when
	/// grounded.
	/// </summary>
	public override void ApplyKnockback(Player other)
	{
		other.Velocity += Orb.Velocity * 0.5d;
		if(other.Grounded)
		{
			other.Velocity += other.Contact.Normalized.TurnLeft * 2;
		}
	}
}

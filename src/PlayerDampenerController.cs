/*
 * Slows the player while it overlaps this box, and deactivates on start if the level is completed.
 * Each contact scales velocity by 0.98, and by another 0.9 above 10 horizontal speed. Airborne
 * players are scaled only along x and have 75 percent of gravity cancelled.
 */
using UnityEngine;
using System;

public class PlayerDampenerController : BoxObject, ICollidesWith<Player>
{
	private const double multiplier = 0.25;

	public override void Collide<T> (T other)
	{
		PlayObject.Collide (this, other);
	}

	protected override void OnStart ()
	{
		if (PlayerPip.Instance.GetPlayerLevelData().completed)
			gameObject.SetActive (false);
	}

	public void CollisionAction (Player other)
	{
		if (other.Grounded)
			other.Velocity *= 0.98;
		else
			other.Velocity *= new Coord(0.98, 1);
		if (Math.Abs (other.Velocity.x) > 10)
		{
			if (other.Grounded)
				other.Velocity *= 0.9;
			else
				other.Velocity *= new Coord (0.9, 1);
		}
		if (!other.Grounded)
		{
			other.Velocity += other.Gravity * -0.75;
		}
	}
}

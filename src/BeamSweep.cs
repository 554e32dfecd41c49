/*
 * Boss beam that rotates about a fixed origin with growing speed and removes itself once it has
 * turned more than 360 degrees in total. Each fixed tick advances the angle and records it. Each
 * frame, OnUpdate raycasts at the interpolated angle to size and place the beam up to the first
 * wall. The player is hit when the beam's angle passes over them within that reach.
 */
using System;
using UnityEngine;

public class BeamSweep : DeadlyParticle
{
	private const double rotSpeed = 0.01d;

	private const double rayLength = 3000.0d;
	
	private const float armLength = 80;
	
	public Angle target, delta;
	
	private Coord position;

	/// <summary>
	/// Sum of |delta| over all ticks. Starting from 0.1, |delta| runs 0.11, 0.12 and so on, and the
	/// sum passes 360 on tick 259.
	/// </summary>
	private double accumulation;

	/// <summary>
	/// Fraction of rayLength up to the first wall, or 1 when nothing is hit.
	/// </summary>
	private double length;

	private Player player;

	private Material mat;

	private Utils.UpdateLerping<Angle> updateAngle = new Utils.UpdateLerping<Angle>((a, b, i) => a.Lerp(b, i));

	public static BeamSweep Spawn(Player player, Coord position)
	{
		BeamSweep beam = MaterialInstantiator.SweepMaterials(Instantiate(Resources.Load<GameObject>("Bossfight/BeamSweep"))).GetComponent<BeamSweep>();
		Material original = beam.GetComponent<Renderer>().sharedMaterial;
		MaterialInstantiator.InstantiateMaterial(beam.transform, ref original, false);
		beam.mat = beam.GetComponent<Renderer>().sharedMaterial;
		beam.position = position;
		beam.player = player;
		beam.target = (Angle)90d;
		// Starts at 0.1 per tick, with the opposite sign to the player's angular offset from 90
		// degrees.
		beam.delta = (Angle)(-0.1d * Math.Sign((double)(new Angle(player.Position - position) - beam.target)));
		beam.updateAngle = beam.target;
		AudioPool.PlayLoop(player.Refs.boss.sound.beam, "Beam", 0, 0.5f, 0.5f, true);
		return beam;
	}

	protected override void OnDestroyExtra()
	{
		AudioPool.PlayLoop(null, "Beam", 0.5f, 0, 0.5f, true);
	}

	protected override void OnFixedUpdate()
	{
		// Grows |delta| by 0.01 each tick and keeps its sign.
		delta += (Angle)(Math.Sign((double)delta) * rotSpeed);
		target += delta;
		accumulation += Math.Abs((double)delta);
		updateAngle.Push(target);
		mat.SetFloat("_ShiftAway", Mathf.Abs((float)delta.Tan * 0.5f));
		player.Refs.boss.animator.SetAngle(target);
		if(accumulation > 360)
		{
			Destroy(gameObject);
			player.Refs.boss.animator.WindDown();
		}
	}

	protected override void OnUpdate()
	{
		Angle angle = updateAngle.GetInUpdate();
		Vector check = MasterController.GetCollisionVectors().CollisionRay(position, position + new Coord(angle, rayLength));
		if(check.Exists)
		{
			length = Calc.PointPSeg(position, position + new Coord(angle, rayLength), check.Start, check.End, true);
		}
		else
		{
			length = 1;
		}
		// For a wall at distance L, the sprite is L − 80 long and centered at L/2, so it covers 40
		// to L − 40. A wall at 1000 gives height 920 centered at 500.
		transform.localScale = new Vector3(1, (float)(length * rayLength) - armLength, 1);
		transform.rotation = Quaternion.Euler(0, 0, (float)angle + 90);
		transform.position = (position + new Coord(angle, (transform.localScale.y + armLength) / 2)).V3;
	}

	public override bool CollisionCondition(Player other)
	{
		if(!used)
		{
			if((other.Position - position).Length <= rayLength * length)
			{
				Angle angle = new Angle(player.Position - position);
				// The tolerance equals one tick's turn, and the previous position is tried too, so
				// a player the beam passed between ticks still counts.
				if(Math.Abs((double)(angle - target)) <= Math.Abs((double)delta))
				{
					return true;
				}
				angle = new Angle(player.prevPosition - position);
				if(Math.Abs((double)(angle - target)) <= Math.Abs((double)delta))
				{
					return true;
				}
			}
		}
		return false;
	}

	public override void ApplyKnockback(Player other)
	{
		// Pushes the player 8 units perpendicular to the beam, in the direction of the sweep.
		other.Velocity += new Coord(target + (Angle)(90 * Math.Sign((double)delta)), 8);
	}
}

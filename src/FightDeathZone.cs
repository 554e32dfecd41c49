/*
 * Death zone whose lines kill only while a status predicate allows them; a null status means no
 * line does. BeginAllOn and BeginParticularOn set the predicate and a tick timer, and the
 * fixed-step countdown clears the predicate when the timer reaches zero. Each frame, the visual
 * child of every line is shown only while that line is active.
 */
using System;
using UnityEngine;

public class FightDeathZone : DeathZone, ICheckpointReceiver
{
	private Func<Vector, Player, bool> status;
	private int timer;
	protected override void OnStart()
	{
		// Active for one tick at start, then off.
		BeginAllOn(1);
		foreach(VectorAssetKey vak in Utils.GetComponentsInChildrenAlternate<VectorAssetKey>(this))
		{
			vak.transform.SetParent(Utils.GetOrMakeAntiTransform(transform));
		}
		GenerateAssets(false);
	}

	public override bool CheckVector(Vector v)
	{
		if(!base.CheckVector(v))
		{
			return false;
		}
		if(status != null)
		{
			return status(v, null);
		}
		return false;
	}

	public override bool CollisionCondition(Player other)
	{
		if(!base.CollisionCondition(other))
		{
			return false;
		}
		if(status != null)
		{
			return status(other.Contact, other);
		}
		return false;
	}

	protected override void OnFixedUpdate()
	{
		if(timer > 0)
		{
			timer--;
			if(timer == 0)
			{
				// Setting -1 stops any further countdown, so BeginAllOn(10) keeps the lines lethal
				// for exactly 10 ticks.
				timer = -1;
				status = null;
			}
		}
	}

	protected override void OnUpdate()
	{
		foreach(DeathZone.DeathLine line in lines)
		{
			for(int i = 0; i < transform.GetChild(0).childCount; i++)
			{
				Transform child = transform.GetChild(0).GetChild(i);
				if(child.GetComponent<VectorAssetKey>().Matches(line.vector))
				{
					child.gameObject.SetActive(CheckVector(line.vector));
				}
			}
		}
	}

	/// <summary>
	/// True when any visual child under the first child matches v.
	/// </summary>
	public bool Contains(Vector v)
	{
		for(int i = 0; i < transform.GetChild(0).childCount; i++)
		{
			Transform child = transform.GetChild(0).GetChild(i);
			if(child.GetComponent<VectorAssetKey>().Matches(v))
			{
				return true;
			}
		}
		return false;
	}

	public void BeginAllOn(int time)
	{
		timer = time;
		status = (v, p) => true;
	}

	public void BeginParticularOn(int time, Vector vec)
	{
		// Wraps the predicate only when vec is not already allowed, so repeated hits do not
		// lengthen the chain. The timer resets in either case.
		if(status == null || !status(vec, null))
		{
			Func<Vector, Player, bool> oldFunc = status;
			status = (v, p) => (oldFunc != null && oldFunc(v, p)) || v == vec;
		}
		timer = time;
	}

	public static void AllBeginAllOn(int time)
	{
		foreach(FightDeathZone fz in MasterController.GetObjects().GetObjects<FightDeathZone>())
		{
			fz.BeginAllOn(time);
		}
	}

	public void SaveCheckpoint(Checkpoint checkpoint, Player other)
	{

	}

	public void LoadCheckpoint()
	{
		status = null;
	}

	public void Restart()
	{
		status = null;
	}
}

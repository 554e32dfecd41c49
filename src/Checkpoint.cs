/*
 * Runs a checkpoint box that reacts when a Player touches it. On contact it lights its own flame,
 * puts out the flames of other unpassed checkpoints, and closes any with lower priority. It then
 * saves state on the player and on every ICheckpointReceiver. OnStart sets a lantern sprite on the
 * floor below the spawn point, and the flame object is only built the first time FlameObject is
 * read. The static load and full-reset methods send the same broadcast, and a full reset also
 * reopens every checkpoint by clearing the shared passed flags.
 */
using System;
using UnityEngine;

public class Checkpoint : BoxObject, ICollidesWith<Player>
{
	/// <summary>
	/// Set by RemoveCheckpoint or by a touch while a boss is present. Once set, this checkpoint
	/// ignores the player and is skipped by other checkpoints' loops until FullResetCheckpoints
	/// clears it.
	/// </summary>
	private bool passed;

	public int colorRamp = 1;

	public Coord spawnPosition;

	/// <summary>
	/// Only strictly lower values are closed when another checkpoint is touched, so equal
	/// priorities stay open.
	/// </summary>
	public float priority;

	public bool doNotSpawnLantern;

	[HideInScene]
	public Sprite visualLantern;

	[HideInScene]
	public Sprite visualClosed;

	[HideInScene]
	public GameObject flamePrefab;

	private GameObject _flameObject;

	protected override Color BoxColor => new Color(0.9f, 0.9f, 0f);

	public override void Collide<T>(T other)
	{
		PlayObject.Collide<T, Checkpoint>(other, this);
	}

	public Vector3 SpawnPositionEdit
	{
		get
		{
			// Shifts the stored offset 32 units down from the hitbox centre, and the setter undoes
			// exactly that. With centre (100,200) and offset (0,0) the getter gives (100,168), and
			// setting (100,168) stores (0,0) again.
			return (GridHitbox.Center + spawnPosition + new Coord(0f, -32f)).V3;
		}
		set
		{
			spawnPosition = (Coord)value - (new Coord(0f, -32f) + GridHitbox.Center);
		}
	}

	/// <summary>
	/// Has no 32-unit shift, unlike SpawnPositionEdit; the centre is floored and the offset
	/// rounded, each with the argument 8, before they are added.
	/// </summary>
	public Coord FinalSpawnPosition => GridHitbox.Center.Floor(8d) + spawnPosition.Round(8d);

	private SpriteRenderer LanternSprite
	{
		get
		{
			// Looked up by the names AntiTransform and Lantern on every read. It returns null
			// before OnStart has built the lantern, or when doNotSpawnLantern skipped it.
			Transform antiTransform = transform.Find("AntiTransform");
			if (antiTransform == null)
			{
				return null;
			}
			Transform lantern = antiTransform.Find("Lantern");
			if (lantern == null)
			{
				return null;
			}
			if (Utils.HasComponent<SpriteRenderer>(lantern.gameObject))
			{
				return lantern.GetComponent<SpriteRenderer>();
			}
			return null;
		}
	}

	private GameObject FlameObject
	{
		get
		{
			// With doNotSpawnLantern set, or with no prefab, this returns whatever _flameObject
			// holds. Otherwise the flame is built once, inactive, 80 units above the lantern.
			if (!doNotSpawnLantern && _flameObject == null && flamePrefab != null)
			{
				_flameObject = UnityEngine.Object.Instantiate(flamePrefab);
				_flameObject.transform.SetParent(Utils.GetOrMakeAntiTransform(base.transform));
				_flameObject.transform.position = LanternSprite.transform.position + new Vector3(0f, 80f, 0f);
				_flameObject.SetActive(value: false);
			}
			return _flameObject;
		}
	}

	protected override void OnStart()
	{
		if (doNotSpawnLantern)
		{
			return;
		}
		// If any one of the three assets is missing, all three are overwritten from the stock
		// Checkpoint prefab in Resources.
		if (visualLantern == null || visualClosed == null || flamePrefab == null)
		{
			Checkpoint stock = Resources.Load<GameObject>("AddableObjects/Checkpoint").GetComponent<Checkpoint>();
			visualLantern = stock.visualLantern;
			visualClosed = stock.visualClosed;
			flamePrefab = stock.flamePrefab;
		}
		GameObject lantern = new GameObject("Lantern", typeof(SpriteRenderer));
		SpriteRenderer lanternRenderer = lantern.GetComponent<SpriteRenderer>();
		lanternRenderer.transform.SetParent(Utils.GetOrMakeAntiTransform(base.transform));
		lanternRenderer.sortingOrder = 1;
		// Casts straight down from the spawn point for max(1000, y scale) units. A scale of 50
		// gives a ray 1000 long. On a hit the lantern sits where the ray meets the floor vector;
		// with no floor it stays at the spawn point.
		Vector floor = MasterController.GetCollisionVectors().CollisionRay(FinalSpawnPosition, FinalSpawnPosition + new Coord(0f, 0f - Mathf.Max(1000f, base.transform.localScale.y)));
		Coord point;
		if (floor.Exists)
		{
			Calc.PointOfIntersection(FinalSpawnPosition, FinalSpawnPosition + new Coord(0f, 0f - Mathf.Max(1000f, base.transform.localScale.y)), floor.Start, floor.End, out point);
		}
		else
		{
			point = FinalSpawnPosition;
		}
		lanternRenderer.transform.position = point.V3;
		lanternRenderer.sharedMaterial = LayerManager.Manager.PlayerLayer.Material;
		lanternRenderer.sprite = visualLantern;
	}

	public void CollisionAction(Player other)
	{
		// Dead players and already passed checkpoints cause no change and no save.
		if (passed || other.Killed)
		{
			return;
		}
		// With a boss present this checkpoint marks itself passed, so further touches are ignored.
		if (other.Refs.boss != null)
		{
			passed = true;
		}
		// Only this and the unpassed checkpoints are touched: this one gets its flame lit, the
		// others have it put out, and any with lower priority are closed for good.
		foreach (Checkpoint checkpoint in MasterController.GetObjects().GetObjects<Checkpoint>())
		{
			if (!checkpoint.passed || checkpoint == this)
			{
				if (checkpoint.FlameObject != null)
				{
					checkpoint.FlameObject.SetActive(checkpoint == this);
				}
				if (checkpoint.priority < priority)
				{
					checkpoint.RemoveCheckpoint();
				}
			}
		}
		// The save runs after the loop, so receivers see the flames and closed states already
		// updated.
		SaveCheckpoints(this, other);
	}

	public void RemoveCheckpoint()
	{
		SpriteRenderer lanternSprite = LanternSprite;
		// Passed is set even when no lantern exists to show the closed sprite.
		if (lanternSprite != null && visualClosed != null)
		{
			lanternSprite.sprite = visualClosed;
		}
		passed = true;
	}

	public static void SaveCheckpoints(Checkpoint point, Player other)
	{
		// The player saves first, then each PlayObject implementing ICheckpointReceiver gets the
		// checkpoint and the player.
		other.SaveCheckpoint(point);
		foreach (PlayObject playObject in MasterController.GetObjects().GetObjects<PlayObject>())
		{
			if (playObject is ICheckpointReceiver checkpointReceiver)
			{
				checkpointReceiver.SaveCheckpoint(point, other);
			}
		}
	}

	public static void LoadCheckpoints(Player other)
	{
		other.LoadCheckpoint();
		foreach (PlayObject playObject in MasterController.GetObjects().GetObjects<PlayObject>())
		{
			if (playObject is ICheckpointReceiver checkpointReceiver)
			{
				checkpointReceiver.LoadCheckpoint();
			}
		}
	}

	public static void FullResetCheckpoints(Player other)
	{
		// Restarts the player, then the receivers, then every checkpoint, and finally input and
		// camera.
		other.Restart();
		foreach (PlayObject playObject in MasterController.GetObjects().GetObjects<PlayObject>())
		{
			if (playObject is ICheckpointReceiver checkpointReceiver)
			{
				checkpointReceiver.Restart();
			}
		}
		foreach (Checkpoint checkpoint in MasterController.GetObjects().GetObjects<Checkpoint>())
		{
			// Every checkpoint is reopened here, including ones closed by priority; reading
			// FlameObject may build a flame just so it can be switched off.
			checkpoint.passed = false;
			if (checkpoint.FlameObject != null)
			{
				checkpoint.FlameObject.SetActive(value: false);
			}
			if (checkpoint.LanternSprite != null)
			{
				checkpoint.LanternSprite.sprite = checkpoint.visualLantern;
			}
		}
		MasterController.GetInput().Restart();
		MasterController.GetCamera().Restart();
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		GizmoColor = Color.green;
		// Marks the snapped spawn point with a 16 by 64 box.
		Gizmos.DrawCube(FinalSpawnPosition.V3, new Vector3(16f, 64f, 0f));
	}
}

using System;
using UnityEngine;

/// <summary>
/// A level checkpoint: touching it saves the player and every ICheckpointReceiver, and checkpoints
/// of lower priority that have not been passed are closed.
/// </summary>
public class Checkpoint : BoxObject, ICollidesWith<Player>
{
	private bool passed;

	public int colorRamp = 1;

	public Coord spawnPosition;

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
			// The 32-unit downward offset is shared with the setter, so the two stay inverse:
			// setting then getting returns the same point.
			return (GridHitbox.Center + spawnPosition + new Coord(0f, -32f)).V3;
		}
		set
		{
			spawnPosition = (Coord)value - (new Coord(0f, -32f) + GridHitbox.Center);
		}
	}

	/// <summary>
	/// Centre is floored and the offset rounded to an 8-unit grid; an offset of (13, -5) becomes
	/// (16, -8).
	/// </summary>
	public Coord FinalSpawnPosition => GridHitbox.Center.Floor(8d) + spawnPosition.Round(8d);

	private SpriteRenderer LanternSprite
	{
		get
		{
			Transform transform = base.transform;
			Transform transform2 = transform.Find("AntiTransform");
			if (transform2 == null)
			{
				return null;
			}
			Transform transform3 = transform2.Find("Lantern");
			if (transform3 == null)
			{
				return null;
			}
			if (Utils.HasComponent<SpriteRenderer>(transform3.gameObject))
			{
				return transform3.GetComponent<SpriteRenderer>();
			}
			return null;
		}
	}

	private GameObject FlameObject
	{
		get
		{
			if (!doNotSpawnLantern && _flameObject == null && flamePrefab != null)
			{
				_flameObject = UnityEngine.Object.Instantiate(flamePrefab);
				_flameObject.transform.SetParent(Utils.GetOrMakeAntiTransform(base.transform));
				// LanternSprite is only created in OnStart, so this getter must not be read before
				// OnStart has run on a lantern checkpoint.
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
		// Missing sprites or prefab are filled from the stock Checkpoint resource, so a
		// hand-placed checkpoint still gets visuals.
		if (visualLantern == null || visualClosed == null || flamePrefab == null)
		{
			Checkpoint component = Resources.Load<GameObject>("AddableObjects/Checkpoint").GetComponent<Checkpoint>();
			visualLantern = component.visualLantern;
			visualClosed = component.visualClosed;
			flamePrefab = component.flamePrefab;
		}
		GameObject gameObject = new GameObject("Lantern", typeof(SpriteRenderer));
		SpriteRenderer component2 = gameObject.GetComponent<SpriteRenderer>();
		component2.transform.SetParent(Utils.GetOrMakeAntiTransform(base.transform));
		component2.sortingOrder = 1;
		// Casts at least 1000 units straight down from the spawn point so the lantern sits on the
		// floor below it; with no hit it stays at the spawn point.
		Vector vector = MasterController.GetCollisionVectors().CollisionRay(FinalSpawnPosition, FinalSpawnPosition + new Coord(0f, 0f - Mathf.Max(1000f, base.transform.localScale.y)));
		Coord point;
		if (vector.Exists)
		{
			Calc.PointOfIntersection(FinalSpawnPosition, FinalSpawnPosition + new Coord(0f, 0f - Mathf.Max(1000f, base.transform.localScale.y)), vector.Start, vector.End, out point);
		}
		else
		{
			point = FinalSpawnPosition;
		}
		component2.transform.position = point.V3;
		component2.sharedMaterial = LayerManager.Manager.PlayerLayer.Material;
		component2.sprite = visualLantern;
	}

	public void CollisionAction(Player other)
	{
		// A passed checkpoint never fires again until FullResetCheckpoints clears the flag.
		if (passed || other.Killed)
		{
			return;
		}
		// With a boss reference present the checkpoint is used only once.
		if (other.Refs.boss != null)
		{
			passed = true;
		}
		// Only this and the unpassed checkpoints are touched: this one gets its flame lit, the
		// others have it put out, and any with lower priority are closed for good.
		foreach (Checkpoint @object in MasterController.GetObjects().GetObjects<Checkpoint>())
		{
			if (!@object.passed || @object == this)
			{
				if (@object.FlameObject != null)
				{
					@object.FlameObject.SetActive(@object == this);
				}
				if (@object.priority < priority)
				{
					@object.RemoveCheckpoint();
				}
			}
		}
		SaveCheckpoints(this, other);
	}

	/// <summary>
	/// Closing swaps the lantern to the closed sprite and marks it passed, so it can no longer be
	/// activated.
	/// </summary>
	public void RemoveCheckpoint()
	{
		SpriteRenderer lanternSprite = LanternSprite;
		if (lanternSprite != null && visualClosed != null)
		{
			lanternSprite.sprite = visualClosed;
		}
		passed = true;
	}

	/// <summary>
	/// The player is saved before the receivers, so receivers see the checkpoint already stored on
	/// the player.
	/// </summary>
	public static void SaveCheckpoints(Checkpoint point, Player other)
	{
		other.SaveCheckpoint(point);
		foreach (PlayObject @object in MasterController.GetObjects().GetObjects<PlayObject>())
		{
			if (@object is ICheckpointReceiver checkpointReceiver)
			{
				checkpointReceiver.SaveCheckpoint(point, other);
			}
		}
	}

	public static void LoadCheckpoints(Player other)
	{
		other.LoadCheckpoint();
		foreach (PlayObject @object in MasterController.GetObjects().GetObjects<PlayObject>())
		{
			if (@object is ICheckpointReceiver checkpointReceiver)
			{
				checkpointReceiver.LoadCheckpoint();
			}
		}
	}

	/// <summary>
	/// Resets the player, all receivers and every checkpoint to unpassed with lantern open and
	/// flame off, then input and camera.
	/// </summary>
	public static void FullResetCheckpoints(Player other)
	{
		other.Restart();
		foreach (PlayObject @object in MasterController.GetObjects().GetObjects<PlayObject>())
		{
			if (@object is ICheckpointReceiver checkpointReceiver)
			{
				checkpointReceiver.Restart();
			}
		}
		foreach (Checkpoint object2 in MasterController.GetObjects().GetObjects<Checkpoint>())
		{
			object2.passed = false;
			if (object2.FlameObject != null)
			{
				object2.FlameObject.SetActive(value: false);
			}
			if (object2.LanternSprite != null)
			{
				object2.LanternSprite.sprite = object2.visualLantern;
			}
		}
		MasterController.GetInput().Restart();
		MasterController.GetCamera().Restart();
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		GizmoColor = Color.green;
		Gizmos.DrawCube(FinalSpawnPosition.V3, new Vector3(16f, 64f, 0f));
	}
}

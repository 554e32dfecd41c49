/*
 * Decides whether a Player or physics object collides with a hazard box. With no kind flags, the
 * base hitbox test decides alone. With flags set, only collision surfaces of matching kinds that
 * pass through the box count. FillLines walks every collision vector, keeps the accepted segments,
 * and stores a line offset 7 units to each segment's right. OnStart turns those lines into sprite
 * strips under AntiTransform that use one shared, cloned material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeathZone : BoxObject, ICollisionCondition<Player>
{
	[Flags]
	public enum DeathZoneKind
	{
		/// <summary>
		/// Flags combine; kind 0 means none are set and the whole box counts.
		/// </summary>
		Ground = 0x1,
		Right = 0x2,
		Left = 0x4,
		Ceiling = 0x8
	}

	protected struct DeathLine
	{
		public Vector3 start;

		public Vector3 end;

		public Vector vector;
	}

	private static GameObject deathAsset;

	private static Material deathMaterial;

	private readonly bool GENERATE_ASSETS = true;

	[EnumFlags]
	public DeathZoneKind kind;

	public bool paintSpray;

	[NonSerialized]
	protected List<DeathLine> lines;

	/// <summary>
	/// Thickness of the gizmo strips and radius of the paint-spray sphere.
	/// </summary>
	private const float width = 16f;

	private static Material DeathMaterial
	{
		get
		{
			// The first access clones the Death layer's material and sets its render queue to
			// 3000. The clone is shared by every zone.
			if (deathMaterial == null)
			{
				foreach (Layer layer in LayerManager.Manager.Layers)
				{
					if (layer.name == "Death")
					{
						deathMaterial = layer.Material;
						break;
					}
				}
				deathMaterial = UnityEngine.Object.Instantiate(deathMaterial);
				deathMaterial.name += "_DeathAsset";
				deathMaterial.renderQueue = 3000;
			}
			return deathMaterial;
		}
	}

	public override void Collide<T>(T other)
	{
		PlayObject.Collide<T, DeathZone>(other, this);
	}

	protected override Color BoxColor
	{
		get
		{
			if (kind != 0)
			{
				return new Color(1f, 0.5f, 0f);
			}
			return new Color(1f, 0f, 0f);
		}
	}

	protected override void OnDrawGizmos()
	{
		// During play, the first draw only fills the lines and later draws show them.
		if (kind != 0 && Application.isPlaying)
		{
			if (lines != null)
			{
				DrawLines();
			}
			else
			{
				FillLines();
			}
			return;
		}
		base.OnDrawGizmos();
		if (kind != 0 && paintSpray)
		{
			Gizmos.DrawWireSphere((Vector2)GridHitbox.Center, width);
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (kind != 0)
		{
			if (lines == null)
			{
				FillLines();
			}
			DrawLines();
		}
		else
		{
			// Kind 0 has no lines, so any cached lines are dropped.
			ClearLines();
		}
	}

	private void DrawLines()
	{
		if (lines != null && lines.Count > 0)
		{
			GizmoColor = new Color(10f, 0f, 0f);
			Matrix4x4 matrix = Gizmos.matrix;
			foreach (DeathLine line in lines)
			{
				GameEditor.DrawRotatedRectangle(line.start, line.end, width, false);
			}
			Gizmos.matrix = matrix;
		}
	}

	/// <summary>
	/// The cloned material is static and shared, so only the last zone to go destroys it, and the
	/// next access clones again.
	/// </summary>
	protected override void OnDestroyExtra()
	{
		if (Application.isPlaying && deathMaterial != null && MasterController.GetObjects().ObjectCount<DeathZone>() <= 1)
		{
			UnityEngine.Object.Destroy(deathMaterial);
		}
	}

	protected override void OnStart()
	{
		base.OnStart();
		if (GENERATE_ASSETS && kind != 0)
		{
			GenerateAssets();
			// Only direct children of child 0 get the shared material.
			if (base.transform.childCount > 0)
			{
				foreach (SpriteRenderer spriteRenderer in Utils.GetComponentsInImmediateChildren<SpriteRenderer>(base.transform.GetChild(0)))
				{
					spriteRenderer.sharedMaterial = DeathMaterial;
				}
			}
		}
	}

	private void ClearAssets()
	{
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in base.transform)
		{
			children.Add(child.gameObject);
		}
		foreach (GameObject child in children)
		{
			// Unparented at once, as Destroy waits for the frame's end: the next Find of
			// AntiTransform must not return the old child.
			child.transform.SetParent(null);
			UnityEngine.Object.Destroy(child);
		}
	}

	protected void GenerateAssets(bool delete = true)
	{
		// Lines are rebuilt on every call, so they follow the current collision vectors.
		FillLines();
		if (delete)
		{
			ClearAssets();
		}
		foreach (DeathLine line in lines)
		{
			AddAsset(line);
		}
	}

	private void AddAsset(DeathLine line)
	{
		Vector2 start = line.start;
		Vector2 end = line.end;
		Transform antiTransform = base.transform.Find("AntiTransform");
		if (antiTransform == null)
		{
			antiTransform = new GameObject("AntiTransform").transform;
			antiTransform.SetParent(base.transform);
		}
		if (deathAsset == null)
		{
			deathAsset = Resources.Load<GameObject>("DeathAssets/DeathAsset");
		}
		SpriteRenderer asset = UnityEngine.Object.Instantiate(deathAsset).GetComponent<SpriteRenderer>();
		// The strip is 2 longer than the line and moved 1 back along it. For start (0,0) and end
		// (10,0) it is 12 long at (-1,0), covering -1 to 11.
		asset.size = new Vector2((start - end).magnitude - -2f, asset.size.y);
		Quaternion rotation = Quaternion.Euler(0f, 0f, (float)(double)new Angle((Coord)(end - start)));
		asset.transform.position = (Vector3)start + rotation * Vector3.right * -1f;
		asset.transform.rotation = rotation;
		asset.transform.SetParent(antiTransform);
		// Links the sprite to the surface vector it was made from.
		asset.GetComponent<VectorAssetKey>().Set(line.vector);
	}

	public void FillLines()
	{
		lines = new List<DeathLine>();
		MasterController.GetCollisionVectors().DoForAll(AddVector);
	}

	public void ClearLines()
	{
		if (lines != null)
		{
			lines.Clear();
			lines = null;
		}
	}

	public virtual bool CheckVector(Vector v)
	{
		// A segment is accepted when its kind matches and its clipped range inside the raw hitbox
		// is non-empty.
		if (!v.IsPoint)
		{
			if (!PotentialCollide(v))
			{
				return false;
			}
			double lower = LowerRange(v, RawHitbox);
			return lower < HigherRange(v, RawHitbox);
		}
		// A point is rejected if the 64-unit sweep along its right side gives more than 0.
		// Otherwise both neighbours must pass, skipping one extra point on each side.
		if (Calc.Sweep(v.Start, v.Normalized.TurnRight * 64.0, GridHitbox) > 0.0)
		{
			return false;
		}
		return CheckVector(v.Head.IsPoint ? v.Head.Head : v.Head) && CheckVector(v.Tail.IsPoint ? v.Tail.Tail : v.Tail);
	}

	private void AddVector(Vector v)
	{
		// Points never get lines of their own.
		if (!CheckVector(v) || v.IsPoint)
		{
			return;
		}
		// HigherRange mirrors LowerRange by sweeping back from the end, so both are fractions from
		// the start. For a segment from x 0 to 100 that the box spans from 20 to 70, they are 0.2
		// and 0.7.
		double lower = LowerRange(v, GridHitbox);
		if (!(lower >= HigherRange(v, GridHitbox)))
		{
			DeathLine line = default(DeathLine);
			Coord offset = v.Normalized.TurnRight * 7.0;
			// If the segment starts inside the box and meets a neighbour that is neither parallel
			// nor reversed, the offset lines are intersected so the strips join at the corner.
			// Otherwise the clipped point is used. The z shift of 0.1 places the strip in front.
			if (lower <= 0.0 && v.Prev.Exists && v.Prev.Angle - v.Angle != (Angle)0.0 && (v.Prev.Angle - v.Angle).Flip != (Angle)0.0)
			{
				Coord start = v.Start + offset;
				Coord end = v.End + offset;
				Coord prevOffset = v.Prev.Normalized.TurnRight * 7.0;
				Calc.PointOfIntersection(start, end, v.Prev.Start + prevOffset, v.Prev.End + prevOffset, out Coord corner);
				line.start = corner.V3 - Vector3.forward * 0.1f;
			}
			else
			{
				line.start = (v.Position(LowerRange(v, GridHitbox)) + offset).V3 - Vector3.forward * 0.1f;
			}
			if (HigherRange(v, GridHitbox) >= 1.0 && v.Next.Exists && v.Next.Angle - v.Angle != (Angle)0.0 && (v.Next.Angle - v.Angle).Flip != (Angle)0.0)
			{
				Coord start = v.Start + offset;
				Coord end = v.End + offset;
				Coord nextOffset = v.Next.Normalized.TurnRight * 7.0;
				Calc.PointOfIntersection(start, end, v.Next.Start + nextOffset, v.Next.End + nextOffset, out Coord corner);
				line.end = corner.V3 - Vector3.forward * 0.1f;
			}
			else
			{
				line.end = (v.Position(HigherRange(v, GridHitbox)) + offset).V3 - Vector3.forward * 0.1f;
			}
			line.vector = v;
			lines.Add(line);
		}
	}

	private double LowerRange(Vector v, Rectangle hitbox)
	{
		return Calc.Sweep(v.Start, v.Delta, hitbox);
	}

	private double HigherRange(Vector v, Rectangle hitbox)
	{
		return 1.0 - Calc.Sweep(v.End, -v.Delta, hitbox);
	}

	public override bool PhysicsCollisionCondition(PhysicsObject other)
	{
		// A point contact accepted by CheckVector counts before the base hitbox test is even run.
		if (other.MultiContact.Count > 0)
		{
			foreach (Vector contact in other.MultiContact)
			{
				if (contact.IsPoint && CheckVector(contact))
				{
					return true;
				}
			}
		}
		else if (other.Contact.Exists && other.Contact.IsPoint && CheckVector(other.Contact))
		{
			return true;
		}
		if (!base.PhysicsCollisionCondition(other))
		{
			return false;
		}
		// Without flags the base test alone decides.
		if (kind == 0)
		{
			return true;
		}
		// With several contacts, any single one passing is enough.
		if (other.MultiContact.Count > 0)
		{
			foreach (Vector contact in other.MultiContact)
			{
				if (CheckOneVector(contact, other.Hitbox.Bounds))
				{
					return true;
				}
			}
			return false;
		}
		return CheckOneVector(other.Contact, other.Hitbox.Bounds);
	}

	private bool CheckOneVector(Vector contact, Rectangle hitbox)
	{
		if (!contact.Exists)
		{
			return false;
		}
		if (!PotentialCollide(contact))
		{
			return false;
		}
		if (LowerRange(contact, RawHitbox) >= HigherRange(contact, RawHitbox))
		{
			return false;
		}
		Rectangle gridHitbox = GridHitbox;
		// Projects the other hitbox's four corners onto the contact, clamped to the segment,
		// giving the closest points on the surface.
		Coord lowerLeft = contact.Position(Calc.Clamp(Calc.PointProject(new Coord(hitbox.X1, hitbox.Y1), contact.Start, contact.End), 0.0, 1.0));
		Coord lowerRight = contact.Position(Calc.Clamp(Calc.PointProject(new Coord(hitbox.X2, hitbox.Y1), contact.Start, contact.End), 0.0, 1.0));
		Coord upperLeft = contact.Position(Calc.Clamp(Calc.PointProject(new Coord(hitbox.X1, hitbox.Y2), contact.Start, contact.End), 0.0, 1.0));
		Coord upperRight = contact.Position(Calc.Clamp(Calc.PointProject(new Coord(hitbox.X2, hitbox.Y2), contact.Start, contact.End), 0.0, 1.0));
		// The surface direction picks which edge or corner of the touching object is checked
		// against this box; unknown quadrants never collide.
		switch (contact.Angle.Quadrant)
		{
		case Angle.Q.Right:
			return Calc.SegBox(lowerLeft, lowerRight, gridHitbox.A, gridHitbox.B);
		case Angle.Q.UpRight:
			return Calc.PointBox(lowerRight, gridHitbox.A, gridHitbox.B, true);
		case Angle.Q.Up:
			return Calc.SegBox(lowerRight, upperRight, gridHitbox.A, gridHitbox.B);
		case Angle.Q.UpLeft:
			return Calc.PointBox(upperRight, gridHitbox.A, gridHitbox.B, true);
		case Angle.Q.Left:
			return Calc.SegBox(upperRight, upperLeft, gridHitbox.A, gridHitbox.B);
		case Angle.Q.DownLeft:
			return Calc.PointBox(upperLeft, gridHitbox.A, gridHitbox.B, true);
		case Angle.Q.Down:
			return Calc.SegBox(upperLeft, lowerRight, gridHitbox.A, gridHitbox.B);
		case Angle.Q.DownRight:
			return Calc.PointBox(lowerLeft, gridHitbox.A, gridHitbox.B, true);
		default:
			return false;
		}
	}

	public override bool CollisionCondition(Player other)
	{
		return PhysicsCollisionCondition(other);
	}

	public bool PotentialCollide(Vector v)
	{
		// Requires the surface kind to match a set flag. With paintSpray, the box centre must also
		// be on the non-negative side of the surface by Calc.PointSurface.
		return Calc.Split(v.GetKind, (kind & DeathZoneKind.Ground) == DeathZoneKind.Ground, (kind & DeathZoneKind.Right) == DeathZoneKind.Right, (kind & DeathZoneKind.Left) == DeathZoneKind.Left, (kind & DeathZoneKind.Ceiling) == DeathZoneKind.Ceiling, string.Empty) && (!paintSpray || Calc.PointSurface(GridHitbox.Center, v.Start, v.End) >= 0.0);
	}
}

/*
 * Loads a level and rebuilds polygon edge data. Load flags a parallax reset, runs
 * LayerManager.LoadData, then asks the Controller object's EditorManager to check required
 * objects. LoadPolygonVectors turns one polygon's mesh or collider outline into a closed chain of
 * vectors in its layer's store and recurses into children. RecoverVectors runs it over every
 * layer, checks grid alignment of player vectors, re-sorts the layers and raises the shared dirty
 * flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class SaveManager
{
	public static bool loading = false;
	public static bool needParallaxReset;

	public static bool IgnoreErrors()
	{
		string name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		// True in the scene named LevelTemplate or when no active object is named Controller; Save
		// returns at once in either case.
		return name == "LevelTemplate" || GameObject.Find("Controller") == null;
	}

	public static void Save()
	{
		if (IgnoreErrors())
		{
			return;
		}

		LayerManager man = LayerManager.Manager;
	}
	
	public static void Load()
	{
		needParallaxReset = true;
		LayerManager.Manager.LoadData();
		GameObject control = GameObject.Find("Controller");
		// A scene without a "Controller" object, which IgnoreErrors allows, has nothing to check.
		if (control != null)
			control.GetComponent<EditorManager>().CheckRequiredObjects();
	}

	public static bool HasPolygonChildren(Transform polygon)
	{
		// Looks only at the first child's name.
		return polygon.childCount != 0 && polygon.GetChild(0).name.StartsWith("Polygon");
	}

	public static void LoadPolygonVectors(Transform polygon, Layer layerScript, bool snapPolygons = false, bool forceRewrite = false)
	{
		// Untagged objects return before the child loop, so nothing below them is visited.
		if (polygon.tag != "Polygon")
		{
			return;
		}

		MeshRenderer rend = polygon.GetComponent<MeshRenderer>();
		Polygon flatPoly = polygon.GetComponent<Polygon>();
		// Rebuilds a polygon that is unrendered or invisible and sits directly under Polygons or
		// has no polygon child, and also any polygon under Polygons that has no polygon child.
		if (((rend == null || flatPoly.Invisible) && 
		     (polygon.parent.name == "Polygons" || !HasPolygonChildren(polygon))) || 
		    (!HasPolygonChildren(polygon) && polygon.parent.name == "Polygons"))
		{
			// Vectors already present are kept unless forceRewrite is set.
			if (!forceRewrite && flatPoly.vectors.Count > 0)
			{
				return;
			}

			bool dirty = false;

			Vector3 scale = polygon.localScale;
			// Any x or y scale other than 1 marks the polygon dirty: the scale is baked into the
			// points and the mesh is rebuilt further down.
			if (scale.x != 1 || scale.y != 1)
			{

#region Handle Scaling
				List<GameObject> vectorAssets = new List<GameObject>();
				List<Transform> polyHoles = new List<Transform>();
				// Destroy vector assets...
				for (int i = 0; i < polygon.childCount; i++)
				{
					Transform child = polygon.GetChild(i);
					if (child.tag == VectorAssets.TAG)
					{
						if (vectorAssets.Count == 0)
						{
							Debug.LogWarning("Polygon was scaled with vector assets. Can't automatically scale vector assets, so deleting them instead. Polygon name: " + polygon.name);
						}
						vectorAssets.Add(child.gameObject);
					}
					else if (child.tag == Polygon.TAG)
					{
						polyHoles.Add(child);
					}
				}

				// A polygon with hole children is reset to unit scale and zero position instead,
				// and left without new vectors; this return also skips its children.
				if (polyHoles.Count > 0)
				{
					Debug.LogWarning("Can't scale polygons with holes, resetting scale back to 1 for polygon: " + polygon.name);
					polygon.localScale = new Vector3(1, 1, 1);
					foreach (Transform t in polyHoles)
					{
						t.localScale = new Vector3(1, 1, 1);
					}
					polygon.localPosition = Vector3.zero;
					return;
				}

				foreach (GameObject go in vectorAssets)
				{
					UnityEngine.Object.DestroyImmediate(go);
				}

				dirty = true;
#endregion
			}

			if (flatPoly.vectors.Count > 0)
			{
				List<Vector> oldVectors = new List<Vector>(flatPoly.vectors);
				flatPoly.vectors.Clear();
				foreach (Vector v in oldVectors)
				{
					// Old vectors go through the vector manager before new ones are added.
					flatPoly.GetVectorManager().Remove(v, false, true);
				}
			}

			bool noMesh = flatPoly.GetComponent<MeshFilter>().sharedMesh == null;

			Vector2[] points;

			// Without a mesh the outline comes from the collider's first path; otherwise the mesh
			// vertices are read in order as the outline.
			if (noMesh)
			{
				PolygonCollider2D col = polygon.GetComponent<PolygonCollider2D>();
				points = col.GetPath(0);
			}
			else
			{
				Vector3[] vertices = polygon.GetComponent<MeshFilter>().sharedMesh.vertices;
				points = new Vector2[vertices.Length];
				for (int i = 0; i < points.Length; i++)
				{
					points[i] = vertices[i];
				}
			}

			bool noParallax = layerScript.parallaxDepth == 0;

			Vector2 firstKeypoint = points[0] + (Vector2)polygon.position;
			// Snapping applies only at parallax depth 0. An unscaled polygon moves as a whole by
			// the first point's offset; a dirty one snaps each point in the loop below.
			if (!dirty && snapPolygons && noParallax)
			{
				Vector2 snapOffset = VectorEditor.GetSnapOffset(new Coord(firstKeypoint.x, firstKeypoint.y));
				polygon.position -= (Vector3)snapOffset;
			}

			// Start at local zero as if it wasn't actually some scaled or offset object
			Coord lastKeypoint = Vector2.zero;
			Vector vector;
			Vector2 lastPoint = Vector2.zero;
			List<Vector> vectors = new List<Vector>();
			List<Vector2> newPoints = new List<Vector2>();
			for (int i = 0; i < points.Length; i++)
			{
				Vector2 scale2 = polygon.localScale;
				Vector2 newPoint = new Vector2(points[i].x * scale2.x, points[i].y * scale2.y);
				newPoint += (Vector2)polygon.position;
				if (dirty && snapPolygons && noParallax)
				{
					newPoint -= VectorEditor.GetSnapOffset(newPoint);
				}
				newPoints.Add(newPoint);

				if (i == points.Length - 1)
				{
					lastPoint = newPoint;
				}

				if (i != 0)
				{
					// Each edge starts where the previous returned vector ends, following its Tail
					// when one exists, so the chain continues from what the store produced.
					vector = layerScript.vectors.Add(lastKeypoint.x, lastKeypoint.y, newPoint.x, newPoint.y);
					vectors.Add(vector);
					if (vector.Tail.Exists)
					{
						vector = vector.Tail;
					}
					lastKeypoint = vector.End;
				}
				else
				{
					firstKeypoint = newPoint;
					lastKeypoint = newPoint;
				}
			}

			// Closing edge: points A, B, C give A to B, B to C, then C to A.
			vector = layerScript.vectors.Add(lastPoint.x, lastPoint.y, firstKeypoint.x, firstKeypoint.y);
			vectors.Add(vector);

			flatPoly.vectors = vectors;

			if (dirty)
			{
				// The new points already include position and scale, so the object goes back to
				// zero position and unit scale.
				flatPoly.RebuildMesh(newPoints);

				polygon.position = Vector3.zero;
				polygon.localScale = new Vector3(1, 1, 1);

				if (snapPolygons && noParallax)
				{
					Vector2 snapOffset = VectorEditor.GetSnapOffset(polygon.position);
					polygon.position -= (Vector3)snapOffset;
				}
			}
		}

		// Children are visited whether or not this polygon was rebuilt.
		for (int i = 0; i < polygon.childCount; i++)
		{
			SaveManager.LoadPolygonVectors(polygon.GetChild(i), layerScript, snapPolygons, forceRewrite);
		}
	}

	// Turn all polygons into vectors
	public static void RecoverVectors(bool snapToGrid = false, bool forceRewrite = false)
	{
		foreach (Layer layer in LayerManager.Manager.Layers)
		{
			for (int n = 0; n < layer.PolygonParent.childCount; n++)
			{
				SaveManager.LoadPolygonVectors(layer.PolygonParent.GetChild(n), layer, snapToGrid, forceRewrite);
			}
		}

		CheckPlayerVectors();
		LayerManager.FixLayers();
		MarkDirty();
	}

	/// <summary> Ensure all player path vectors are aligned to the grid. Warns if not </summary>
	public static void CheckPlayerVectors()
	{
		foreach (Vector v in MasterController.GetCollisionVectors())
		{
			CheckVectorAlign(v);
		}
	}

	public static void CheckVectorAlign(Vector vector)
	{
		if (!vector.Exists)
		{
			return;
		}

		Coord start = vector.Start;
		Coord end = vector.End;
		// Each end must equal itself rounded to GRID_SIZE; otherwise one warning is logged for the
		// vector.
		if (start.Round(VectorEditor.GRID_SIZE) != start || end.Round(VectorEditor.GRID_SIZE) != end)
		{
			Debug.LogWarning("Warning: Vector not aligned to grid.");
		}
	}

	/// <summary> Set when the level holds changes that are not saved yet </summary>
	public static bool dirty;

	public static void MarkDirty()
	{
		dirty = true;
	}
}

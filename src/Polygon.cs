using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Polygon : MonoBehaviour
{
	// Note: should be an actual tag in unity since we search for tags sometimes
	public static string TAG = "Polygon";

	public List<Tuple<Coord, Coord>> savedVectors;

	public List<Vector> vectors;
	public bool startDeactivated;

	public Polygon() { }

	public List<Vector> GetVectors()
	{
		return vectors;
	}

	public Layer Layer { get { return GetComponentInParent<Layer>(); } }

	public bool HasVector(Vector v)
	{
		return vectors.Contains(v);
	}

	public IEnumerable<SpriteRenderer> VectorAssets
	{
		get
		{
			return Utils.GetComponentsInImmediateChildren<SpriteRenderer>(transform);
		}
	}
	public SpriteRenderer[] AllVectorAssets(bool includeInactive)
	{
		return GetComponentsInChildren<SpriteRenderer>(includeInactive);
	}

	public Vector.VectorManager GetVectorManager()
	{
		Vector.VectorManager vMan = Layer.vectors;
		if (vMan == null)
			Debug.LogWarning("Can't find vector manager for polygon: " + name);
		return vMan;
	}

	/// <summary>
	/// Creates a list of Vector2s for all points on this polygon.
	/// </summary>
	/// <returns></returns>
	public List<Vector2> PointList()
	{
		List<Vector2> polyPoints = new List<Vector2>();
		foreach (Vector v in vectors)
		{
			// Skipping point vectors keeps this list the same length as the collider outline built
			// from it.
			if (v.Exists && !v.IsPoint)
				polyPoints.Add(v.End.V2);
		}

		return polyPoints;
	}

	/// <summary>
	/// Make sure both the vectors and triangles are up to date on this polygon.
	/// </summary>
	public void VerifyVectors()
	{
		// If the vectors are completely empty, we have nothing to  verify. Or should we destroy the poly?
		if (vectors == null || vectors.Count == 0)
			return;

		// Check if we have nonexistent vectors and can fix with recovery lookup.
		foreach (Vector v in vectors)
		{
			// One missing vector is enough to rebuild the lookup from every polygon on the layer,
			// so it runs at most once.
			if (!v.Exists)
			{
				List<List<Vector>> allPolyVecs = new List<List<Vector>>();
				foreach (Polygon poly in Layer.AllPolygons(false))
				{
					allPolyVecs.Add(poly.vectors);
				}

				GetVectorManager().RecoverLookup(allPolyVecs);
				break;
			}
		}

		// Second pass, Make sure all vectors exist.
		foreach (Vector v in vectors)
		{
			if (!v.Exists)
			{
				Debug.LogError("Nonexistent vector on polygon.");
				return;
			}
		}

		// Both passes above guarantee every vector exists, so this takes the first one whenever
		// the list is non-empty.
		Vector startV = Vector.Null;
		foreach (Vector v in vectors)
		{
			if (v.Exists)
			{
				startV = v;
				break;
			}
		}

		if (startV.Exists)
		{
			if (startV.FormsLoop())
			{
				// Re-crawling puts the vectors back in loop order starting from startV.
				vectors = CrawlLoop(startV);
			}
			else
			{
				Debug.LogWarning("Polygon attached to non-looping vector: " + name);
			}
		}
		else
		{
			Debug.LogWarning("Polygon attached to non-existent vector: " + name);
		}
	}

	public bool CheckMismatchedOffset(out Vector2 offset, bool showError)
	{
		offset = Vector2.zero;
		List<Vector2> pointsA = new List<Vector2>(GetComponent<PolygonCollider2D>().points);
		List<Vector2> pointsB = PointList();

		if (pointsA.Count != pointsB.Count)
		{
			if (showError)
				Debug.LogWarning("Polygon collider point count does not match vector count: " + name + " (" + pointsA.Count + "," + pointsB.Count + ")");

			return false;
		}

		// Check for any mismatch by checking the difference in positions between two sorted lists.
		// Sorting is slow, but it gets the job done. (There's probably a better way. don't
		// care enough.)
		pointsA.Sort(new Utils.Vector2Comparer());
		pointsB.Sort(new Utils.Vector2Comparer());

		Vector2 vecDif = pointsA[0] - pointsB[0];
		for (int i = 1; i < pointsA.Count; i++)
		{
			// Points match only if every sorted pair is offset by the same vector as the first
			// pair, within a squared distance of 0.001.
			if ((vecDif - (pointsA[i] - pointsB[i])).sqrMagnitude > 0.001d)
			{
				if (showError)
					Debug.LogWarning("Polygon collider point content does not match vectors: " + name);

				return false;
			}
		}

		// The offset is taken from vectors to collider, the reverse sign of vecDif.
		offset = pointsB[0] - pointsA[0];
		return true;
	}

	public bool HasSaneState
	{
		get
		{
			if (this == null || Layer == null || vectors == null || vectors.Count == 0 || GetComponent<MeshRenderer>()==null
				|| GetComponent<MeshFilter>()==null || vectors.Exists(x => !x.Exists))
			{
				return false;
			}

			return true;
		}
	}

	private static List<Vector> CrawlLoop(Vector vector, List<Vector2> pointList = null)
	{
		List<Vector> newVectors = new List<Vector>();
		Vector endVector = Vector.Null;
		// Stops when the walk returns to the first vector; a Null or broken tail ends it early
		// with a partial list.
		for (Vector current = vector; current != endVector; current = current.Tail)
		{
			if (!current.Exists)
			{
				Debug.Log("Warning: nonexistent or non-looping vector in attempted loop.");
				break;
			}

			if (!endVector.Exists)
				endVector = current;

			// The Contains check keeps a vector that is reached twice from being listed twice.
			if (!newVectors.Contains(current))
				newVectors.Add(current);

			// Point vectors add no corner to the outline.
			if (pointList != null && !current.IsPoint)
				pointList.Add(current.End.V2);
		}
		return newVectors;
	}

	public static IEnumerable<Polygon> AllPolygons()
	{
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Polygon"))
			yield return go.GetComponent<Polygon>();
	}

	public bool Clockwise(List<Vector2> polyPoints = null)
	{
		if (polyPoints == null)
			polyPoints = PointList();

		float sum = 0.0f;
		// Shoelace-style sum of (x2 - x1)(y2 + y1) over every edge, wrapping the last point to the
		// first. Example: (0,0),(0,1),(1,1),(1,0) sums to 2, which is positive, so it counts as
		// clockwise.
		for (int i = 0; i < polyPoints.Count; i++)
		{
			Vector3 a = polyPoints[i];
			Vector3 b;
			if (i == polyPoints.Count - 1)
				b = polyPoints[0];
			else
				b = polyPoints[i + 1];

			float x = b.x - a.x;
			float y = b.y + a.y;
			sum += x * y;
		}

		return sum > 0.0f;
	}

	public bool Invisible
	{
		get
		{
			return !GetComponent<MeshRenderer>().enabled;
		}
		set
		{
			GetComponent<MeshRenderer>().enabled = !value;
		}
	}

	public Material Material
	{
		get { return GetComponent<MeshRenderer>().sharedMaterial; }
		private set { GetComponent<MeshRenderer>().sharedMaterial = value; }
	}

	public bool Show
	{
		get
		{
			return !Invisible;
		}
		set
		{
			// A counterclockwise loop stays hidden even when shown is requested; counterclockwise
			// loops act as holes.
			Invisible = !(value && Clockwise());
		}
	}

	public void ClearVectors()
	{
		vectors.Clear();
	}
	public void AddVector(Vector v)
	{
		vectors.Add(v);
	}

	public static Mesh CreateMesh(List<Vector2> vector2s)
	{
		Vector2[] vertVector2Array = new Vector2[vector2s.Count];
		for (int i = 0; i < vector2s.Count; i++)
			vertVector2Array[i] = vector2s[i];

		int[] triangles = BetterTriangulator.Triangulate(vector2s.ToArray());

		Vector3[] verts3 = new Vector3[vertVector2Array.Length];

		for (int i = 0; i < verts3.Length; i++)
			verts3[i] = new Vector3(vertVector2Array[i].x, vertVector2Array[i].y, 0);

		Mesh mesh = new Mesh
        {
            vertices = verts3,
            triangles = triangles
        };

        mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

	[ContextMenu("Show MeshFilters")]
	public void ShowMeshFilters()
	{

	}

	public void UpdateMaterial(bool ignoreAssets = false)
	{
		Material = Layer.Material;
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).tag == "Polygon")
				transform.GetChild(i).GetComponent<Polygon>().UpdateMaterial(true);
		}

		if (!ignoreAssets)
		{
            foreach (var renderer in VectorAssets)
            {
                renderer.sharedMaterial = Layer.Material;
            }
		}
	}

	public Mesh RebuildMesh(List<Vector2> points = null)
	{
		List<List<Vector2>> innerVerts = new List<List<Vector2>>();
		foreach (Transform child in transform)
		{
			if (child.GetComponent<Polygon>() != null)
				innerVerts.Add(child.GetComponent<Polygon>().PointList());
		}

		if (points == null)
			points = PointList();

		// Try to link holes.
		for (int holeCount = innerVerts.Count, offset = 0; offset < holeCount; offset++)
		{
			for (int hole = 0; hole < innerVerts.Count; hole++)
			{
				if (LinkOuterToInner(points, innerVerts, hole))
				{
					innerVerts.RemoveAt(hole);
					break;
				}
			}
		}

		// Any hole still unlinked makes the whole splice untrusted, so the mesh falls back to the
		// plain outer loop without holes.
		if (innerVerts.Count > 0)
		{
			Debug.LogError("Error with triangulation.");
			points = PointList();
		}

		Mesh mesh = CreateMesh(points);
		mesh.name = name + "_mesh";

		Utils.GetOrAddComponent<MeshRenderer>(gameObject);
		MeshFilter mf = Utils.GetOrAddComponent<MeshFilter>(gameObject);
		// The old mesh is owned by this polygon; destroy it before replacing so it does not leak.
		// Destroy is not allowed outside play mode, hence DestroyImmediate there.
		if (mf.sharedMesh != null)
		{
			if (Application.isPlaying)
				Destroy(mf.sharedMesh);
			else
				DestroyImmediate(mf.sharedMesh);
		}
		mf.sharedMesh = mesh;
		Invisible = false;

		PolygonCollider2D coll = Utils.GetOrAddComponent<PolygonCollider2D>(gameObject);
		// The collider gets the spliced outline, so hole interiors do not register in point
		// overlap tests.
		coll.points = points.ToArray();
		coll.enabled = true;

		return mesh;
	}

	void OnDestroy()
	{
		if (Application.isPlaying && Utils.HasComponent<MeshFilter>(gameObject))
			Destroy(GetComponent<MeshFilter>().sharedMesh);
	}

	public void Deactivate()
	{
		if (savedVectors == null)
			savedVectors = new List<Tuple<Coord, Coord>>();
		else
			savedVectors.Clear();

		foreach(Vector v in vectors)
		{
			savedVectors.Add(new Tuple<Coord, Coord>(v.Start, v.End));
			// Keep each edge by its coordinates before removing it, since Activate creates new
			// vectors from these pairs.
			GetVectorManager().Remove(v, false, false);
		}

		vectors.Clear();

		gameObject.SetActive(false);
	}
	public void Activate()
	{
		// Activate only rebuilds vectors when Deactivate saved some; the saved list is emptied so
		// a second call adds nothing.
		if (savedVectors != null && savedVectors.Count > 0)
		{
			foreach (Tuple<Coord, Coord> t in savedVectors)
				vectors.Add(GetVectorManager().Add(t.a, t.b));
			savedVectors.Clear();
		}

		gameObject.SetActive(true);
	}

	/// <summary>
	/// Clears all vector assets in the children of this polygon (named "cornerNormal" and "cornerBlur")
	/// Generates new child vector asset objects at all "semi-important" vector ends (distinct start and
	/// end polygons).
	/// </summary>
	public void RemakeVectorCorners(bool debug, ref int destroy, ref int add, ref int semi)
	{
		IEnumerable<SpriteRenderer> renderers = Utils.GetComponentsInImmediateChildren<SpriteRenderer>(transform);

		// Only children with no sprite, or circle sprites without a VectorAssetKey, are removed;
		// keyed assets are kept and used below.
		foreach (SpriteRenderer sp in renderers.Where(x => x.sprite == null || (!Utils.HasComponent<VectorAssetKey>(x.gameObject) && x.sprite.name.Contains("circle"))).ToArray())
		{
			if (sp.name != "cornerNormal" && sp.name != "cornerBlur")
				Debug.Log(sp.name + "; sprite: " + (sp.sprite == null ? "Missing" : sp.sprite.name));

			if (!debug)
			{
				DestroyImmediate(sp.gameObject);
			}
			destroy++;
		}

		IEnumerable<VectorAssetKey> keys = Utils.GetComponentsInImmediateChildren<VectorAssetKey>(transform);
		
		foreach (Vector v in vectors)
		{
			if (v.Exists)
			{
				// A corner piece only goes on a joint with a negative tail angle, where two keyed
				// edge assets meet.
				if (v.Tail.Exists && v.TailAngle < 0)
				{
					Vector2 point = v.End.V2;

					VectorAssetKey endKey = keys.FirstOrDefault(x => x.endPoint == point && Utils.HasComponent<SpriteRenderer>(x.gameObject) && x.GetComponent<SpriteRenderer>().sprite != null);
					VectorAssetKey startKey = keys.FirstOrDefault(x => x.startPoint == point && Utils.HasComponent<SpriteRenderer>(x.gameObject) && x.GetComponent<SpriteRenderer>().sprite != null);

					// If both sides have keyed assets a corner is added; if only one side does, it
					// is counted as semi.
					if (endKey != null && startKey != null)
					{
						if (!debug)
						{
							// Blur corners need both sides blurred; a mix of blurred and plain
							// gets a normal corner.
							bool blur = endKey.GetComponent<SpriteRenderer>().sprite.name.Contains("blur") && startKey.GetComponent<SpriteRenderer>().sprite.name.Contains("blur");
							GameObject go; // corner fixer

							if (blur)
							{
								go = Instantiate<GameObject>(Resources.Load<GameObject>("blurVectorEdge"));
								go.name = "cornerBlur";
								go.transform.position = point;
								go.GetComponent<SpriteRenderer>().sharedMaterial = Material;
								go.transform.SetParent(this.transform, false);

							}
							else
							{
								go = Instantiate<GameObject>(Resources.Load<GameObject>("blankVectorEdge"));
								go.name = "cornerNormal";
								go.transform.position = point;
								go.GetComponent<SpriteRenderer>().sharedMaterial = Material;
								go.transform.SetParent(this.transform, false);
							}
						}

						add++;
					}
					else if (endKey != null || startKey != null)
					{
						semi++;
					}
				}
			}
		}
	}

	public static string GetUniqueName()
	{
		int highest = 1;
		
		foreach (Polygon poly in AllPolygons())
		{
			string name = poly.name;
			// Names with "(" are skipped so that Unity's copy suffixes are not parsed. Example:
			// "Polygon_7" gives 7 and "Polygon_7_x" gives 7, and the result is then "Polygon_8".
			if (name.Contains("("))
				continue;

			if (name.Contains("_"))
			{
				int startIndex = name.IndexOf("_");
				int lastIndex = name.LastIndexOf("_");
				int currNum;
				if (startIndex != lastIndex)
					currNum = Int32.Parse(name.Substring(startIndex + 1, lastIndex - startIndex - 1));
				else
					currNum = Int32.Parse(name.Substring(startIndex + 1));
				
                if (highest < currNum)
                    highest = currNum;
			}
		}

		return "Polygon_" + (highest + 1);
	}

	public static void DestroyVector(Vector v, Vector.VectorManager vectorMan)
	{
		Transform hole = null, outer = null;
		List<Transform> transformList = new List<Transform>();
		bool deleteHole = false;

		foreach (Polygon p in AllPolygons())
		{
			if (p.Layer.vectors != vectorMan)
				continue;

			if (p.HasVector(v))
			{
				Transform parent = p.transform.parent;
				GameObject holder = GameObject.Find("OrphanedVectorAssets");
				if (holder == null)
					holder = new GameObject("OrphanedVectorAssets");

				int orphaned = 0;
				foreach (SpriteRenderer r in p.AllVectorAssets(true))
				{
					if (r.transform.parent == p.transform)
					{
						// Circle sprites stay with the polygon and are destroyed with it; other
						// assets are parked inactive under the holder.
						if (r.sprite == null || r.sprite.name != "circle" && r.sprite.name != "blur_circle")
						{
							r.transform.SetParent(holder.transform, false);
							r.gameObject.SetActive(false);
							orphaned++;
						}
					}
				}

				if (orphaned > 0)
					Debug.Log(" Vector Assets orphaned: " + orphaned);

				// A polygon nested under something other than "Polygons" is a hole: remove it and
				// rebuild the parent so the gap closes.
				if (parent != null && parent.name != "Polygons")
				{
					hole = p.transform;
					outer = parent;
					deleteHole = true;
				}
				else
				{
					outer = p.transform;
					foreach (Transform t in outer.transform)
					{
						if (t.tag == "Polygon")
							transformList.Add(t);
					}
				}
				break;
			}
		}

		if (deleteHole)
		{
			if (null == hole || null == outer)
			{
				Debug.LogError("Error in delete hole logic");
				return;
			}

			DestroyImmediate(hole.gameObject);

			outer.GetComponent<Polygon>().RebuildMesh();
			outer.GetComponent<MeshRenderer>().enabled = true;
			outer.GetComponent<Polygon>().Invisible = false;
		}
		else if (outer != null)
		{
			// Deleting an outer polygon first moves its hole children up a level so they survive
			// the destroy.
			foreach (Transform t in transformList)
				t.SetParent(outer.parent);

			DestroyImmediate(outer.gameObject);
		}
	}

	public static GameObject CreatePolygon(Vector vector, bool checkForHole = true, Layer layer = null)
	{
		List<Vector2> loopPoints = new List<Vector2>();
		List<Vector> loopVectors = CrawlLoop(vector, loopPoints);
		return CreatePolygon(loopPoints, loopVectors, checkForHole, layer);
	}

	public static void CopyPolygon(Transform source, Transform target)
	{
		Polygon sourcePoly = source.GetComponent<Polygon>();

		Polygon targetPoly = target.GetComponent<Polygon>();

		targetPoly.ClearVectors();

		List<Vector> sourceVectors = sourcePoly.GetVectors();
		Vector.VectorManager vectorMan = sourcePoly.GetVectorManager();

		foreach (Vector v in sourceVectors)
		{
			if (v.IsPoint)
				continue;

			targetPoly.AddVector(vectorMan.Add(v.X1, v.Y1, v.X2, v.Y2));
		}

		target.name = GetUniqueName();
	}

	private static GameObject CreatePolygon(List<Vector2> polyPoints, List<Vector> vectors, bool checkForHole = true, Layer parentLayer = null)
	{
		Polygon newPoly = Instantiate<GameObject>(Resources.Load<GameObject>("Polygon")).GetComponent<Polygon>();
		if (parentLayer == null)
			newPoly.transform.SetParent(LayerManager.CurrentLayer.PolygonParent, false);
		else
			newPoly.transform.SetParent(parentLayer.PolygonParent, false);

		newPoly.tag = "Polygon";
		newPoly.name = GetUniqueName();

		newPoly.RebuildMesh(polyPoints);

		foreach (Vector v in vectors)
			newPoly.AddVector(v);

		Layer parentLayerComp = parentLayer == null ? LayerManager.CurrentLayer : parentLayer;
		newPoly.UpdateMaterial();

		// Reset local position only after parenting, because SetParent kept the local values of
		// the prefab.
		newPoly.transform.localPosition = Vector3.zero;

		// Render mesh invisible if counterclockwise.
		bool clockwise = newPoly.Clockwise(polyPoints);
		if (!clockwise)
			newPoly.Invisible = true;

		// Try to make hole

		if (checkForHole)
		{
			PolygonCollider2D myCollider = newPoly.gameObject.GetComponent<PolygonCollider2D>();
			List<Collider2D> overlaps = new List<Collider2D>();
			bool holeFound = false, adopted = false;
			foreach (Polygon p in AllPolygons())
			{
				if (p == newPoly || p.Layer.name != parentLayerComp.name)
					continue;

				PolygonCollider2D otherCollider = p.GetComponent<PolygonCollider2D>();

				// Is this polygon's collider completely inside one of our clockwise polys?
				if (clockwise && p.Invisible)
				{
					holeFound = true;
					foreach (Vector2 point in otherCollider.points)
					{
						overlaps.Clear();
						// Collider points are local, so the owner's position is added before the
						// physics query.
						overlaps.AddRange(Physics2D.OverlapPointAll(point + (Vector2)p.transform.position));

						if (!overlaps.Contains(myCollider))
						{
							holeFound = false;
							break;
						}
					}

					if (holeFound)
						p.transform.SetParent(newPoly.transform);
					adopted |= holeFound;
				}

				// Is our polygon collider completely inside one of their clockwise polys?
				if (!clockwise && !p.Invisible)
				{
					holeFound = true;
					foreach (Vector2 point in myCollider.points)
					{
						overlaps.Clear();
						overlaps.AddRange(Physics2D.OverlapPointAll(point + (Vector2)newPoly.transform.position));

						if (!overlaps.Contains(otherCollider))
						{
							holeFound = false;
							break;
						}
					}

					if (holeFound)
					{
						newPoly.transform.SetParent(p.transform);
						// We have to update the collider if we're the hole so it doesn't spawn vector assets on it.
						p.RebuildMesh();
						break;
					}
				}
			}
			// Every adopted hole is rebuilt in through the transform children.
			if (clockwise && adopted)
			{
				// We only remake our own collider on creation because the other collider starts deactivated so they never call RemakeVectorCorners.
				newPoly.RebuildMesh();
			}
		}
		SaveManager.MarkDirty();
		return newPoly.gameObject;
	}

	// Goal: Links outerPoints to a hole without overlapping any other lines.
	// This algorithm is dumb as hell, but I have a good reason to sacrifice speed in terms of the expected sizes of polygons.
	// Sometimes--let's really consider the possibilities and go ahead and entertain the worst case scenario situation--our algorithm will need to handle thousands of points. 
	// From that kind of scale we might break a couple seconds of processing time. The good part is that this only runs when a hole gets created, which can only happen when the\
	// user or a ray charge makes a new polygon, or if our save manager is loading in polygons. Consider the worst case scenario where I have 100 layers, each with 30 polygons,
	// and every polygon is very complex, averaging 50 points per poly, then that's 150k points to compute. If the user or an outside generator is quickly producing new polgons,
	// then they would need to do 120,000 points of processing time with this algorithm to make their vector.
	// 
	//                   It's not bad.
	private static bool LinkOuterToInner(List<Vector2> outerPoints, List<List<Vector2>> innerPoints, int pick)
	{
		// Example: For a pentagon with 2 holes, outerPoints will have 5 points and innerPoints will have 2 items
		// each with 5+ points. pick is 0 or 1.
		int outerIndex = 0;
		int innerIndex = 0;

		int numOuterPoints = outerPoints.Count;
		List<Vector2> myHole = innerPoints[pick];
		int numInnerPoints = myHole.Count;

		// An empty ring returns true so the caller drops it as linked instead of retrying it
		// forever.
		if (numOuterPoints == 0 || numInnerPoints == 0)
		{
			Debug.LogError("Error in making hole.");
			return true;
		}

		bool crossed = false;

		// we try to find an outerPoint, innerPoint combination from which to draw a line, and the times we want to try this is the number of outer+inner total points.

		for (int tries = 0; tries < numInnerPoints * numOuterPoints; tries++)
		{
			crossed = false;

			// For each outer/inner pt combo, check for crosses with all outerPoints lines. We would need to add 1 to outerIndex (or 1 to innerIndex depending on line)
			// for correctness because the outer/innerIndex line our checking against would touch at one point and only one point, were it instead to cross
			// we would run into problems using Calc.SegSeg because it would see the lines as crossing if they overlapped. We check for this by
			// skipping lines that have outerPoints[outerIndex] as either a or b in the (a,b) line segment.
			for (int i = 0; i < numOuterPoints; i++)
			{
				// Skip the two outer edges that meet at the candidate outer point; they touch the
				// bridge at its end and SegSeg would count that as a crossing.
				if (i == outerIndex || (i + 1) % numOuterPoints == outerIndex)
					continue;

				Vector2 o1 = outerPoints[i];
				Vector2 o2 = outerPoints[(i + 1) % numOuterPoints];

				if (Calc.SegSeg(o1, o2, outerPoints[outerIndex], innerPoints[pick][innerIndex], false))
				{
					crossed = true;
					break;
				}
			}

			// Now, we check for crossing innerPoints. We want every inner point line.
			if (!crossed)
			{
				for (int i = 0; i < innerPoints.Count; i++)
				{
					for (int j = 0; j < innerPoints[i].Count; j++)
					{
						// Same rule for the hole being linked: skip its two edges that share the
						// candidate inner point. Edges of other holes are all tested.
						if (myHole == innerPoints[i] && (j == innerIndex || (j+1)%numInnerPoints == innerIndex))
							continue;

						Vector2 o1 = innerPoints[i][j];
						Vector2 o2 = innerPoints[i][(j+1) % innerPoints[i].Count];

						if (Calc.SegSeg(o1, o2, outerPoints[outerIndex], innerPoints[pick][innerIndex], false))
						{
							crossed = true;
							break;
						}
					}
					if (crossed)
						break;
				}
			}
			
			// this line stays the same, we just need to do it for loops above to skip over outerPoints[outerIndex] or innerPoints[pick][innerIndex] for correctness
			if (crossed)
			{
				// Candidates are walked with outerIndex as the fast index and innerIndex as the
				// slow one; the try count of inner times outer points covers every pair exactly
				// once before innerIndex could run past the hole.
				outerIndex++;
				if (outerIndex >= numOuterPoints)
				{
					outerIndex = 0;
					innerIndex++;
				}
			}
			else
			{
				break; // using a break in a for loop runs counter to the name, but what ever
			}
		}

		// No pair gave a clear bridge; outerPoints is left untouched so the caller can try this
		// hole again after others are spliced in.
		if (crossed)
		{
			return false;
		}

		// Splice the hole in as a bridge: outer point, every hole point starting at innerIndex,
		// back to that hole start (h reaches numInnerPoints), then the outer point again. Example:
		// outer square A,B,C,D with outerIndex 1 and hole E,F,G at innerIndex 0 gives
		// A,B,E,F,G,E,B,C,D, ten points instead of seven.
		List<Vector2> verts = new List<Vector2>();
		for (int i = 0; i < numOuterPoints; i++)
		{
			if (i == outerIndex)
			{
				verts.Add(outerPoints[i]);
				for (int h = 0; h <= numInnerPoints; h++)
					verts.Add(innerPoints[pick][(innerIndex + h) % numInnerPoints]);
				verts.Add(outerPoints[i]);
			}
			else
			{
				verts.Add(outerPoints[i]);
			}
		}

		outerPoints.Clear();
		outerPoints.AddRange(verts);

		return true;
	}
}

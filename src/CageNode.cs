/*
 * Builds a 2D mesh outlining a round node where several paths meet. The paths stay sorted by their
 * direction as seen from the node, so Next and Prev can step through them cyclically. GenerateMesh
 * takes each pair of neighbouring paths in turn. It closes the gap between their tangent lines
 * either at the point where the lines cross or with an arc of the node's circle, then triangulates
 * the outline. The Mesh property caches the result until it is set to null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CageNode : MonoBehaviour {
	/// <summary>
	/// Arc step in degrees; a node with no valid paths becomes a 30-sided polygon.
	/// </summary>
	const double resolution = 12;

	public float radius = 256;
	public List<CagePath> paths = new List<CagePath>();

	Mesh mesh;

	public IComparer<CagePath> Sorter => new PathComparer(this);
	public Coord Position { get => transform.position; set => transform.position = value.V3; }
	public Mesh Mesh {
		get {
			if (mesh == null)
				mesh = GenerateMesh();
			return mesh;
		}
		set {
			// Setting null destroys the cached mesh, so the next read rebuilds it.
			if (mesh != null && value == null)
				Destroy(mesh);
			mesh = value;
		}
	}
	public CageZone Zone => transform.parent.GetComponent<CageZone>();

	public CageNode Opposite(CagePath path) =>
		path.head == this ? path.tail :
		path.tail == this ? path.head : null;
	/// <summary>
	/// Both wrap around the list and rely on it being sorted by angle.
	/// </summary>
	public CagePath Next(CagePath path) => paths[(paths.IndexOf(path) + 1) % paths.Count];
	public CagePath Prev(CagePath path) => paths[((paths.IndexOf(path) - 1) + paths.Count) % paths.Count];

	Coord Delta(CagePath path) =>
		path.head == this ? path.Delta :
		path.tail == this ? -path.Delta : Coord.Zero;
	public Angle PathAngle(CagePath path) =>
		path.head == this ? new Angle(path.Delta) :
		path.tail == this ? new Angle(-path.Delta) : new Angle();
	/// <summary>
	/// Half-angle of the outer tangent between this circle and the opposite one, acos((r1 - r2) /
	/// distance) in degrees: radii 300 and 100 at distance 400 give 60, equal radii give 90.
	/// </summary>
	public Angle Leg(CagePath path) {
		return (Angle)(Math.Acos((radius - Opposite(path).radius) / Delta(path).Length) * 180 / Math.PI);
	}
	public Coord LegA(CagePath path) => Point(PathAngle(path) - Leg(path));
	public Coord LegB(CagePath path) => Point(PathAngle(path) + Leg(path));
	public Coord Point(Angle angle) => new Coord(angle, radius);

	public double Distance(Coord other) => (Position - other).Length;

	/// <summary>
	/// Checks whether a's B-side tangent line and b's A-side tangent line cross within both
	/// segments; the far end uses the opposite leg because the sides flip when seen from the other
	/// node, and point is kept relative to this node for use as a local vertex.
	/// </summary>
	public bool Overlap(CagePath a, CagePath b, out Coord point) {
		if (a == b) {
			point = Coord.Zero;
			return false;
		}
		var a0 = Position + LegB(a);
		var a1 = Opposite(a).Position + Opposite(a).LegA(a);
		var b0 = Position + LegA(b);
		var b1 = Opposite(b).Position + Opposite(b).LegB(b);
		var ax = Calc.PointPSeg(a0, a1, b0, b1, false, false);
		var bx = Calc.PointPSeg(b0, b1, a0, a1, false, false);
		point = Coord.Lerp(a0, a1, ax) - Position;
		return ax >= 0 && ax <= 1 && bx >= 0 && bx <= 1;
	}

	public Mesh GenerateMesh() {
		var sort = new List<CagePath>(paths);
		sort.Sort(new PathComparer(this));
		List<Vector2> points = new List<Vector2>();

		foreach (var p in paths)
			if (!p.Valid)
				sort.Remove(p);

		if (sort.Count == 0)
			for (int i = 0; i < 360 / resolution; i++)
				points.Add(Point(new Angle(i * resolution)).V2);
		else {
			for (int i = 0; i < sort.Count; i++) {
				var path = sort[i];
				var next = sort[(i + 1) % sort.Count];
				// When the tangent lines cross, that single point closes the gap.
				if (Overlap(path, next, out var point)) {
					points.Add(point.V2);
					continue;
				}
				var a = PathAngle(path) + Leg(path);
				var b = PathAngle(next) - Leg(next);
				// A gap under one step gets only its two end points; a lone path is its own
				// neighbour and must sweep the full circle.
				if ((double)(b - a) < resolution && path != next) {
					points.Add(Point(a).V2);
					points.Add(Point(b).V2);
					continue;
				}
				// Folds a negative gap into a positive sweep; a 90 degree gap gives steps = 8,
				// which is 9 points 11.25 degrees apart.
				var angle = ((double)(b - a) + 360) % 360;
				int steps = (int)(angle / resolution + 1);
				for (int j = 0; j <= steps; j++)
					points.Add(Point(a + (Angle)(angle * j / steps)).V2);
			}
		}
		points.Reverse();

		var tris = BetterTriangulator.Triangulate(points.ToArray());
		Mesh mesh = new Mesh();
		mesh.SetVertices(points.ConvertAll(x => (Vector3)x));
		mesh.SetTriangles(tris, 0);
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		return mesh;
	}

	public void Add(CagePath path) {
		paths.Add(path);
		// Re-sorting on each add keeps Next, Prev and GenerateMesh in angle order.
		paths.Sort(new PathComparer(this));
	}
	public void OnDrawGizmos() {
		BoxObject.GizmoColor = CageZone.CageGizmoColor;
		Gizmos.DrawMesh(Mesh, transform.position);
	}

	struct PathComparer : IComparer<CagePath> {
		CageNode node;
		public PathComparer(CageNode node) {
			this.node = node;
		}
		public int Compare(CagePath x, CagePath y) =>
			((double)node.PathAngle(x)).CompareTo((double)node.PathAngle(y));
	}
}

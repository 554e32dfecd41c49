/*
 * Represents a straight link between a head node and a tail node as a four-corner quad bounded by
 * the outer tangent lines of the two node circles. Each corner is the tangent point on a node's
 * circle, unless that node reports a crossing with the neighbouring path. In that case the corner
 * is the crossing point, so the quad meets the node's own outline.
 */
using System;
using UnityEngine;

public class CagePath : MonoBehaviour {
	Mesh mesh;

	public CageNode head;
	public CageNode tail;

	public Mesh Mesh {
		get {
			if (mesh == null)
				mesh = GenerateMesh();
			return mesh;
		}
		set {
			if (mesh != null && value == null)
				Destroy(mesh);
			mesh = value;
		}
	}
	public Coord Delta => End - Start;

	public Coord Start => head.transform.position;
	public Coord End => tail.transform.position;

	public Coord SA => Start + head.Point(head.PathAngle(this) - head.Leg(this));
	public Coord SB => Start + head.Point(head.PathAngle(this) + head.Leg(this));
	public Coord EA => End + tail.Point(tail.PathAngle(this) - tail.Leg(this));
	public Coord EB => End + tail.Point(tail.PathAngle(this) + tail.Leg(this));

	/// <summary>
	/// Besides a non-zero length, the nodes must lie farther apart than their radius difference,
	/// which keeps Leg's acos argument inside -1..1.
	/// </summary>
	public bool Valid => Delta != Coord.Zero && Delta.Length > Math.Abs(head.radius - tail.radius);

	/// <summary>
	/// Clamped to 0..1 so Distance measures to the nearest point on the segment rather than on the
	/// infinite line.
	/// </summary>
	public double Nearest(Coord other) => Calc.Clamp(Calc.PointProject(other, Start, End), 0, 1);
	public double Distance(Coord other) => (Coord.Lerp(Start, End, Nearest(other)) - other).Length;
	public double DistanceNormalized(Coord other) => Distance(other) / Calc.Lerp(Nearest(other), head.radius, tail.radius);

	Mesh GenerateMesh() {
		if (!Valid)
			return null;
		var verts = new Vector3[4];
		// Each corner pairs the same side of this path's tangent line that Overlap tests at that
		// node.
		if (head.Overlap(head.Prev(this), this, out var overlap))
			verts[0] = (Start + overlap).V3;
		else
			verts[0] = SA.V3;
		if (head.Overlap(this, head.Next(this), out overlap))
			verts[1] = (Start + overlap).V3;
		else
			verts[1] = SB.V3;
		if (tail.Overlap(tail.Prev(this), this, out overlap))
			verts[2] = (End + overlap).V3;
		else
			verts[2] = EA.V3;
		if (tail.Overlap(this, tail.Next(this), out overlap))
			verts[3] = (End + overlap).V3;
		else
			verts[3] = EB.V3;
		Mesh mesh = new Mesh {
			vertices = verts,
			triangles = new int[] {
				0, 1, 2,
				0, 2, 3,
			},
		};
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		return mesh;
	}

	public void OnDrawGizmos() {
		if (Valid) {
			BoxObject.GizmoColor = CageZone.CageGizmoColor;
			Gizmos.DrawMesh(Mesh, transform.position + new Vector3(0, 0, 0));
		}
	}
}

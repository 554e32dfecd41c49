/*
 * Builds a BoxCover from the collision vectors that overlap an initial box. Collect filters them
 * into the static list against the static cover. Points found along each vector from both ends are
 * then merged in. The box's min and max corners are added when their diagonal ray test allows it.
 * The shared static state makes calls non-reentrant.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PlaySpace {
	private static BoxCover cover;

	private static List<Vector> list = new List<Vector>();

	public static BoxCover GetPlaySpace(BoxCover initial) {
		BoxCover ret = new BoxCover();
		cover = initial;
		list.Clear();

		MasterController.GetCollisionVectors().DoForAll(collect);

		foreach(Vector v in list) {
			ret |= v.Position(Calc.PointPBox(v.Start, v.End, cover.Min, cover.Max));
			ret |= v.Position(1 - Calc.PointPBox(v.End, v.Start, cover.Min, cover.Max));
		}

		Vector ray = MasterController.GetCollisionVectors().CollisionRay(cover.Min, cover.Min + cover.Dimensions);
		if(!ray.Exists || (new Coord(1, 1)).Dot(ray.Nonzero.TurnRight) > 0) {
			ret |= cover.Min;
		}
		ray = MasterController.GetCollisionVectors().CollisionRay(cover.Max, cover.Max - cover.Dimensions);
		if(!ray.Exists || (new Coord(-1, -1)).Dot(ray.Nonzero.TurnRight) > 0) {
			ret |= cover.Max;
		}

		return ret;
	}

	/// <summary>
	/// This delegate is cached so DoForAll gets the same instance each call instead of a new
	/// allocation.
	/// </summary>
	private static readonly Action<Vector> collect = Collect;

	private static void Collect(Vector v) {
		if(Calc.SegBox(v.Start, v.End, cover.Min, cover.Max)) {
			list.Add(v);
		}
	}
}

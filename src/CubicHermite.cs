/*
 * Records position and velocity samples stamped with an integer clock and rebuilds a smooth path
 * between them by cubic Hermite interpolation. Callers advance the clock with Increment and record
 * samples with Add or Push; Push also drops samples more than Duration ticks behind the clock.
 * GetPositions samples the kept window at evenly spaced times, using an entry with an exactly
 * matching stamp or else blending the bracketing pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CubicHermite {
	private struct Entry {
		public Coord position;
		public Coord velocity;
		public int time;

		public Entry(Coord position, Coord velocity, int time) {
			this.position = position;
			this.velocity = velocity;
			this.time = time;
		}
	}

	private int time;
	private int duration;

	private List<Entry> list = new List<Entry>();

	public int Time { get { return time; } set { time = value; } }
	public int Duration { get { return duration; } set { duration = value; } }

	public bool IsEmpty { get { return list.Count == 0; } }

	public CubicHermite(int duration) {
		this.duration = duration;
	}

	private static bool InRange(double t) {
		return t > 0 && t < 1;
	}

	private static double Round(double t) {
		return t < 0.5 ? 0 : 1;
	}

	/// <summary>
	/// PA and PB weight the two positions and equal 1 at their own end; VA and VB weight the
	/// velocities and vanish at both ends. At t = 0.5 they give 0.5, 0.5, 0.125 and -0.125.
	/// </summary>
	private static double PA(double t) {
		return (1 + 2 * t) * (1 - t) * (1 - t);
	}

	private static double VA(double t) {
		return t * (1 - t) * (1 - t);
	}

	private static double PB(double t) {
		return t * t * (3 - 2 * t);
	}

	private static double VB(double t) {
		return t * t * (t - 1);
	}

	/// <summary>
	/// Outside the open interval (0, 1), the nearer endpoint's position is returned, so t = 1.2
	/// yields posB.
	/// </summary>
	private static double InterpolateBase(double t, double posA, double posB, double velA, double velB) {
		return InRange(t) ? posA * PA(t) + posB * PB(t) + velA * VA(t) + velB * VB(t) : t < 0.5 ? posA : posB;
	}

	private static Coord InterpolateCoord(double t, Coord posA, Coord posB, Coord velA, Coord velB) {
		if(!InRange(t)) {
			return t < 0.5 ? posA : posB;
		}
		return new Coord(InterpolateBase(t, posA.x, posB.x, velA.x, velB.x), InterpolateBase(t, posA.y, posB.y, velA.y, velB.y));
	}

	/// <summary>
	/// Returns the last index whose stamp is strictly below the time and whose successor's stamp is
	/// strictly above it, or 0 if none qualifies.
	/// </summary>
	private int GetPair(double time) {
		int left = 0;
		for(int i = 0; i < list.Count - 1; i++) {
			if(list[i].time < time && time < list[i + 1].time) {
				left = i;
			}
		}
		return left;
	}

	/// <summary>
	/// Times at or beyond either end clamp to the first or last entry; otherwise the list is
	/// scanned from the nearer end for an equal stamp, giving -1 if none matches. With stamps 0, 5
	/// and 10, time 7 scans backward and returns -1. The list must not be empty.
	/// </summary>
	private int GetExactIndex(double time) {
		if(list.Count == 1) {
			return 0;
		}
		if(time <= list[0].time) {
			return 0;
		}
		if(list[list.Count - 1].time <= time) {
			return list.Count - 1;
		}
		int ret = -1;
		if(time - list[0].time < list[list.Count - 1].time - time) {
			for(int i = 0; i < list.Count; i++) {
				if(list[i].time == time) {
					return i;
				}
			}
		}
		else {
			for(int i = list.Count - 1; i >= 0; i--) {
				if(list[i].time == time) {
					return i;
				}
			}
		}

		return ret;
	}

	private Coord InterpolatePair(int left, double time) {
		return InterpolateCoord(time, list[left].position, list[left + 1].position, list[left].velocity, list[left + 1].velocity);
	}

	private Coord InterpolateTime(double time) {
		int exact = GetExactIndex(time);
		if(exact >= 0) {
			return list[exact].position;
		}

		int pair = GetPair(time);
		// The Hermite parameter is Calc.Along of the time against the pair's two stamps; entry
		// velocities are applied unscaled.
		time = Calc.Along(time, list[pair].time, list[pair + 1].time);
		return InterpolatePair(pair, time);
	}

	
	public void Add(Coord position, Coord velocity) {
		list.Add(new Entry(position, velocity, time));
	}

	/// <summary>
	/// The entry just added carries the current time, so with a non-negative duration it stops the
	/// trimming loop before the list empties.
	/// </summary>
	public void Push(Coord position, Coord velocity) {
		Add(position, velocity);
		PopToDuration(duration);
	}

	public void Pop() {
		list.RemoveAt(0);
	}

	public void PopToLength(int count) {
		if(count < list.Count) {
			list.RemoveRange(0, list.Count - count);
		}
	}

	public void PopToDuration(int duration) {
		while(list[0].time < time - duration) {
			Pop();
		}
	}

	public void Clear(bool resetTime = false) {
		list.Clear();
		if(resetTime) {
			time = 0;
		}
	}

	public void Increment(int amount = 1) {
		time += amount;
	}

	/// <summary>
	/// A supplied ret must hold at least count elements.
	/// </summary>
	public Vector3[] GetPositions(int count, Vector3[] ret = null) {
		if(ret == null) {
			ret = new Vector3[count];
			ret.Initialize();
		}

		// The window is clipped both to the stored stamps and to the last duration ticks. With
		// stamps 0 to 10, time 10, duration 6 and count 4, samples fall at 4, 6, 8 and 10.
		double timeA = Math.Max(list[0].time, time - duration);
		double timeB = Math.Min(list[list.Count - 1].time, time);

		for(int i = 0; i < count; i++) {
			double t = timeA + (timeB - timeA) * ((double)i / (count - 1));
			ret[i] = (Vector2)InterpolateTime(t);
		}

		return ret;
	}
}

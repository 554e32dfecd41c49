/*
 * Draws a falling waterfall streak as one line. A queue of count random offsets in -1 to 1 is
 * advanced every delay fixed steps, and each Update lays the offsets out as horizontal steps,
 * spaced quadratically downward.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class WaterfallParticle : MonoBehaviour {
	public int count = 100;
	public float range;
	public int delay = 4;
	public float speed = 1f;
	public Layer layer;
	List<float> points;
	LineRenderer Rend { get {  return GetComponent<LineRenderer>(); } }
	Vector3[] poss;
	int inc;
	void Start() {
		points = new List<float>();
		for (int i = 0; i < count; i++) {
			Add();
		}
		poss = new Vector3[count * 2];
		Rend.positionCount = count * 2;
		// The int overload excludes the maximum, so with delay 4 the start phase is 0 to 2.
		inc = Random.Range(0, delay - 1);
		if(layer != null) {
			Rend.sharedMaterial = layer.Material;
		}
	}

	void Update() {
		//update lines'
		float y2 = 0;
		float x2 = 0;
		for (int i = 0; i < count; i++) {

			// Higher indices are newer and sit higher; with delay 4 and inc 0, the last entry gets
			// y = -16 * speed.
			y2 = (count - i) * delay + inc;
			y2 = -y2 * y2 * speed;
			poss[i * 2] = new Vector3(x2, y2, 0);
			// Each step starts at the previous x, with 0 for the first, and ends at the new
			// offset.
			x2 = points[i] * range;
			poss[i * 2 + 1] = new Vector3(x2, y2, 0);
		}
		Rend.SetPositions(poss);
	}

	void FixedUpdate() {
		inc++;
		if(inc >= delay) {
			inc -= delay;
			Push();
		}
	}

	void Push() {
		Add();
		// Dropping the oldest entry keeps exactly count points.
		points.RemoveAt(0);
	}

	void Add() {
		points.Add(Random.Range(-1f, 1f));
	}
}

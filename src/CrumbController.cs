/*
 * Holds public tuning values that are exposed to the Unity inspector; nothing in this class reads
 * or changes them.
 */
using System;

using UnityEngine;

using Random = UnityEngine.Random;

public class CrumbController : MonoBehaviour
{
	public bool keepUpdating = false;
	public float randomness = 0;
	public int resolution = 8;
	public float pressure = 0.5f;
	public float width = 16;
	public float clamp = 1;
	public float speed = 0.25f;
}

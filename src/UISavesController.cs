/*
 * Only holds a savePrefab reference set in the Inspector.
 */
using UnityEngine;

public class UISavesController : MonoBehaviour {
	public GameObject savePrefab;
}

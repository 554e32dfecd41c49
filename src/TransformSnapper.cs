/*
 * Holds only a public integer grid size, which defaults to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransformSnapper: MonoBehaviour
{
	public int gridSize = 1;
}

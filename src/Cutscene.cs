/*
 * Disables its required Animator on wake and exposes a method that logs a message.
 */
using UnityEngine;
[RequireComponent(typeof(Animator))]
public class Cutscene : MonoBehaviour
{

	Animator animator;

	void Awake()
	{
		animator = GetComponent<Animator>();
		animator.enabled = false;
	}

	public void Test()
	{
		Debug.Log("hey");
	}
}

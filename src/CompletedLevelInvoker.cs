/*
 * For each registered invoker, reads completion data for its scene, or the player's current level
 * when that reference is invalid, and invokes completed or nonCompleted accordingly.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class CompletedLevelInvoker : PlayObject
{
	public SceneReference scene;
	public UnityEvent completed;
	public UnityEvent nonCompleted;

	public override void Collide<T>(T other) { Collide<CompletedLevelInvoker, T>(this, other); }

	public static void DoEvents()
	{
		foreach (CompletedLevelInvoker invoker in MasterController.GetObjects().GetObjects<CompletedLevelInvoker>())
		{
			// Stays null when no data is found, and then neither event fires.
			PlayerPip.LevelData data = null;

			// Get the data for the given scene
			if (invoker.scene.IsValid)
			{
				data = PlayerPip.Instance.data.perLevelData[invoker.scene];
			}
			else
			{
				data = PlayerPip.Instance.GetPlayerLevelData();
			}

			// Check if it's been completed and invoke.
			if (data != null)
			{
				if (data.completed)
				{
					invoker.completed.Invoke();
				}
				else
				{
					invoker.nonCompleted.Invoke();
				}
			}

		}
	}
}

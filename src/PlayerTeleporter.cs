/*
 * Teleport moves the player to this object's position with zero velocity, optionally snapping the
 * camera and planting it down by plantDown. In the editor it draws a 16 by 64 wire box and a line
 * showing the plant-down distance.
 */
using UnityEngine;

public class PlayerTeleporter : MonoBehaviour
{
	private Player player;

	[Tooltip("Whether to snap the Camera instantly centered on the Player on teleport.")]
	public bool snapCamera;
	[Tooltip ("The vertical distance to plant the Player down to a platform. Give it a negative number like -64.")]
	public float plantDown;

	private void Awake ()
	{
		player = MasterController.GetPlayer ();
	}

	/// <summary>
	/// Teleport the player to the transform with zero velocity.
	/// </summary>
	public void Teleport ()
	{
		player.Teleport (transform.position, Coord.Zero, snapCamera, plantDown);
	}

	private void OnDrawGizmos ()
	{
		Gizmos.color = Color.white.NewAlpha (0.5f);
		Gizmos.DrawWireCube (transform.position, new Vector3 (16, 64, 0));
		Gizmos.DrawLine (transform.position, transform.position + Vector3.up * plantDown);
	}
}

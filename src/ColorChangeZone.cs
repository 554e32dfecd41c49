/*
 * Records whether the Player is inside and asks colorChange to update on every change; colorChange
 * must be assigned before the first collision.
 */
using UnityEngine;

public class ColorChangeZone : BoxObject, ICollidesWith<Player>, INotCollidesWith<Player>
{
	[HideInInspector]
	public ColorChange colorChange;

	[HideInInspector]
	public bool containsPlayer;

	protected override Color BoxColor => Color.blue;

	public override void Collide<T>(T other)
	{
		PlayObject.Collide<T, ColorChangeZone>(other, this);
	}

	public void NotCollisionAction(Player player)
	{
		containsPlayer = false;
		colorChange.UpdatePlayerInZone();
	}

	public void CollisionAction(Player player)
	{
		containsPlayer = true;
		colorChange.UpdatePlayerInZone();
	}
}

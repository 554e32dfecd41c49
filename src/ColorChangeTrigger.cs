/*
 * Runs one of a pair of trigger boxes that share a parent. On entry it hands itself, its sibling
 * and the nearest ColorChange up its parents to ColorChangeManager. On exit it tells the manager
 * it left. The activated flag makes each entry and each exit report only once.
 */
using UnityEngine;

public class ColorChangeTrigger : BoxObject, ICollidesWith<Player>, INotCollidesWith<Player>
{
	public int newRamp;

	[HideInInspector]
	public bool activated;

	private ColorChangeTrigger otherTrigger;

	private ColorChange colorChange;

	protected override Color BoxColor => Color.green;

	protected override void OnStart()
	{
		colorChange = GetComponentInParent<ColorChange>();
		Transform parent = base.transform.parent;
		// Scans the siblings: the last one other than itself with a ColorChangeTrigger becomes
		// otherTrigger, which stays null if there is none.
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			ColorChangeTrigger component = child.GetComponent<ColorChangeTrigger>();
			if (!(component == null) && !child.Equals(base.transform))
			{
				otherTrigger = child.GetComponent<ColorChangeTrigger>();
			}
		}
	}

	public override void Collide<T>(T other)
	{
		PlayObject.Collide<T, ColorChangeTrigger>(other, this);
	}

	public void NotCollisionAction(Player player)
	{
		if (activated)
		{
			activated = false;
			ColorChangeManager.instance.LeaveZone(this);
		}
	}

	public void CollisionAction(Player player)
	{
		if (!activated)
		{
			activated = true;
			ColorChangeManager.instance.ActivateFromTrigger(this, otherTrigger, colorChange);
		}
	}
}

/*
 * Starts the parent legacy cutscene at most once until ResetTrigger, showing a replacement player
 * sprite that the first update hides.
 */
using UnityEngine;

public class CutsceneTrigger : BoxObject
{
	public SpriteAnimController playerReplacement;

	public bool facingRight;

	public bool repeatable;

	private bool triggered;

	private bool ready;

	private CutsceneLegacy cutscene;

	protected override Color BoxColor => Color.magenta;

	public override void Collide<T>(T other)
	{
		PlayObject.Collide<T, CutsceneTrigger>(other, this);
	}

	protected override void OnUpdate()
	{
		// Hides the replacement on the first update only, so it is invisible until Trigger shows
		// it.
		if (!ready)
		{
			if ((bool)playerReplacement)
			{
				playerReplacement.ToggleRenderer(false);
			}
			ready = true;
		}
	}

	public void Trigger()
	{
		// Ignored while any legacy cutscene runs or this object is inactive in the hierarchy.
		if (!triggered && !CutsceneLegacy.isRunning && base.gameObject.activeInHierarchy)
		{
			triggered = true;
			if ((bool)playerReplacement)
			{
				playerReplacement.ToggleRenderer(true);
			}
			GetComponentInParent<CutsceneLegacy>().StartCutscene();
		}
	}

	public bool IsTriggered()
	{
		return triggered;
	}

	public void ResetTrigger()
	{
		triggered = false;
	}

	public bool MovePlayerBeforeStart()
	{
		// Caches the parent cutscene on first use.
		if (!cutscene)
		{
			cutscene = GetComponentInParent<CutsceneLegacy>();
		}
		return cutscene.movePlayerBeforeStarting;
	}
}

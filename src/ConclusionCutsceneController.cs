/*
 * Splits a box into a centre band and two outer bands around a player choice. Each fixed update it
 * tells the animator which outer band the player is in. When Interact is held while the player
 * stands still, it drives that side's emblem to its completed state and the other emblem to
 * default. With no choice being made, each emblem shows ready on the player's side and special
 * elsewhere.
 */
using System;
using UnityEngine;

public class ConclusionCutsceneController : BoxObject
{
	public Animator cutscene;

	public EmblemController leftEmblem;

	public EmblemController rightEmblem;

	public double inner = 0.5;

	public override void Collide<T>(T other)
	{
		PlayObject.Collide<ConclusionCutsceneController, T>(this, other);
	}

	public override bool CollisionCondition(Player other)
	{
		if (!base.CollisionCondition(other))
		{
			return false;
		}
		// Compares the player's distance from the centre with half the width. With width 200 and
		// inner 0.5, a player 60 units off gives 0.6 and counts, while 40 units gives 0.4 and does
		// not.
		return Math.Abs(GridHitbox.Center.x - other.Position.x) / (GridHitbox.Dimensions.x * 0.5) > inner;
	}

	protected override void OnDrawGizmos()
	{
		GizmoColor = BoxColor;
		// Each drawn band is width·(1−inner)/2 wide and centred width·(0.25+0.25·inner) from the
		// centre. With width 200 and inner 0.5 that is 50 wide at offset 75, spanning 50 to 100 on
		// each side.
		Vector2 size = new Vector2((float)(GridHitbox.Dimensions.x * (1.0 - inner) * 0.5), (float)GridHitbox.Dimensions.y);
		Vector2 offset = new Vector2((float)(GridHitbox.Dimensions.x * (0.25 + 0.25 * inner)), 0f);
		Gizmos.DrawCube((Vector2)GridHitbox.Center + offset, size);
		Gizmos.DrawCube((Vector2)GridHitbox.Center - offset, size);
	}

	public void SetSpeeds()
	{
		if (leftEmblem != null)
		{
			leftEmblem.Anim.speed = 1f;
		}
		if (rightEmblem != null)
		{
			rightEmblem.Anim.speed = 1f;
		}
		// The colour change only starts when the player stands left of the centre line.
		if (MasterController.GetPlayer() != null && MasterController.GetPlayer().Position.x - GridHitbox.Center.x < 0.0)
		{
			ColorChangeManager.instance.ActivateWithTimer(2, 2f);
		}
	}

	public void ToCage()
	{
		ValviRio.KingsBird.Achievements.Achievements.Trigger(ValviRio.KingsBird.Achievements.EAchievement.ENDING_CHOICE_PEACE);
	}

	public void ToCloaks()
	{
		ValviRio.KingsBird.Achievements.Achievements.Trigger(ValviRio.KingsBird.Achievements.EAchievement.ENDING_CHOICE_FREEDOM);
	}

	protected override void OnFixedUpdate()
	{
		base.OnFixedUpdate();
		Player player = MasterController.GetPlayer();
		bool inBand = CollisionCondition(player);
		// -1 left band, +1 right band, 0 centre band; choosing is always false in the centre.
		int side = (inBand ? Math.Sign(player.Position.x - GridHitbox.Center.x) : 0);
		bool choosing = inBand && MasterController.GetInput().IsPressed(InputManager.Key.Interact, 0) && player.Velocity.IsZero;
		cutscene.SetInteger("Side", side);
		cutscene.SetBool("Left", side < 0 && choosing);
		cutscene.SetBool("Right", side > 0 && choosing);
		if (side < 0)
		{
			if (choosing)
			{
				leftEmblem.SlowBurst();
				leftEmblem.ToCompleted();
				// Turns the player toward the centre, which is to the right when on the left side.
				player.facingRight = true;
			}
			else
			{
				leftEmblem.StopBurst();
				leftEmblem.ToReady();
			}
		}
		else if (!choosing)
		{
			leftEmblem.ToSpecial();
		}
		else
		{
			leftEmblem.ToDefault();
		}
		if (side > 0)
		{
			if (choosing)
			{
				rightEmblem.SlowBurst();
				rightEmblem.ToCompleted();
				player.facingRight = false;
			}
			else
			{
				rightEmblem.StopBurst();
				rightEmblem.ToReady();
			}
		}
		else if (!choosing)
		{
			rightEmblem.ToSpecial();
		}
		else
		{
			rightEmblem.ToDefault();
		}
	}
}

/*
 * Runs a dream scene in which the player reveals 16 hidden child objects by touching matching
 * spots on a 4 by 4 grid, each touch playing the next of three knowledge clips. Once all 16 are
 * active, found counts fixed steps and drives a timed sequence. The crack appears in stages and
 * crumbles, and the player is pushed upward. From step 240 the crack and the children fade, the
 * player is pulled down toward the centre and plays its death animation, the screen darkens, and
 * the scene moves on at step 800.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WaterDreamController : DreamController
{
	public AudioClip setup, knowledge1, knowledge2, knowledge3, finalTrigger;
	public DreamCrackMaterialSerializer[] borders;
	public DreamCrackMaterialSerializer crack;
	public Image fader;

	/// <summary>
	/// Stays at 0 while the spots are being found, then rises by one each fixed step to drive every
	/// later timing.
	/// </summary>
	private int found;
	
	/// <summary>
	/// Sets the crack colour and copies it to every border.
	/// </summary>
	private Color CrackColorDirect
	{
		get
		{
			return crack.Color;
		}
		set
		{
			crack.Color = value;
			foreach (var b in borders)
			{
				b.Color = crack.Color;
			}
		}
	}

	/// <summary>
	/// Moves the crack colour toward the value through Utils.LinearLerp with 0.02 and copies the
	/// result to every border.
	/// </summary>
	private Color CrackColorLerp
	{
		set
		{
			crack.Color = Utils.LinearLerp (crack.Color, value, 0.02f);
			foreach (var b in borders)
			{
				b.Color = crack.Color;
			}
		}
	}

	public Color crackColor;

	protected override void OnStart ()
	{
		base.OnStart ();

		if (NO_MUSIC)
		{
			setup = null;
			knowledge1 = null;
			knowledge2 = null;
			knowledge3 = null;
			finalTrigger = null;
		}
		
		// Only the first 16 children start hidden; these are the ones the grid spots reveal.
		for (int i = 0; i < Utils.GetOrMakeAntiTransform (transform).childCount; i++)
		{
			var c = Utils.GetOrMakeAntiTransform (transform).GetChild (i);
			if (i < 16)
				c.gameObject.SetActive (false);
		}

		AudioPool.PlayLoop (setup, "Setup1", 0.01f, 1f, 1f, true);
		CrackColorDirect = crackColor.NewAlpha (0);

		found = 0;
	}

	private int knowledgeSound;
	private void DoKnowledge ()
	{
		switch (knowledgeSound) 
		{
		case (0):
			AudioPool.PlayOneShot (knowledge1, 0.5f);
			break;
		case (1):
			AudioPool.PlayOneShot (knowledge2, 0.5f);
			break;
		case (2):
			AudioPool.PlayOneShot (knowledge3, 0.5f);
			break;
		}
		knowledgeSound = (knowledgeSound + 1) % 3;
	}

	protected override void OnFixedUpdate ()
	{
		if (found < 240)
			ApplyVerticalClamp (player);
		ApplyHorizontalClamp (player);
		if (found == 0)
			ApplyAirborneBehavior (player);
		if (found < 240)
		{
			// Revealed children appear by 0.05 per step until found reaches 240, then fade by
			// 0.002 per step.
			for (int i = 0; i < 16; i++)
			{
				var t = Utils.GetOrMakeAntiTransform (transform).GetChild (i);
				if (t.gameObject.activeSelf)
				{
					var a = t.GetComponent<DreamTreeMaterialSerializer> ().Appear;
					t.GetComponent<DreamTreeMaterialSerializer> ().Appear = Mathf.Clamp01 (a + 0.05f);
				}
			}
		}
		else
		{
			for (int i = 0; i < 16; i++)
			{
				var t = Utils.GetOrMakeAntiTransform (transform).GetChild (i);
				if (t.gameObject.activeSelf)
				{
					var a = t.GetComponent<DreamTreeMaterialSerializer> ().Appear;
					t.GetComponent<DreamTreeMaterialSerializer> ().Appear = Mathf.Clamp01 (a - 0.002f);
				}
			}
		}

		var success = true;
		if (found == 0)
		{
			for (int i = 0; i < 16; i++)
			{
				var t = Utils.GetOrMakeAntiTransform (transform).GetChild (i);
				var d = GridHitbox.Dimensions;
				// Spot i sits in a 4 by 4 grid read row by row from the top left. For i 5, column
				// 1 and row 1 give x -d.x/8 and y d.y/8, with a box a fifth of the stage in each
				// direction.
				var spot = new Rectangle (new Coord (-d.x * 3f / 8 + i % 4 * d.x * 2 / 8,
				                                   d.y * 3 / 8 - Math.Floor ((float)i / 4) * d.y * 2 / 8),
				                        GridHitbox.Dimensions.x / 5,
				                        GridHitbox.Dimensions.y / 5);
				if (!t.gameObject.activeSelf && Calc.PointBox (player.Position, spot.A, spot.B))
				{
					DoKnowledge ();
					t.gameObject.SetActive (true);
				}
				if (!t.gameObject.activeSelf)
					success = false;
			}
			// The sequence starts once, on the step where all 16 children are active.
			if (success)
			{
				found = 1;
				AudioPool.PlayOneShot (finalTrigger);
			}
		}
		else
		{
			if (found < 240)
				CrackColorLerp = crackColor.NewAlpha (0.5f);

			crack.Appear = Mathf.Clamp01 (crack.Appear + 0.01f);

			found++;
			if (found == 55) 
				AudioPool.PlayLoop (setup, "Setup1", 1f, 0f);

			// Before 55 the crack stays hidden. It then rises by 0.02 per step, capped at 0.3
			// until 127, at 0.6 until 145 and at 1 until 155, after which Crumble grows by 0.008
			// per step.
			if (found < 55)
				crack.Appear = 0;
			else if (found < 127)
				crack.Appear = Mathf.Clamp (crack.Appear + 0.02f, 0, 0.3f);
			else if (found < 145)
				crack.Appear = Mathf.Clamp (crack.Appear + 0.02f, 0, 0.6f);
			else if (found < 155)
				crack.Appear = Mathf.Clamp (crack.Appear + 0.02f, 0, 1f);
			else
				crack.Crumble = Mathf.Clamp01 (crack.Crumble + 0.008f);

			if (found >= 240)
			{
				// The fraction runs from 0 at 240 to 1 at 340, so the alpha fades from 0.5 to 0.
				CrackColorLerp = crackColor.NewAlpha (0.5f - 0.5f * Mathf.Clamp01 ((found - 240) / 100f));
				if (found == 240)
					ColorChangeManager.instance.ActivateWithTimer (3, 1f);

				if (found == 800)
					end.GoToNext ();

				fader.color = Utils.LinearLerp (fader.color, Color.black, 0.002f);
				// stopForce falls from 1 at step 240 to 0.2 at step 300 and stays there. It scales
				// a pull toward x 0 and toward a y target that sinks from -0.35 to -0.85 of the
				// stage height by step 800.
				var stopForce = 1d - Calc.Lerp (Calc.AlongClamp ((float)found, 240, 300), 0, 0.8);
				player.Velocity += new Coord (-player.Position.x * 0.02 * stopForce / Math.Max (1, player.Position.y / 5),
				                              (-player.Position.y - GridHitbox.Dimensions.y * (0.35 + 0.5 * Calc.AlongClamp ((float)found, 240, 800))) * 0.02 * stopForce);
				player.Velocity *= 0.9;
				player.Modules.anim.Die ();
			}
			else
			{
				// Before step 240 the player is pushed against gravity at three times its strength
				// and damped each step.
				player.Velocity += -player.Gravity * 3;
				player.Velocity *= 0.95;
				if (found == 2)
					ColorChangeManager.instance.ActivateWithTimer (2, 10f);
			}
		}
	}
}

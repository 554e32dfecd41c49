/*
 * Runs a dream scene on a horizontally wrapping stage where two copies mirror the player a third
 * of the stage width to either side. Trees spawn beneath low positions of the player and both
 * copies. OnUpdate keeps the copies' sprites and cloak trails in step with the player.
 * OnFixedUpdate wraps the player, spawns and grows trees, and alternates between two grow loops.
 * Once nine trees have fully appeared, the final audio plays and one large overgrow tree is added.
 * From then on all trees grow by themselves while a step counter fades the screen to black and
 * moves on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class ForestDreamController : DreamController
{
	/// <summary>
	/// Number of mirrored copies; OnUpdate fills index 0 for the right side and index 1 for the
	/// left.
	/// </summary>
	private const int copyCount = 2;
	/// <summary>
	/// Count of trees whose time has reached 1 that triggers the overgrow ending.
	/// </summary>
	private const int overgrowCount = 9;
	private SpriteRenderer[] spriteCopies;
	private LineRenderer[] lineCopies;
	/// <summary>
	/// Buffer for the player's trail points, reallocated only when the trail's point count changes.
	/// </summary>
	private Vector3[] positions;
	/// <summary>
	/// Fixed steps since the overgrow was triggered; the fader starts at 550 and the scene moves on
	/// at 600.
	/// </summary>
	private int overgrown;
	private List<TreeSpawn> trees;
	
	/// <summary>
	/// Pairs a spawned tree with a growth value in [0, 1], which Apply pushes into the tree's
	/// Appear.
	/// </summary>
	private class TreeSpawn
	{
		public DreamTreeMaterialSerializer tree;
		public float time;

		public TreeSpawn ()
		{
		}

		public static TreeSpawn Make (DreamTreeMaterialSerializer tree)
		{
			return new TreeSpawn { tree = tree, time = 0 };
		}

		public void Apply ()
		{
			tree.Appear = time;
		}
	}

	public List<Sprite> treeSprites;
	public GameObject treePrefab;
	public AudioClip setup, grow1, grow2, finalTrigger;
	public Sprite overgrowSprite;
	public Gradient gradient;
	public Image fader;

	/// <summary>
	/// Crossfade state for the grow loops: 1 is idle with grow1 next, -2 is grow1 rising, -1 is
	/// idle with grow2 next, 2 is grow2 rising.
	/// </summary>
	private int growsound = 1;

	protected override void OnStart ()
	{
		base.OnStart ();

		if (NO_MUSIC)
		{
			setup = null;
			grow1 = null;
			grow2 = null;
			finalTrigger = null;
		}

		trees = new List<TreeSpawn> ();

		// The grow loops start with both level arguments at 0.01; StartGrow later raises them with
		// PlayLoop calls under the same names.
		AudioPool.PlayLoop (setup, "Setup1", 0.01f, 1f, 1f, true);
		AudioPool.PlayLoop (grow1, "Grow1", 0.01f, 0.01f, 1f, true);
		AudioPool.PlayLoop (grow2, "Grow2", 0.01f, 0.01f, 1f, true);
	}

	/// <summary>
	/// Builds the copies under the anti-transform: half-scale sprites that share the player's
	/// material and have their PlayerAnimator removed, and clones of the cloak trail's LineRenderer
	/// with FlowTrail removed and local-space points, so that OnUpdate can offset a clone by moving
	/// its transform.
	/// </summary>
	private void InstantiateQuills ()
	{
		spriteCopies = new SpriteRenderer[copyCount];
		for (int i = 0; i < spriteCopies.Length; i++)
		{
			spriteCopies [i] = Utils.MakeSpriteGameObject (null, null, "QuillCopy" + i);
			spriteCopies [i].transform.localScale = new Vector3 (0.5f, 0.5f, 1);
			spriteCopies [i].sortingOrder = 2;
			spriteCopies [i].sharedMaterial = player.Modules.anim.Renderer.sharedMaterial;
			Destroy (spriteCopies [i].GetComponent<PlayerAnimator> ());
			spriteCopies [i].transform.SetParent (Utils.GetOrMakeAntiTransform (transform));
		}

		lineCopies = new LineRenderer[copyCount];
		for (int i = 0; i < spriteCopies.Length; i++) 
		{
			lineCopies [i] = Instantiate (player.Modules.fx.cloakTrail.GetComponentInChildren<LineRenderer> ());
			Destroy (lineCopies [i].GetComponent<FlowTrail> ());
			lineCopies [i].transform.SetParent (Utils.GetOrMakeAntiTransform (transform));
			lineCopies [i].useWorldSpace = false;
			lineCopies [i].enabled = true;
		}
	}

	/// <summary>
	/// Acts only from an idle state, so repeated calls while a loop is rising do nothing; the new
	/// state makes the next burst use the other clip.
	/// </summary>
	private void StartGrow ()
	{
		switch (growsound) 
		{
		case (-1):
			AudioPool.PlayLoop (grow2, "Grow2", 0.01f, 1f, 0.25f, true);
			growsound = 2;
			break;
		case (1):
			AudioPool.PlayLoop (grow1, "Grow1", 0.01f, 1f, 0.25f, true);
			growsound = -2;
			break;
		}
	}

	/// <summary>
	/// Fades whichever grow loop is rising and moves to the idle state that selects the other loop
	/// next; calls made while idle do nothing.
	/// </summary>
	private void EndGrow ()
	{
		switch (growsound) 
		{
		case (-2):
			AudioPool.PlayLoop (grow1, "Grow1", 1f, 0.01f, 0.5f, true);
			growsound = -1;
			break;
		case (2):
			AudioPool.PlayLoop (grow2, "Grow2", 1f, 0.01f, 0.5f, true);
			growsound = 1;
			break;
		}
	}

	protected override void OnFixedUpdate ()
	{
		ApplyVerticalClamp (player);
		ApplyAirborneBehavior (player);

		var hd = GridHitbox.Dimensions.x;
		var borderTele = false;
		if (Math.Abs (player.Position.x) > hd / 2)
		{
			borderTele = true;
		}
		// Wraps x into [-hd/2, hd/2): with hd 1000 and x 600, Floor(1100/1000) is 1, so x becomes
		// -400.
		player.Position = new Coord (player.Position.x - hd * Math.Floor ((player.Position.x + hd / 2) / hd), player.Position.y);
		// After a wrap, the cloak trail is restarted between two trail steps at the wrapped
		// position.
		if (borderTele)
		{
			player.Modules.fx.TrailStep (-1, -1);
			player.Modules.fx.cloakTrail.Start ();
			player.Modules.fx.TrailStep (-1, -1);
		}

		// Trees spawn and grow by proximity only until overgrowCount of them reach time 1; after
		// that the else branch runs on every step.
		if (trees.Count (x => x.time >= 1) < overgrowCount)
		{
			// These are the same wrapped offsets the copies use in OnUpdate, so trees also respond
			// to the copies.
			var p1 = player.Position.x + hd / 3;
			p1 = p1 - hd * Math.Floor ((p1 + hd / 2) / hd);
			var p2 = player.Position.x - hd / 3;
			p2 = p2 - hd * Math.Floor ((p2 + hd / 2) / hd);
			// Spawning happens only while the player is more than 30 percent of the stage height
			// below the origin.
			if (player.Position.y < -GridHitbox.Dimensions.y * 0.3)
			{
				SpawnTreeSafely (player.Position.V3, 150);
				SpawnTreeSafely (new Vector3 ((float)p1, (float)player.Position.y), 150);
				SpawnTreeSafely (new Vector3 ((float)p2, (float)player.Position.y), 150);
			}
			IncrementTreesSlowly (p1, p2);
			// This fires on the step where the count first reaches overgrowCount; the overgrow
			// tree added here starts at time 0, so later steps take the else branch.
			if (trees.Count (x => x.time >= 1) >= overgrowCount)
			{
				AudioPool.PlayLoop (finalTrigger, "FinalTrigger", 0.01f, 1f, 1f, false);
				AudioPool.PlayLoop (setup, "Setup1", 1f, 0.01f, 10f, true);
				AudioPool.PlayLoop (grow1, "Grow1", 1f, 0.01f, 10f, true);
				AudioPool.PlayLoop (grow2, "Grow2", 1f, 0.01f, 10f, true);

				SpawnTree (new Vector3 (0f, 0, 0), overgrowSprite);
			}
		}
		else
		{
			overgrown++;
			IncrementTrees ();
		}

		Update ();
		
		if (overgrown == 600)
			end.GoToNext (120);
		if (overgrown >= 550)
			fader.color = Utils.LinearLerp (fader.color, Color.black, 0.05f);
	}

	/// <summary>
	/// Spawns only if no existing tree lies within border measured on x alone, and the distance
	/// ignores wrapping. The tree goes at a quarter of the given y, lowered by a tenth of the stage
	/// height: y -400 with height 1000 gives -200.
	/// </summary>
	private void SpawnTreeSafely (Vector3 position, float border)
	{
		var free = true;
		foreach (var t in trees)
		{
			if (Math.Abs (t.tree.transform.position.x - position.x) < border)
			{
				free = false;
				break;
			}
		}
		
		if (free)
		{
			SpawnTree (new Vector3 (position.x, (float) (position.y / 4f - GridHitbox.Dimensions.y * 0.1d)));
		}
	}

	protected override void OnUpdate ()
	{
		// The copies are created lazily on the first update.
		if (spriteCopies == null || spriteCopies.Count () == 0)
		{
			InstantiateQuills ();
		}
		float hd = (float)GridHitbox.Dimensions.x;
		var original = player.Modules.anim.Renderer;
		var originalTrail = player.Modules.fx.cloakTrail.GetComponentInChildren<LineRenderer> ();
		if (positions == null || positions.Length != originalTrail.positionCount)
		{
			positions = new Vector3[originalTrail.positionCount];
		}
		originalTrail.GetPositions (positions);
		
		//On the right side
		var px = original.transform.position.x + hd / 3;
		px = px - hd * Mathf.Floor ((px + hd / 2) / hd);
		player.Modules.anim.Renderer.sortingOrder = 2;
		spriteCopies [0].sprite = original.sprite;
		spriteCopies [0].transform.position = new Vector3 (px, 
		                                                  original.transform.position.y, 
		                                                  0);
		spriteCopies [0].transform.rotation = original.transform.rotation;
		spriteCopies [0].sharedMaterial = player.Modules.anim.Renderer.sharedMaterial;

		// The trail copy reuses the player's points and is shifted by the same x offset as its
		// sprite copy.
		lineCopies [0].positionCount = positions.Length;
		lineCopies [0].SetPositions (positions);
		lineCopies [0].transform.position = Vector3.right * ( px - original.transform.position.x );
		lineCopies [0].colorGradient = originalTrail.colorGradient;
		lineCopies [0].widthMultiplier = originalTrail.widthMultiplier;

		//On the Left side
		px = original.transform.position.x - hd / 3;
		px = px - hd * Mathf.Floor ((px + hd / 2) / hd);
		spriteCopies [1].sprite = original.sprite;
		spriteCopies [1].transform.position = new Vector3 (px, 
		                                                  original.transform.position.y, 
		                                                  0);
		spriteCopies [1].transform.rotation = original.transform.rotation;
		spriteCopies [1].sharedMaterial = player.Modules.anim.Renderer.sharedMaterial;

		lineCopies [1].positionCount = positions.Length;
		lineCopies [1].SetPositions (positions);
		lineCopies [1].transform.position = Vector3.right * ( px - original.transform.position.x );
		lineCopies [1].colorGradient = originalTrail.colorGradient;
		lineCopies [1].widthMultiplier = originalTrail.widthMultiplier;
	}

	/// <summary>
	/// After the overgrow, the overgrow tree gains 0.0015 per step, about 667 steps to full, and
	/// every other tree gains 0.01, 100 steps; all are capped at 1.
	/// </summary>
	private void IncrementTrees ()
	{
		foreach (var t in trees)
		{
			if (t.tree.GetComponent<SpriteRenderer>().sprite == overgrowSprite)
			{
				t.time = Mathf.Min (1f, t.time + 0.0015f);
			}
			else
			{
				t.time = Mathf.Min (1f, t.time + 0.01f);
			}
			t.Apply ();
		}
	}

	/// <summary>
	/// Trees within 150 units of the player or either copy position grow by 0.01 per step and all
	/// others by 0.0015. If any nearby tree is still below 1, the grow loop rises; otherwise it
	/// fades.
	/// </summary>
	private void IncrementTreesSlowly (double x1, double x2)
	{
		var playing = false;
		foreach (var t in trees)
		{
			var tp = (Coord)new Vector3 (t.tree.transform.position.x, t.tree.transform.position.y, -(float)GridHitbox.Dimensions.y * 0.6f);
			if ((tp - player.Position).Length < 150
				|| (tp - new Coord (x1, player.Position.y)).Length < 150
				|| (tp - new Coord (x2, player.Position.y)).Length < 150)
			{
				t.time = Mathf.Min (1f, t.time + 0.01f);
				if (t.time < 1)
					playing = true;
			}
			else
			{
				t.time = Mathf.Min (1f, t.time + 0.0015f);
			}
			t.Apply ();
		}

		if (playing)
			StartGrow ();
		else
			EndGrow ();
	}

	private void SpawnTree (Vector3 position, Sprite sprite = null)
	{
		var t = Instantiate (treePrefab).GetComponent<SpriteRenderer> ();
		t.transform.SetParent (Utils.GetOrMakeAntiTransform (transform));
		t.transform.position = position;
		// While overgrown is zero, the scale is a random value between 0.5 and 1.
		t.transform.localScale = Vector3.one * Calc.Lerp (UnityEngine.Random.value, 1f, overgrown > 0 ? 0.5f + (trees.Count - overgrowCount) / 7 : 0.5f);
		var mat = t.GetComponent<DreamTreeMaterialSerializer> ();
		// A given sprite marks the overgrow tree: it gets a fixed 1.3 scale, the gradient's first
		// colour and a sorting order above the other trees.
		if (sprite != null)
		{
			t.sprite = sprite;
			t.transform.localScale = new Vector3 (1.3f, 1.3f, 1f);
			mat.Color = gradient.Evaluate (0f);
			t.sortingOrder = 10;
		}
		else
		{
			// Picks a random index in [0, treeSprites.Count); Random.value can return 1, which
			// would make the index equal to Count, so it is held to the last sprite.
			var i = Mathf.Min ((int)(treeSprites.Count * UnityEngine.Random.value), treeSprites.Count - 1);
			// Sprites at indices 5 and 6 always get full scale.
			if (i == 5 || i == 6)
			{
				t.transform.localScale = new Vector3 (1f, 1f, 1f);
			}
			t.sprite = treeSprites [i];
			// The tree's tint is a random point on the gradient.
			mat.Color = gradient.Evaluate (UnityEngine.Random.value);
		}
		trees.Add (TreeSpawn.Make (mat));
	}
}

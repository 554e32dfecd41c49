/*
 * Attaches a cloak trail effect to a sprite-animated object: each physics step UpdateSprite finds
 * which animation and frame hold the renderer's current sprite, and the trail is shown and stepped
 * with that frame's cloak point in world space, or hidden when no match exists.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class CloakPositioner : MonoBehaviour
{
	public List<PlayerAnimation> animations;

	SpriteRenderer rend;
	CloakTrail trail;
	PlayerAnimation anim;
	int frame = -1;
	public float size = .5f;
	public Vector2 offset = Vector2.zero;
	public float multiplier = 1;

	public bool preloadSprites = true;

	bool Valid
	{
		get
		{
			if (anim == null)
				return false;
			if (frame < 0 || frame > anim.Count)
				return false;
			if (anim.frames[frame] != rend.sprite)
				return false;
			return true;
		}
	}

	Vector2 CloakPoint
	{
		get
		{
			if (!Valid)
				return Vector2.zero;
			// Example: cloakPoint (2, 1), offset zero and size 0.5 give local (1, 0.5) before
			// conversion to world space.
			return transform.TransformPoint((anim.cloakPoint[frame] - (Vector3)offset) * size);
		}
	}

	void Start()
	{
		rend = GetComponent<SpriteRenderer>();
		// The trail is its own instance loaded from Resources, and its Start is called here
		// directly.
		trail = Instantiate(Resources.Load<GameObject>("FX/CloakTrail")).GetComponent<CloakTrail>();
		trail.Start();
		if (preloadSprites)
		{
			GameObject container = new GameObject("Preloaded sprites of " + name);
			foreach (var item in animations)
			{
				Utils.MakeSpriteGameObject(item.frames[0], container.transform, item.name);
			}
			container.SetActive(false);
		}
	}

	void UpdateSprite()
	{
		if (anim == null)
			anim = animations.Find((x) => x.frames.Contains(rend.sprite));

		if (anim != null)
			// Less than zero means the frame has never been defined
			if (frame < 0 || frame > anim.Count)
				frame = anim.frames.IndexOf(rend.sprite);
			else if (anim.frames[frame] != rend.sprite)
			{
				// First, search for a subsequent sprite
				var nextFrame = anim.frames.IndexOf(rend.sprite, frame + 1);
				// If no later match exists, the search falls back to earlier frames; a -1 result
				// also re-runs the animation lookup and makes the next call re-index from scratch.
				if (nextFrame == -1)
					// Search for a previous sprite
					frame = anim.frames.IndexOf(rend.sprite, 0, frame);
				else
					frame = nextFrame;

				// If nothing has been found in the seek for the current animation, seek again
				if (frame == -1)
					anim = animations.Find((x) => x.frames.Contains(rend.sprite));
			}

	}

	void OnEnable()
	{
		if (trail != null)
		{
			trail.Clear();
			trail.gameObject.SetActive(true);
		}
	}

	void OnDisable()
	{
		if (trail != null)
			trail.gameObject.SetActive(false);
	}

	void FixedUpdate()
	{
		UpdateSprite();
		trail.gameObject.SetActive(Valid);
		if (Valid)
			trail.Step(CloakPoint, multiplier);
	}
}

/*
 * Shows the state of the parent receptacle toward the player. A star spins while the receptacle is
 * active and either the cloak direction is nonzero or it holds something. A bar and a glow appear
 * when the player also meets the collision condition and the count is below the maximum or the
 * boss exclusion does not apply. The sprite renderers are created on first access, and the grab
 * particles spread around the receptacle edge.
 */
using UnityEngine;

public class ReceptacleAvailableFX : MonoBehaviour {
	Receptacle _receptacle;
	Player _player;

	[HideInScene]
	public Sprite starSprite;
	[HideInScene]
	public Sprite glowSprite;
	[HideInScene]
	public Sprite barSprite;
	[HideInScene]
	public GameObject grabParticle;

	Receptacle Receptacle {
		get { return _receptacle ?? (_receptacle = transform.parent.GetComponent<Receptacle>()); }
	}

	Player Player {
		get { return _player ?? (_player = MasterController.GetPlayer()); }
	}

	SpriteRenderer _star;
	SpriteRenderer Star {
		// Each sprite is made on first use and cached; Start creates star and glow, and
		// FixedUpdate creates the bar.
		get { return _star ?? (_star = MakeSprite(starSprite, "Star", Vector3.one * 0.5f, 1f)); }
	}
	SpriteRenderer _glow;
	SpriteRenderer Glow {
		get { return _glow ?? (_glow = MakeSprite(glowSprite, "Glow", Vector3.one * 60f, 0.5f)); }
	}
	SpriteRenderer _bar;
	SpriteRenderer Bar {
		get { return _bar ?? (_bar = MakeSprite(barSprite, "Bar", Vector3.one * 0.5f, 0.5f)); }
	}

	SpriteRenderer MakeSprite(Sprite sprite, string name, Vector3 scale, float alpha) {
		var sr = Utils.MakeSpriteGameObject(sprite, transform, name);
		sr.transform.localScale = scale;
		sr.sortingLayerName = "PlayerLayer";
		sr.sortingOrder = 2;
		sr.color = new Color(1f, 1f, 1f, alpha);
		return sr;
	}
	void MakeGrabParticle(Angle angle, Transform follow = null, bool evil = false) {
		var gp = Instantiate(grabParticle);
		gp.GetComponent<GrabParticle>().Set(Receptacle.Position, follow ?? Player.transform, Receptacle.Radius, angle);
		gp.transform.position = (Receptacle.Position + new Coord(angle, Receptacle.Radius)).V3;
		if(evil) {
			// The particle and its first child both move to layer 12.
			gp.layer = 12;
			gp.transform.GetChild(0).gameObject.layer = 12;
		}
	}
	public void MakeGrabParticles(Transform follow = null, bool evil = false) {
		for(var i = 0; i < 3; i++) {
			// Three particles at 0, 120 and 240 degrees.
			MakeGrabParticle(360f * i / 3f, follow, evil);
		}
	}
	void Start() {
		Star.gameObject.SetActive(false);
		Glow.gameObject.SetActive(false);
	}
	void FixedUpdate() {
		var on = Receptacle.Active && (Receptacle.CloakDirection(Player) != 0 || Receptacle.Count > 0);
		// The star spins one degree per fixed step, clockwise once the receptacle holds anything.
		var multiplier = Receptacle.Count > 0 ? -1 : 1;
		Bar.gameObject.SetActive(on && Receptacle.CollisionCondition(Player) && (Receptacle.Count < Receptacle.MaxCount || !Receptacle.BossExclusion(Player)));
		Glow.gameObject.SetActive(Bar.gameObject.activeSelf);
		Bar	.transform.rotation = new Angle(Player.Position - Receptacle.Position).Quaternion;
		// Stretches the bar to the player; a distance of 512 gives an x scale of 100.
		Bar.transform.localScale = new Vector3((float)(Player.Position - Receptacle.Position).Length * 100 / 512, 16, 1);
		Star.gameObject.SetActive(on);
		Star.transform.localRotation *= Quaternion.Euler(0f, 0f, multiplier);
	}
}

/*
 * Tiles polygon edges with themed sprite pieces. Themes and sprites live in static tables indexed
 * alike: slot 0 is NO_THEME, then one slot per AnimatorSimple under the VectorAssets resource
 * folder, each split into small, medium and large sprite lists. AddVectorAssets fills both tables
 * lazily and skips points and already-decorated edges. It then lays randomly ordered pieces along
 * the edge and rebuilds the polygon's corners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VectorAssets : MonoBehaviour
{
	public static string TAG = "VectorAsset";

	public static string NO_THEME = "None";
	
	public static List<string> themes = new List<string>();
	
	public static List<string> namesOfTheme;
	public static string currentTheme = NO_THEME;

	public static List<List<List<Sprite>>> vectorSprites = new List<List<List<Sprite>>> ();

	private void Start()
	{
		if(themes == null)
		{
			return;
		}

		foreach(string s in themes)
		{
			Debug.Log (s);
		}
	}

	/// <summary>
	/// Replaces themes with a fresh list holding NO_THEME first, then one name per AnimatorSimple
	/// under VectorAssets. FillList's sprite table mirrors these indexes.
	/// </summary>
	public static void FillThemes()
	{
		List<string> themes = new List<string>();
		themes.Add(NO_THEME);

		VectorAssets.themes = themes;

		var animators = Resources.LoadAll<AnimatorSimple>("VectorAssets");

		foreach (AnimatorSimple animator in animators) 
		{
			themes.Add(animator.name);
		}
	}

	/// <summary>
	/// Returns -1 when the current theme is not in the list.
	/// </summary>
	public static int GetThemePlacement()
	{
		return themes.IndexOf(currentTheme);
	}

	public static string GetThemePlacement(int i)
	{
		return themes[i];
	}

	public static void AddVectorAssets (GameObject polygon, Vector vector)
	{
		if(vector.IsPoint)
		{
			return;
		}

		// Both tables load only when empty, since FillList appends rather than replaces.
		if (themes == null || themes.Count == 0)
			FillThemes ();

		if (vectorSprites == null || vectorSprites.Count == 0)
			FillList (vectorSprites);

		// An existing key matching this vector means the edge is already decorated, so nothing is
		// added twice.
		foreach (VectorAssetKey vk in Utils.GetComponentsInChildrenAlternate<VectorAssetKey>(polygon.GetComponent<Polygon>())) {
			if (vk.Matches (vector)) {
				return;
			}
		}

		if (currentTheme != NO_THEME) 
		{
			GameObject currentva = null;

			float hyp = Mathf.Sqrt ((float)((vector.X2 - vector.X1) * (vector.X2 - vector.X1) + (vector.Y2 - vector.Y1) * (vector.Y2 - vector.Y1)));

			// Splits the length greedily into pieces of 128, 64 and 16 units. For length 300: 2
			// large pieces leave 44, then 0 medium and 2 small, covering 288. Edges shorter than
			// 16 get no pieces.
			int numberOfLarge = Mathf.FloorToInt (hyp / 128);
			int numberOfMed = Mathf.FloorToInt ((hyp - 128 * numberOfLarge)/64f);
			int numberOfSmall = Mathf.FloorToInt ((hyp - 128 * numberOfLarge - 64 * numberOfMed) / 16f);

			float currentLength = 0;
			float currentHeight = 0;

			float spriteScale = 0;

			bool ok = false;

			// This stretch factor makes the pieces span the whole edge exactly: 300 / 288 ≈ 1.042
			// in the example above.
			float div = hyp / (numberOfLarge * 128 + numberOfMed * 64 + numberOfSmall * 16);

			int leftAssets = numberOfLarge + numberOfMed + numberOfSmall;
			while (leftAssets > 0) 
			{
				// A random size is picked on each pass. If that size is used up, ok stays false
				// and the loop draws again.
				int type = UnityEngine.Random.Range (0, 3);

				if (type == 0 && numberOfLarge != 0) 
				{
					currentva = GameObject.Instantiate (Resources.Load<GameObject> ("blankVectorAsset"));
					SetLargeSprite (currentva);
					currentva.name = "vectorLarge_" + currentTheme;
					ok = true;
					spriteScale = 128f;
					numberOfLarge--;
				} 
				else if (type == 1 && numberOfMed != 0) 
				{
					currentva = GameObject.Instantiate (Resources.Load<GameObject> ("blankVectorAsset"));
					SetMedSprite (currentva);
					currentva.name = "vectorMedium_" + currentTheme;
					ok = true;
					spriteScale = 64f;
					numberOfMed--;
				} 
				else if (type == 2 && numberOfSmall != 0) 
				{
					currentva = (GameObject)GameObject.Instantiate (Resources.Load ("blankVectorAsset"));
					SetSmallSprite (currentva);
					currentva.name = "vectorSmall_" + currentTheme;
					ok = true;
					spriteScale = 16f;
					numberOfSmall--;
				}

				if (ok) 
				{
					leftAssets--;

					currentva.GetComponent<SpriteRenderer> ().color = LayerManager.CurrentLayer.GetColor (0);
					currentva.GetComponent<VectorAssetKey> ().Set (vector);

					currentva.transform.position = new Vector3 ((float)(vector.X1 + currentLength), (float)(vector.Y1 + currentHeight), 0);
					currentva.transform.rotation = Quaternion.Euler (0, 0, (float)vector.Angle);
					currentva.transform.localScale = new Vector3 (div, 1, 1);
					// Because worldPositionStays is false, the position set above is kept as a
					// local position under the polygon.
					currentva.transform.SetParent (polygon.transform, false);

					// Advances the next piece's start by this piece's stretched length along the
					// edge angle, which is given in degrees.
					currentLength += Mathf.Cos ((float)vector.Angle * Mathf.Deg2Rad) * (spriteScale * div);
					currentHeight += Mathf.Sin ((float)vector.Angle * Mathf.Deg2Rad) * (spriteScale * div);
				}

				ok = false;
			}

			int destroyed = 0; int added = 0; int semi = 0;
			polygon.GetComponent<Polygon> ().RemakeVectorCorners (false, ref destroyed, ref added, ref semi);
		}
	}

	static void SetSmallSprite(GameObject va)
	{
		// The int overload of Random.Range excludes its upper bound, so any sprite of the list can
		// be picked; an empty list leaves the piece's sprite as it is.
		List<Sprite> sprites = vectorSprites [GetThemePlacement ()] [0];
		int i = UnityEngine.Random.Range (0, sprites.Count);
		if (sprites.Count > 0)
			va.GetComponent<SpriteRenderer> ().sprite = sprites [i];
	}
	static void SetMedSprite(GameObject va)
	{
		List<Sprite> sprites = vectorSprites [GetThemePlacement ()] [1];
		int i = UnityEngine.Random.Range (0, sprites.Count);
		if (sprites.Count > 0)
			va.GetComponent<SpriteRenderer> ().sprite = sprites [i];
	}
	static void SetLargeSprite(GameObject va)
	{
		List<Sprite> sprites = vectorSprites [GetThemePlacement ()] [2];
		int i = UnityEngine.Random.Range (0, sprites.Count);
		if (sprites.Count > 0)
			va.GetComponent<SpriteRenderer> ().sprite = sprites [i];
	}


	// Three types: 0 - Small, 1 - Medium, 2 - Large
	public static void FillList (List<List<List<Sprite>>> vectorSprites)
	{
		GetThemes();

		List<Sprite> small = new List<Sprite> ();
		List<Sprite> med = new List<Sprite> ();
		List<Sprite> lar = new List<Sprite> ();

		AnimatorSimple[] objects = Resources.LoadAll <AnimatorSimple> ("VectorAssets");

		// Index -1 adds an empty entry, keeping slot 0 aligned with NO_THEME in themes.
		for (int i = -1; i < objects.Length; i++) 
		{
			Sprite [] objs;

			if (i < 0)
				objs = new Sprite[] { };
			else
				objs = objects [i].frames.ToArray ();

			small.Clear ();
			med.Clear ();
			lar.Clear ();

			List<List<Sprite>> theme = new List<List<Sprite>> ();
			vectorSprites.Add (theme);
			for (int j = 0; j < 3; j++) 
			{
				theme.Add(new List<Sprite>());
			}

			for (int j = 0; j < objs.Length; j++) 
			{
				// Frames go to slot 2, 1 or 0 by the name prefix path12, path64 or path16,
				// matching the large, medium and small pickers. Other frames are dropped, and
				// names shorter than six characters make Substring throw.
				if (objs [j].name.Substring (0, 6) == "path12") 
				{
					theme [2].Add (objs [j]);
				}
				else if (objs [j].name.Substring (0, 6) == "path64") 
				{
					theme [1].Add (objs [j]);
				}
				else if (objs [j].name.Substring (0, 6) == "path16")
				{
					theme [0].Add (objs [j]);
				}
			}
		}
	}

	/// <summary>
	/// Appends every theme on each call, so repeated calls leave duplicate names.
	/// </summary>
	private static void GetThemes()
	{
		if (namesOfTheme == null) 
		{
			namesOfTheme = new List<string> ();
		}

		for(int i = 0; i < themes.Count;i++)
		{
			namesOfTheme.Add(themes[i]);
		}
	}
}

/*
 * Keeps the scene's layers, each a child object of this manager with a Layer component and
 * "Polygons" and "Art" containers. The static Manager property finds the manager among the active
 * scene's root objects, and most static helpers reach the layers through it. On Start,
 * SaveManager.Load calls back into LoadData, which selects the player layer, checks player vectors
 * and re-sorts the layers before old colliders and leftover objects are cleared. Edits that change
 * the level call SaveManager.MarkDirty so the level is flagged as holding unsaved changes.
 */
#pragma warning disable 0168

using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LayerManager : MonoBehaviour
{
    #region Data

    /// <summary>
    /// Cached result of the Manager lookup, shared by every caller until it reads as null again.
    /// </summary>
    private static LayerManager manager;

    [SerializeField]
    private List<Gradient> gradients;

    private Material shapeMaterial;

    private Layer _playerLayer;

    /// <summary>
    /// Static selection read through CurrentLayer, which falls back to the player layer whenever
    /// this is null.
    /// </summary>
    private static Layer currentLayer;

    public int currentRamp = 1;

    private static string MATERIAL_DIRECTORY_BASE = "Assets/Materials/";
#endregion

#region Debug

	[ContextMenu("Select All Renderers")]
	private void SelectRenderers()
	{
		// Turns off shadows, light probes and reflection probes on every renderer under this
		// object; run from the component's context menu.
		Renderer[] rs = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in rs)
		{
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			r.receiveShadows = false;
			r.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
			r.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		}
	}
#endregion

	private void Start()
	{
		currentRamp = 1;
		// Load calls LoadData on Manager, so the player layer is chosen and the layers are sorted
		// before the cleanup below runs.
		SaveManager.Load();

		// Delete old polygon colliders
		PolygonCollider2D[] cols = Utils.GetComponentsInChildrenAlternate<PolygonCollider2D>(this);
		foreach (PolygonCollider2D col in cols)
		{
			// Destroy takes effect at the end of the frame, not at once.
			Destroy(col);
		}

		// Delete leftover empty pieces
		GameObject orphans = GameObject.Find("OrphanedVectorAssets");
		if (orphans != null)
		{
			Destroy(orphans);
		}

		// Deactivate any polygons that need it
		Polygon[] polygons = Utils.GetComponentsInChildrenAlternate<Polygon>(this);
		foreach (Polygon poly in polygons)
		{
			if (poly.startDeactivated)
			{
				poly.Deactivate();
			}
		}
	}

	#region Properties

	/// <summary> List of gradients available for use with dynamic backgrounds </summary>
	public List<Gradient> Gradients
	{
		get
		{
			// Never hands back an empty list: a missing or empty list gets one default Gradient,
			// so callers can read element 0.
			if (gradients == null)
			{
				gradients = new List<Gradient>();
			}
			if (gradients.Count == 0)
			{
				gradients.Add(new Gradient());
			}
			return gradients;
		}
	}

	/// <summary> Polygon shape material </summary>
	public Material ShapeMaterial
	{
		get
		{
			// Unity's overloaded equality reports a destroyed component as null, so a destroyed
			// manager returns null instead of building a material.
			if (this == null)
			{
				return null;
			}

			if (shapeMaterial == null)
			{
				// A copy of the material on the Polygon prefab in Resources, made once and
				// destroyed again in OnDestroy.
				shapeMaterial = new Material(Resources.Load<GameObject>("Polygon").GetComponent<Polygon>().Material);
			}

			return shapeMaterial;
		}
	}

	public IEnumerable<Layer> Layers
	{
		get { return Utils.GetComponentsInImmediateChildren<Layer>(transform); }
	}

	public List<Layer> SortedLayers
	{
		get
		{
			// A new list on each call, so callers may reorder it; the order is whatever
			// Layer.LayerComparer defines.
			List<Layer> layers = new List<Layer>(Layers);
			layers.Sort(new Layer.LayerComparer());
			return layers;
		}
	}

	public int Count
	{
		get
		{
			// Counts only immediate children that carry a Layer component.
			int count = 0;
			foreach (Transform t in transform)
			{
				if (t.GetComponent<Layer>() != null) count++;
			}
			return count;
		}
	}

	public Layer PlayerLayer
	{
		get
		{
			// Lookup order: cached value, then a layer named Layer.PLAYER_LAYER among the
			// children, then a newly created one.
			if (_playerLayer != null)
			{
				return _playerLayer;
			}

			// Check if it exists in scene
			foreach (Layer l in Manager.Layers)
			{
				if (l.name == Layer.PLAYER_LAYER)
				{
					_playerLayer = l;
					return l;
				}
			}

			// Create it
			Layer newLayer = CreatePlayerLayer();
			_playerLayer = newLayer;
			return newLayer;
		}
	}

	public static Layer CurrentLayer {
		get
		{
			if (currentLayer == null)
			{
				// A destroyed layer also compares as null in Unity, so the selection falls back to
				// the player layer.
				currentLayer = LayerManager.Manager.PlayerLayer;
			}
			return currentLayer;
		}
		set
		{
			currentLayer = value;
		}
	}

	public static LayerManager Manager {
		get
		{
			// Searches only root objects of the active scene; with no LayerManager there, or an
			// unloaded scene, it returns null and searches again on the next call.
			if (manager == null) {
				UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
				if (scene.isLoaded) {
					var sceneObjects = scene.GetRootGameObjects();
					foreach (var obj in sceneObjects) {
						LayerManager script = obj.GetComponent<LayerManager>();
						if (script != null) {
							manager = script;
							break;
						}
					}
				}
			}
			return manager;
		}
	}
	#endregion

	public void LoadData()
	{
		// The player layer is found or created first, so FixLayers below sorts it with the rest.
		CurrentLayer = PlayerLayer;

		// Make sure there are no problems with the level
		SaveManager.CheckPlayerVectors();
		FixLayers();
	}

	void OnDestroy()
	{ // Clean up materials that we generated
		// Only in play mode; the material was built by ShapeMaterial.
		if (Application.isPlaying && shapeMaterial != null)
		{
			Destroy(this.shapeMaterial);
		}
	}

	#region Data Modification

	// Syncs the InGame arraylist of layers into the ones in the hierarchy
	public static void SaveLayers()
	{
		// For each layer Game Object
		foreach (Layer l in Manager.Layers)
		{
			Transform manager = Manager.transform;
			// Finds the first child of the manager with the layer's name, adds a Layer component
			// if it lacks one and copies the settings onto it; children matching no layer name are
			// left alone.
			for (int i = 0; i < manager.childCount; i++)
			{
				Transform t = manager.GetChild(i);

				if (t.name != l.name)
				{
					continue;
				}

				Layer layer = Utils.GetOrAddComponent<Layer>(t);

				// Sync data
				layer.name = l.name;
				layer.parallaxDepth = l.parallaxDepth;
				layer.Main = l.Main;
				layer.Secondary = l.Secondary;
				layer.DualColor = l.DualColor;
				layer.SeeThrough = l.SeeThrough;
				layer.SortingDepth = l.SortingDepth;
				layer.gradientTimes = l.gradientTimes;
				layer.showArt = l.ShowArt();
				layer.showPolygons = l.ShowPolygons();
				layer.showLayer = l.showLayer;
				// Stops at the first match, so later children with the same name are not updated.
				break;
			}
		}
	}

	// Check if any of the sorting (z) depths are the same
	public static void CheckZDepths()
	{
		List<float> zDepths = new List<float>();
		foreach (Layer layer in LayerManager.Manager.Layers)
		{
			// Exact float comparison; a warning is logged for each layer after the first at a
			// depth, so three layers at 0 give two warnings.
			if (zDepths.Contains(layer.SortingDepth))
			{
				Debug.LogWarning("Multiple layers use the same sorting (Z) depth of " + layer.SortingDepth + ". This is not recommended");
			}
			else
			{
				zDepths.Add(layer.SortingDepth);
			}
		}
	}

	//Cycles to the 'next' layer in the list, and selects it
	//Selects the previous layer if BACKWARD is true
	public static void CycleLayer(bool backward)
	{
		List<Layer> layers = LayerManager.Manager.SortedLayers;
		// Stays 0 when the current layer is not in the list, so the step starts from the first
		// layer.
		int currentIndex = 0;
		for (int i = 0; i < layers.Count; i++)
		{
			Layer layer = layers[i];
			if (layer == CurrentLayer)
			{
				currentIndex = i;
			}
		}

		int newIndex = currentIndex;
		// With three layers and the current one at index 2, forward gives 3, which wraps to 0;
		// backward from 0 gives -1, which wraps to 2. With no layers, the indexing below goes out
		// of range.
		if (backward)
		{
			newIndex -= 1;
			if (newIndex < 0)
			{
				newIndex = layers.Count - 1;
			}
		}
		else
		{
			newIndex += 1;
			if (newIndex == layers.Count)
			{
				newIndex = 0;
			}
		}
		CurrentLayer = layers[newIndex];
	}

	public static string GetMaterialDirectory()
	{
		// A scene named Level1 gives "Assets/Materials/Level1/".
		return MATERIAL_DIRECTORY_BASE + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + '/';
	}

	public static Layer AddLayer(Color color, string name = "New Layer", Transform layerTransform = null)
	{
		string layerName = name;
		GameObject layerObject;

		// A given transform is used as is: no unique name, no containers, and the passed name goes
		// to Init unchanged.
		if (layerTransform == null)
		{
			// Make sure the name is unique
			if (name != Layer.PLAYER_LAYER) 
			{
				int count = 0;
				// GameObject.Find searches active objects in the whole scene, not only layers; if
				// "New Layer" is taken this tries "New Layer1", then "New Layer2", and so on. The
				// player layer name skips this.
				while (GameObject.Find(layerName) != null)
				{
					count += 1;
					layerName = name + count;
				}
			}

			layerObject = new GameObject(layerName);
			layerObject.transform.SetParent(LayerManager.Manager.transform);

			GameObject polyParent = new GameObject("Polygons");
			polyParent.transform.SetParent(layerObject.transform);

			GameObject artParent = new GameObject("Art");
			artParent.transform.SetParent(layerObject.transform);
		}
		else
		{
			layerObject = layerTransform.gameObject;
		}

		Layer layer = layerObject.AddComponent<Layer>();
		layer.Init(layerName, color);

		SaveManager.MarkDirty();

		return layer;
	}

	private static Layer CreatePlayerLayer()
	{
		Transform manager = Manager.transform;

		// Check if it exists in hierarchy
		Transform playerLayer = manager.Find(Layer.PLAYER_LAYER);
		Layer layer;
		if (playerLayer != null)
		{
			// Add component
			layer = playerLayer.GetComponent<Layer>();
			// An existing Layer component is kept without Init; either way both depths are set to
			// PLAYER_DEPTH below.
			if (layer == null)
			{
				layer = playerLayer.gameObject.AddComponent<Layer>();
				layer.Init(Layer.PLAYER_LAYER, Color.white);
			}
		}
		else
		{
			// Create it

			// Object
			GameObject layerObject = new GameObject(Layer.PLAYER_LAYER);
			layerObject.transform.SetParent(manager);

			// Parents
			GameObject polyParent = new GameObject("Polygons");
			polyParent.transform.SetParent(layerObject.transform);

			GameObject artParent = new GameObject("Art");
			artParent.transform.SetParent(layerObject.transform);

			// Layer script
			layer = layerObject.AddComponent<Layer>();
			layer.Init(Layer.PLAYER_LAYER, Color.white);
		}

		layer.parallaxDepth = Layer.PLAYER_DEPTH;
		layer.SortingDepth = Layer.PLAYER_DEPTH;

		return layer;
	}

	#endregion

	#region Fix Tools

	public static void RemakeVectorCorners(bool debug = false, LayerManager man = null)
	{
		// NOTE: No longer really necessary since using polygon colliders. Not doing anything
	}

#region Saving/loading

	public static void FixLayers(bool markDirty = true, bool sortLayers = true)
	{
		if (sortLayers)
		{
			// The layers take their sorted order among the manager's children
			List<Layer> layers = Manager.SortedLayers;
			for (int i = 0; i < layers.Count; i++)
			{
				// Setting index i for each layer in turn puts the layers first in sorted order,
				// with any non-layer children after them.
				layers[i].transform.SetSiblingIndex(i);
			}
		}
		CheckZDepths();

		if (markDirty)
		{
			SaveManager.MarkDirty();
		}
	}
	#endregion

	public void ResetLayerPositions()
	{
		Transform t = Manager.transform;
		bool dirty = false;
		// Walks every child of the manager, layer or not.
		for (int i = 0; i < t.childCount; i++)
		{
			Transform layerTransform = t.GetChild(i);

			Transform polyTransform = layerTransform.Find("Polygons");
			// Find returns null when a child lacks "Polygons" or "Art", which ResetPosition leaves.
			if (ResetPosition(polyTransform))
			{
				dirty = true;
			}

			Transform artTransform = layerTransform.Find("Art");
			if (ResetPosition(artTransform))
			{
				dirty = true;
			}
		}

		if (dirty)
		{
			SaveManager.MarkDirty();
		}
	}

	private bool ResetPosition(Transform t)
	{
		// A missing container reads as zero and returns false before t is used.
		Vector3 pos = t != null ? t.localPosition : Vector3.zero;
		if (pos == Vector3.zero)
		{
			return false;
		}

		// The container is zeroed and its old offset added to each direct child; e.g. Polygons at
		// (2,0,0) with a child at (1,1,0) ends at (0,0,0) and (3,1,0), the same place when the
		// container is neither rotated nor scaled.
		t.localPosition = Vector3.zero;
		for (int i = 0; i < t.childCount; i++)
		{
			OffsetObject(t.GetChild(i), pos);
		}
		return true;
	}

	private void OffsetObject(Transform t, Vector3 offset)
	{
		t.localPosition += offset;
	}
	#endregion

	#region Sorting methods

	private List<Layer> SortAlphabetically(List<Layer> unsorted)
	{
		List<Layer> sorted = new List<Layer>();
		// Selection sort: each pass appends the smallest remaining name by string.CompareTo, so n
		// layers take n passes over the list.
		while (sorted.Count < unsorted.Count)
		{
			string minName = string.Empty;
			Layer minLayer = null;
			foreach (Layer layer in unsorted)
			{
				if (sorted.Contains(layer))
				{
					continue;
				}
				// An empty minName means this pass has no candidate yet.
				if (minName == string.Empty || layer.name.CompareTo(minName) < 0)
				{
					minName = layer.name;
					minLayer = layer;
				}
			}
			sorted.Add(minLayer);
		}
		return sorted;
	}

	// Returns list of layers with lowest depths, for sorting
	private List<Layer> GetMinDepthLayers(List<Layer> allLayers, List<Layer> toIgnore, bool useZDepth)
	{
		// A layer at depth 9999 or more is never chosen.
		float minDepth = 9999;
		List<Layer> minDepthLayers = new List<Layer>();

		// For each layer
		foreach (Layer layer in allLayers)
		{
			// Skip any layers we don't care about
			if (toIgnore.Contains(layer))
			{
				continue;
			}

			float sortDepth = useZDepth ? layer.SortingDepth : layer.parallaxDepth;
			// If lower depth, make it primary...
			if (sortDepth < minDepth)
			{
				minDepth = sortDepth;
				minDepthLayers.Clear();
				minDepthLayers.Add(layer);
			}
			// ...And if the same, add it for later evaluation
			else if (sortDepth == minDepth)
			{
				minDepthLayers.Add(layer);
			}
		}

		return minDepthLayers;
	}
	#endregion

	public static void UpdateArtLayer(Transform art, Layer layer)
	{
		// Returning here also skips every object below one named "Custom Material".
		if (art.name == "Custom Material") return;

		Vector3 pos = art.localPosition;
		// Only z is flattened; x and y stay.
		art.localPosition = new Vector3(pos.x, pos.y, 0);
		SpriteRenderer rend = art.GetComponent<SpriteRenderer>();
		if (rend != null)
		{
			rend.color = Color.white;
			if (layer.Material != rend.sharedMaterial)
				rend.sharedMaterial = layer.Material;
		}

		for (int j = 0; j < art.childCount; j++)
		{
			// Recurses so every descendant gets the same treatment.
			UpdateArtLayer(art.GetChild(j), layer);
		}
	}
}

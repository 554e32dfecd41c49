/*
 * Layer groups one layer's polygons and art under lazily created "Polygons" and "Art" child
 * objects, and owns two runtime materials built from the shared shape material. One material draws
 * normally and an inverted copy has "_Invert" set to 1. Every color, dual-color, see-through and
 * depth property writes its value into both materials, so they stay in sync. Visibility toggles
 * walk the child hierarchy, and LayerComparer orders layers by sorting depth, then parallax depth,
 * then name.
 */
using static Vector;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Used to hold polygons to their layers correctly, and put them in layers in the scene
/// </summary>
public class Layer : MonoBehaviour
{
    /// <summary>
    /// An offset from the actual transform position of the polygons that's used when converting them to GameObjects
    /// </summary>
    public static readonly Vector3 ART_OFFSET = new Vector3(0, 0, -.001f);

    public static bool SIMPLE_HIDE = false;

    public static string PLAYER_LAYER = "PlayerLayer";
    public static float PLAYER_DEPTH = 0;

    public float gradientTime;

    /// <summary>
    /// Holds all the polygon data - used in the editor
    /// </summary>
    public VectorManager vectors;

    /// <summary>
    /// Multiplies the relative depth of the layer when the camera moves on screen
    /// </summary>
    public float parallaxDepth = 1;
    public float[] gradientTimes = new float[2];

    /// <summary>
    /// Used to hide/show layer objects in the editor
    /// </summary>
    [HideInInspector]
    public bool showPolygons = true;
    [HideInInspector]
    public bool showArt = true;

    /// <summary>
    /// Used to show only one layer and hide the others in the editor
    /// </summary>
    public bool showLayer = true;
    /// <summary>
    /// Used to determine if the polygons should be shown as a gradient from Main to Secondary over the span of intervalTime
    /// </summary>
    [HideInInspector]
    public bool isRazerColor;
    [HideInInspector]
    public bool isRazerColorFly;

    #region Materials
    [SerializeField]
    Color main;
    [SerializeField]
    Color secondary;
    [SerializeField]
    bool dualColor;
    [SerializeField]
    bool seeThrough;
    [SerializeField]
    float sortingDepth = 1;

    [SerializeField]
    Material _material;
    /// <summary>
    /// Builds the material on first access from LayerManager's shape material. The "this == null"
    /// check uses Unity's overloaded equality, so a destroyed layer returns null instead of
    /// building a new material.
    /// </summary>
    public Material Material {
        get {
            if (this == null) {
                return null;
            }
            if (_material == null) {
                // A new instance gives each layer its own shader values, so setting one layer's
                // color does not change other layers.
                _material = new Material(LayerManager.Manager.ShapeMaterial);
                RefreshMaterial();
            }
            return _material;
        }
    }

    [SerializeField]
    Material _invertedMaterial;
    public Material InvertedMaterial {
        get {
            // The inverted copy is cloned from Material, so it starts with the normal material's
            // current colors and depth. "_Invert" is then forced to 1 on every read.
            if (this == null) {
                return null;
            }
            if (_invertedMaterial == null) {
                _invertedMaterial = new Material(Material);
                RefreshInvertedMaterial(false);
            }
            RefreshInvertedMaterial(true);
            return _invertedMaterial;
        }
    }

    /// <summary>
    /// Each setter below writes to both materials through their getters. A setter can therefore be
    /// the first thing that creates either material.
    /// </summary>
    public Color Main {
        get {
            return main;
        }
        set {
            main = value;
            Material.SetColor("_MainColor", main);
            InvertedMaterial.SetColor("_MainColor", main);
        }
    }
    public Color Secondary {
        get {
            return secondary;
        }
        set {
            secondary = value;
            Material.SetColor("_SecondaryColor", secondary);
            InvertedMaterial.SetColor("_SecondaryColor", secondary);
        }
    }
    public bool DualColor {
        get {
            return dualColor;
        }
        set {
            dualColor = value;
            Material.SetInt("_DualColor", dualColor ? 1 : 0);
            InvertedMaterial.SetInt("_DualColor", dualColor ? 1 : 0);
        }
    }
    public bool SeeThrough {
        get {
            return seeThrough;
        }
        set {
            seeThrough = value;
            Material.SetInt("_SeeThrough", seeThrough ? 1 : 0);
            InvertedMaterial.SetInt("_SeeThrough", seeThrough ? 1 : 0);
        }
    }
    public float SortingDepth {
        get {
            return sortingDepth;
        }
        set {
            sortingDepth = value;
            Material.SetFloat("_Depth", sortingDepth);
            InvertedMaterial.SetFloat("_Depth", sortingDepth);
        }
    }

    /// <summary>
    /// Logs each child renderer's shared material name and instance ID, which shows whether
    /// renderers point at this layer's material instance or at another one.
    /// </summary>
    [ContextMenu("TestMaterials")]
    void TestMaterials() {
        foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
            Debug.Log(r.sharedMaterial.name + "; " + r.sharedMaterial.GetInstanceID());
        }
    }

    void RefreshMaterial() {
        _material.name = name + "_Material";
        _material.SetInt("_Invert", 0);
        // Depth at or below zero uses queue 3000, which is Unity's transparent range. Positive
        // depth uses 2000, the geometry range. For example, depth 1 gives 2000 and depth 0 gives
        // 3000.
        _material.renderQueue = ((sortingDepth <= 0) ? 3000 : 2000);

        // Self-assigning each property pushes the serialized field values through the setters into
        // the shader. This also creates the inverted material if it does not exist yet.
        Main = Main;
        Secondary = Secondary;
        DualColor = DualColor;
        SeeThrough = SeeThrough;
        SortingDepth = SortingDepth;
    }
    /// <summary>
    /// With false, only the name and render queue are set. With true, only "_Invert" is set, and
    /// the InvertedMaterial getter always makes that second call.
    /// </summary>
    void RefreshInvertedMaterial(bool onlyint) {
        if (!onlyint) {
            _invertedMaterial.name = name + "_InvertedMaterial";
            _invertedMaterial.renderQueue = ((sortingDepth <= 0) ? 3000 : 2000);
        } else {
            _invertedMaterial.SetInt("_Invert", 1);
        }
    }
    #endregion

    void Start() {
        // In play mode, serialized field values are re-applied to the materials so the shader
        // matches the inspector values.
        if (Application.isPlaying) {
            if (Material != null) {
                RefreshMaterial();
            }
            if (InvertedMaterial != null) {
                RefreshInvertedMaterial(false);
            }
        }
    }

    void OnDestroy() {
        // Only play-mode materials are destroyed here, because Destroy cannot be used in edit
        // mode.
        if (Application.isPlaying) {
            if (_material != null) {
                Destroy(_material);
            }
            if (_invertedMaterial != null) {
                Destroy(_invertedMaterial);
            }
        }
    }

    public Vector2 LocalPosition {
        get {
            return transform.localPosition;
        }
        set {
            // Positive depth is scaled by ten and zero or negative depth is kept as is. For
            // example, depth 1.5 gives z = 15 and depth -0.5 gives z = -0.5.
            transform.localPosition = new Vector3(value.x, value.y, sortingDepth > 0 ? sortingDepth * 10 : sortingDepth);
        }
    }

    /// <summary>
    /// Called when a new level is created
    /// </summary>
    /// <param name="name"></param>
    /// <param name="color"></param>
    public void Init(string name, Color color)
    {
        vectors = new VectorManager();
        this.name = name;
        // Setting both colors to the same value makes dual-color output look uniform until
        // Secondary is changed.
        Main = color;
        Secondary = color;
    }

    public bool ShowArt()
    {
        return showArt;
    }

    public bool ShowPolygons()
    {
        return showPolygons;
    }

    public Color GetColor(int index)
    {
        // Index 0 returns Main and any other index returns Secondary.
        return (index == 0) ? Main : Secondary;
    }

    public void UpdateColor(int index, Color newColor)
    {
        // Only 0 and 1 are handled, and other indices leave both colors unchanged.
        if (index == 0) {
            Main = newColor;
        }
        if (index == 1) {
            Secondary = newColor;
        }
    }

    public void ToggleLayerVisibility(bool show)
    {
        showLayer = show;
        // A hidden layer is not disabled. It switches the shader to see-through mode instead.
        SeeThrough = !show;
    }

    public void TogglePolygonVisibility(bool show)
    {
        showPolygons = show;
        ToggleVisibility(show, true, PolygonParent);
    }
    public void ToggleArtVisibility(bool show)
    {
        this.showArt = show;
        ToggleVisibility(show, false, ArtParent);
    }

    /// <summary>
    /// Recurses through the whole subtree. With checkMesh, Polygon.Show is also set, and every
    /// SpriteRenderer found at any depth is enabled or disabled.
    /// </summary>
    void ToggleVisibility(bool show, bool checkMesh, Transform t)
    {
        if (checkMesh)
        {
            Polygon polygon = t.GetComponent<Polygon>();
            if (polygon != null)
            {
                polygon.Show = show;
            }
        }
        SpriteRenderer r = t.GetComponent<SpriteRenderer>();
        if (r != null)
        {
            r.enabled = show;
        }

        // Continue to recursive children
        for (int i = 0; i < t.childCount; i++)
        {
            ToggleVisibility(show, checkMesh, t.GetChild(i));
        }
    }

    public Transform PolygonParent {
        get {
            // Creates the container on first use. Passing false to SetParent keeps it at the
            // layer's local origin.
            Transform parent = transform.Find("Polygons");
            if (parent == null) {
                parent = new GameObject("Polygons").transform;
                parent.SetParent(transform, false);
            }
            return parent;
        }
    }
    public IEnumerable<Polygon> Polygons => transform.GetComponentsInImmediateChildren<Polygon>();
    public Polygon[] AllPolygons(bool includeInactive = false) => GetComponentsInChildren<Polygon>(includeInactive);

    public Transform ArtParent {
        get {
            Transform parent = transform.Find("Art");
            if (parent == null) {
                parent = new GameObject("Art").transform;
                parent.SetParent(transform, false);
            }
            return parent;
        }
    }
    public IEnumerable<SpriteRenderer> Art => transform.GetComponentsInImmediateChildren<SpriteRenderer>();
    public SpriteRenderer[] AllArt(bool includeInactive = false) => GetComponentsInChildren<SpriteRenderer>(includeInactive);

    /// <summary>
    /// Calculates the proper parallax offset for the layer based on its parallax depth
    /// </summary>
    /// <returns></returns>
    public Vector2 GetParallaxOffset()
    {
        float start = Camera.main.GetComponent<ParallaxMover>().orthoStart;
        float back = Camera.main.GetComponent<ParallaxMover>().orthoBack;
        Vector2 centerInWorld = Camera.current.ViewportToWorldPoint(new Vector3(.5f, .5f, 1));
        // The factor is (parallaxDepth - orthoStart) / (orthoBack - orthoStart). For example, with
        // start 1, back 5, depth 3 and a view centre at (10, 4), the factor is 0.5 and the offset
        // is (5, 2). A depth equal to start gives zero offset.
        return centerInWorld * (parallaxDepth - start) / (back - start);
    }

    public struct LayerComparer : IComparer<Layer>
    {
        public int Compare(Layer x, Layer y)
        {
            // Depth is compared first, parallax depth is compared only on a tie, and the name
            // breaks any remaining tie.
            if (x.SortingDepth != y.SortingDepth) return x.SortingDepth.CompareTo(y.SortingDepth);
            if (x.parallaxDepth != y.parallaxDepth) return x.parallaxDepth.CompareTo(y.parallaxDepth);
            return x.name.CompareTo(y.name);
        }
    }
}

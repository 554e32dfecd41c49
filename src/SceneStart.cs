/*
 * Sets up each scene's start state: it triggers a color ramp change, sorts every layer's renderers
 * into sorting layers once layers exist, handles cloak toggling, and in demo builds lets a code
 * input skip to another scene. Start resets the shared layersSet flag so that Update, once
 * LayerManager reports layers, runs SetRenderOrders a single time. Setup stores the player in a
 * static field, which the static ToggleCloak depends on, so Setup must run before ToggleCloak is
 * called.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

public class SceneStart : PlayerModule
{
    public bool p_canJump = true;
    public bool p_canWind;
    public bool p_canCloak;
    public int colorRamp = 1;
    public static SpriteAnimController replacement;
    private static Player staticPlayer;
    /// <summary>
    /// Static, so the flag is shared by all instances and survives scene loads until Start clears
    /// it.
    /// </summary>
    private static bool layersSet = false;

    private void Start()
    {
        layersSet = false;
        GameObject go = GameObject.Find("ColorChanges");

        if (go == null)
        {
            Debug.LogWarning("ColorChanges object missing from scene, color ramp changes are not possible");
            return;
        }


        // The first argument is the ramp index from the inspector field, and 100f is passed as the
        // timer value.
        go.GetComponent<ColorChangeManager>().ActivateWithTimer(colorRamp, 100f);
    }

    public override void Setup()
    {
        staticPlayer = player;
    }

    static void SetRenderOrders()
    {
        foreach (Layer layer in LayerManager.Manager.Layers)
        {
            if (layer.gameObject.transform == null)
                continue;

            var layerDepth = layer.parallaxDepth;
            var layerOrder = layer.SortingDepth;
            string layerName = string.Empty;
            // Depth decides first and order only breaks ties at depth zero: depth 0.5 gives
            // Background, and depth 0 with order -1 gives Foreground.
            if (layerDepth == 0f && layerOrder == 0f)
            {
                layerName = "PlayerLayer";
            }
            else if (layerDepth > 0f || (layerDepth == 0f && layerOrder > 0f))
            {
                layerName = "Background";
            }
            else if (layerDepth < 0f || (layerDepth == 0f && layerOrder < 0f))
            {
                layerName = "Foreground";
            }
            // Negates and rounds up, so a SortingDepth of 2.5 gives -2 and -1.2 gives 2, which
            // puts deeper layers further back.
            int sortingOrder = Mathf.CeilToInt(layer.SortingDepth * -1f);

            // Compares the GameObject's name, not the computed layerName; on that layer, art sits
            // one order above polygons.
            if (layer.name == "PlayerLayer")
            {
                SetChildrenTo(layer.ArtParent.transform, layerName, sortingOrder + 3);
                SetChildrenTo(layer.PolygonParent.transform, layerName, sortingOrder + 2);
            }
            else
            {
                SetChildrenTo(layer.transform, layerName, sortingOrder);
            }
        }
    }

    static void SetChildrenTo(Transform parent, string layerName, int sortingOrder = 0)
    {
        // Passing true includes inactive children, and the result also contains the parent
        // transform itself.
        foreach (Transform t in parent.GetComponentsInChildren<Transform>(true))
        {
            var spriteRenderer = t.GetComponent<SpriteRenderer>();
            var meshRenderer = t.GetComponent<MeshRenderer>();

            // An object with both renderers only has its SpriteRenderer changed.
            if (spriteRenderer)
            {
                spriteRenderer.sortingLayerName = layerName;
                spriteRenderer.sortingOrder = sortingOrder;
            }
            else if (meshRenderer)
            {
                meshRenderer.sortingLayerName = layerName;
                meshRenderer.sortingOrder = sortingOrder;
            }
        }
    }

    public static void ToggleCloak(bool toggle)
    {
        // The flag is set on the player from MasterController, but the trail and CloakHidden use
        // the player saved in Setup.
        MasterController.GetPlayer().Modules.sceneStart.p_canCloak = toggle;
        if (toggle)
        {
            if (replacement != null)
            {
                replacement.trail = staticPlayer.Modules.fx.cloakTrail;
            }
        }
        else
        {
            if (replacement != null)
            {
                replacement.trail = null;
            }
        }
        staticPlayer.CloakHidden = !toggle;
    }

    void Update()
    {
        // Waiting for a non-empty Count defers sorting until layers are registered, and setting
        // the flag first keeps it to one run.
        if (!layersSet && LayerManager.Manager.Count > 0)
        {
            layersSet = true;
            SetRenderOrders();
        }

        if (PauseMenu.DEMOBUILD && DemoInput.SFCodePartial() && DemoInput.SFCode())
        {
            Scene activeScene = SceneManager.GetActiveScene();
            SceneReference destinationScene;

            // If this level is in the demo's custom travel list, go to the next level in that list.
            // Otherwise, use the first end point of the current level's node.
            if (DemoInput.nextLevelsPublic != null && DemoInput.nextLevelsPublic.Count > 1 && DemoInput.nextLevelsPublic.Contains(activeScene))
            {
                int i = DemoInput.nextLevelsPublic.IndexOf(activeScene);
                // The index wraps: in a three-scene list, index 2 leads to (2 + 1) % 3 = 0, the
                // first scene.
                destinationScene = DemoInput.nextLevelsPublic[(i + 1) % DemoInput.nextLevelsPublic.Count];
            }
            else
            {
                SceneNode node = LevelManager.Instance.GetNode(activeScene);
                destinationScene = node.EndPoints.Values.FirstOrDefault().scene;
            }

            if (destinationScene.IsValid)
            {
                FadeLoader fader = Camera.main.GetComponentInChildren<FadeLoader>();
                // Skipping while a fade runs keeps repeated code input from restarting the
                // transition.
                if (!fader.Fading)
                {
                    fader.FadeForLevelTransition(true, destinationScene.Name);
                    AudioPool.StopAllSounds(1f);
                }
            }
        }
    }
}

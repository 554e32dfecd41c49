using UnityEngine;
using static Vector;
using UnityEngine.UI;

public class EditorManager : MonoBehaviour
{
    public const bool debugMode = false;
    public static bool debug;
    public const bool debugControls = false;

    void Awake()
    {
        // Reset on every Awake because static fields keep their value across scene loads.
        debug = false;
        // Runs before LevelManager.LoadManagement so that checkpoint and camera-zone meshes are
        // hidden first.
        HideTriggers();

        LevelManager.LoadManagement();
    }

    void HideTriggers()
    {
        // Either root may be missing from a scene; whatever is absent is skipped.
        GameObject checkpoints = GameObject.Find("Checkpoints");
        if (checkpoints != null)
        {
            DisableMeshRenderers(checkpoints.transform);
        }


        GameObject cameraZones = GameObject.Find("CameraZones");
        if (cameraZones != null)
        {
            DisableMeshRenderers(cameraZones.transform);
        }

        foreach (GameObject hidden in GameObject.FindGameObjectsWithTag("HiddenSprite"))
        {
            SpriteRenderer sr = hidden.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.enabled = false;
            }
        }
    }

    void DisableMeshRenderers(Transform parent)
    {
        // This complicated method ignores immediate GameObjects that haven't had their displays loaded in from the editor yet
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);

            // Each direct child is searched through the project's GetComponentsInChildrenAlternate
            // extension rather than Unity's GetComponentsInChildren.
            MeshRenderer[] renderers = child.GetComponentsInChildrenAlternate<MeshRenderer>();
            foreach (var r in renderers)
            {
                r.enabled = false;
            }
        }
    }

    /// <summary>
    /// This monobehaviour serves as the access point to the selected GameEditor.  The EditorManager creates the GameEditor,
    /// then runs methods from the GameEditor, displays the Gizmos, etc.  The GameEditor controls all of the overarching logic.
    /// </summary>

    public static bool isLoaded = false;

    [HideInInspector]
    public GameEditor editor;

    bool isCompiling;

    public void CheckRequiredObjects()
    {
        if (GameObject.Find("Canvas") == null)
        {
            GameObject canvas = Instantiate<GameObject>(Resources.Load<GameObject>("Canvas"));
            canvas.name = "Canvas";
            // Assumes the main camera has a FadeLoader child and that the canvas's first child has
            // an Image; otherwise this throws.
            Camera.main.GetComponentInChildren<FadeLoader>().fader = canvas.transform.GetChild(0).GetComponent<Image>();
        }

        transform.GetOrAddComponent<VectorEditor>();
        transform.GetOrAddComponent<EditorCameraTools>();
    }

    void OnDrawGizmosSelected()
    {
        if (editor != null)
        {
            editor.DrawGizmos();
        }
    }

    public void Step(Coord mouse, Camera sceneCamera)
    {
        if (editor != null)
        {
            editor.Step(mouse, sceneCamera);
        }
    }

    public void InitEditor<T>() where T : GameEditor 
    {
        // GetOrAddComponent can return an existing GameEditor of a different subtype, which is
        // checked below.
        editor = gameObject.GetOrAddComponent<T>();
        if (editor.GetType() != typeof(T))
        {
            DestroyImmediate(editor);
            editor = gameObject.AddComponent<T>();
            // ExitGUI throws to abort the current IMGUI pass after the component swap, so the
            // events below are populated on a later call.
            GUIUtility.ExitGUI();
        }

        // Clearing first keeps repeated calls from registering the same events twice.
        editor.DepopulateEvents();
        editor.PopulateEvents();
    }

    // -------------------------------
    // Trigger, Dart, and Goal Buttons
    // -------------------------------

    /// <summary>
    /// Used for assigning button events to instantiate prefabs
    /// </summary>
    public void Add()
    {
        
    }
}

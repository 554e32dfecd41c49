/*
 * Switches the active scene by name while a separate management scene stays loaded. The switcher
 * is reached through a singleton found among that scene's root objects. ChangeScene stores the
 * target name, unloads the current scene, and lets sceneUnloaded call OnUnload. OnUnload loads the
 * target additively and lets sceneLoaded call OnLoadBasic. This object's AudioListener is on
 * between the unload and the load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneChanger : MonoBehaviour
{

    /// <summary>
    /// Set by ChangeScene and read by OnUnload, so it must be set before the unload event fires.
    /// </summary>
    private string sceneName;
    private static SceneChanger instance;
    public static SceneChanger Instance
    {
        get
        {
            if (instance == null)
            {
                Scene scene = LevelManager.ManagementScene;
                if (!scene.isLoaded) LevelManager.LoadManagement();
                // The management scene may still not be loaded after this call, so callers can
                // receive null.
                if (!scene.isLoaded) return null;

                foreach (GameObject go in scene.GetRootGameObjects())
                {
                    if (Utils.HasComponent<SceneChanger>(go))
                    {
                        instance = go.GetComponent<SceneChanger>();
                        break;
                    }
                }
            }
            return instance;
        }
    }

    public void ChangeScene(string name)
    {
        sceneName = name;
        if (SceneManager.GetActiveScene() != LevelManager.ManagementScene)
        {
            SceneManager.sceneUnloaded -= OnUnload;
            SceneManager.sceneUnloaded += OnUnload;
            // Only a non-management active scene is unloaded, so the management scene and this
            // object survive every switch.
            SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
            Resources.UnloadUnusedAssets();
        }
        else
        {
            SceneManager.sceneUnloaded += OnUnload;
            // Nothing needs unloading here, so OnUnload runs at once with a default Scene it
            // ignores, and it removes the subscription just added.
            OnUnload(new Scene());
        }
    }

    public void PreloadScene(string name)
    {
    }

    private void OnLoad(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= OnLoad;

        Scene toUnload = SceneManager.GetActiveScene();

        Debug.Log("onload, unloading: " + toUnload.name + " loading: " + scene.name);

        SceneManager.SetActiveScene(scene);
        SceneManager.UnloadSceneAsync(toUnload);
    }

    private void OnLoadBasic(Scene scene, LoadSceneMode mode)
    {
        GetComponent<AudioListener>().enabled = false;
        SceneManager.sceneLoaded -= OnLoadBasic;
        // Making the new scene active means the next ChangeScene unloads it.
        SceneManager.SetActiveScene(scene);

        GameObject menu = DDObjectChecker.CheckDDOL();

        if (menu && menu.transform.Find("DDCanvas") && menu.transform.Find("DDCanvas/Overlay"))
        {
            GameObject overlay = menu.transform.Find("DDCanvas/Overlay").gameObject;

            if (LayerManager.Manager == null)
            {
                overlay.SetActive(false);
            }
            else
            {
                overlay.SetActive(true);
            }
        }
    }

    private void OnUnload(Scene scene)
    {
        GetComponent<AudioListener>().enabled = true;
        // Handlers unsubscribe themselves so each switch runs them once; ChangeScene drops a
        // pending OnUnload before adding it, so calling it again before the unload runs it once.
        SceneManager.sceneUnloaded -= OnUnload;
        SceneManager.sceneLoaded += OnLoadBasic;

        SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
    }

    void Update()
    {

    }
}

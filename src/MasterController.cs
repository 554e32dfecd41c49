/*
 * Static locator that lazily finds and caches shared scene services: the object manager, camera
 * controller, input manager and player. The cached references are static and outlive scenes.
 * Unity's overloaded null check treats destroyed components as null, which triggers a fresh
 * lookup.
 */
using System;
using static Vector;

public static class MasterController
{
    private static ObjectManager objects;

	static InputManager input;
    static CameraController camera;
    static Player player;

	public static VectorManager GetCollisionVectors()
	{
		return LayerManager.Manager.PlayerLayer.vectors;
	}

    public static ObjectManager GetObjects()
    {
        if (objects == null)
        {
            objects = new ObjectManager();
        }
        return objects;
    }

    public static CameraController GetCamera()
    {
        // Prefers the main camera's controller, then any controller in the scene, and logs an
        // error and returns null when none exists.
        if(camera == null && UnityEngine.Camera.main != null)
        {
            camera = UnityEngine.Camera.main.GetComponent<CameraController>();
        }
        if (camera == null)
        {
            camera = UnityEngine.Object.FindObjectOfType<CameraController>();
        }
        if (camera == null)
        {
            UnityEngine.Debug.LogError("No CameraController found.");
        }
        return camera;
    }

    public static InputManager GetInput()
    {
        if (input == null)
        {
            // Inside the LevelManager's own scene this returns null without caching, so a later
            // call elsewhere still searches.
            if(LevelManager.Instance != null && UnityEngine.SceneManagement.SceneManager.GetActiveScene() == LevelManager.Instance.gameObject.scene)
            {
                return null;
            }

            var inputGo = UnityEngine.GameObject.Find("InputManager");
            if (inputGo == null)
            {
                 // No object named InputManager exists, so one is created carrying both input
                 // components.
                 input =
                    new UnityEngine.GameObject("InputManager", typeof(InputManager), typeof(GamepadManager)).GetComponent<InputManager>();
            }
            else
            {
                input = Utils.GetOrAddComponent<InputManager>(inputGo);
            }
        }
        return input;
    }

    public static Player GetPlayer()
    {
        if (player == null)
        {
            // Looks up by name first, then falls back to any Player in the scene, and may still
            // return null.
            var playerGo = UnityEngine.GameObject.Find("Player");
            if(playerGo != null)
            {
                player = playerGo.GetComponent<Player>();
            }
        }

        if(player == null)
        {
            player = UnityEngine.Object.FindObjectOfType<Player>();
        }

        return player;
    }
}

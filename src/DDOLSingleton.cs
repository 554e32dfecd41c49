/*
 * Lazily resolves one shared T. It tries the cached field first, then an object already in the
 * scene, and otherwise creates a GameObject named after T that is kept across scene loads.
 */
using UnityEngine;

public abstract class DDOLSingleton<T> : MonoBehaviour where T : DDOLSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // UnityEngine.Object's null check also treats a destroyed instance as missing, so the
            // lookup runs again.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<T>();
            }
            if (_instance == null)
            {
                _instance = MakeInstance();
            }
            return _instance;
        }
    }

    private static T MakeInstance()
    {
        GameObject gameObject = MakeGameObject();
        GameObject.DontDestroyOnLoad(gameObject);
        return Utils.GetOrAddComponent<T>(gameObject);
    }

    protected static GameObject MakeGameObject()
    {
        return new GameObject(typeof(T).Name);
    }
}

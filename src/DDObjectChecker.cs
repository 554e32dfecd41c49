using UnityEngine;

/// <summary>
/// Finds the persistent root of menus and input, creating it from Resources on first use.
/// </summary>
public static class DDObjectChecker
{
    private static GameObject root;

    public static GameObject CheckDDOL()
    {
        if (!root)
        {
            root = GameObject.Find("DontDestroyOnLoadObjects(Clone)");
        }
        if (!root)
        {
            root = Object.Instantiate(Resources.Load<GameObject>("DontDestroyOnLoadObjects"));
            Object.DontDestroyOnLoad(root);
        }
        return root;
    }
}

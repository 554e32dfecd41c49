/*
 * Static wrappers around PlayerPrefs string keys; SetValue calls Save after every write, so each
 * stored value is flushed to disk immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PortingManager : MonoBehaviour
{
    public static bool SaveExists (string key) {
        return PlayerPrefs.HasKey(key);
    }

    public static string GetValue (string key) {
        return PlayerPrefs.GetString(key);
    }

    public static void SetValue (string key, string value) {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }
}

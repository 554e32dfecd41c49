/*
 * Lets three colour actions be rebound to gamepad buttons. ChangeKey puts the static state into
 * listening mode, and the next Update that sees a GPButtons value held stores it as that action's
 * binding and shows its name. Otherwise, holding a bound button tints the main camera background.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ControllerRebind : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by all instances; each Start resets it to the defaults.
    /// </summary>
    public static Dictionary<Key, GPButtons> bindings = new Dictionary<Key, GPButtons>();
    static bool changeBinding = false;
    static Key changingKey;
    public Text[] buttons;
    public enum Key : int { Red, Green, Blue }

    private void Start()
    {
        SetDefaults();
    }

    void Update()
    {
        if (changeBinding)
        {
            // Scans in enum order and takes the first held button, so the lowest value wins when
            // several are held.
            for (int i = 0; i < (int)GPButtons.COUNT; i++)
            {
                if (GamepadManager.GetBool((GPButtons)i))
                {
                    // Add throws on an existing key, so the old binding is removed first.
                    bindings.Remove(changingKey);
                    bindings.Add(changingKey, (GPButtons)i);
                    changeBinding = false;
                    buttons[(int)changingKey].text = ((GPButtons)i).ToString();
                    break;
                }
            }
        }
        else
        {
            // Checks run Red, Green, then Blue, so the last held colour is what stays this frame.
            if (GamepadManager.GetBool(bindings[Key.Red]))
            {
                Camera.main.backgroundColor = Color.red * 0.5f;
            }
            if (GamepadManager.GetBool(bindings[Key.Green]))
            {
                Camera.main.backgroundColor = Color.green * 0.5f;
            }
            if (GamepadManager.GetBool(bindings[Key.Blue]))
            {
                Camera.main.backgroundColor = Color.blue * 0.5f;
            }
        }
    }

    void SetDefaults()
    {
        bindings[Key.Red] = GPButtons.B;
        bindings[Key.Green] = GPButtons.Y;
        bindings[Key.Blue] = GPButtons.A;
    }

    /// <summary>
    /// k indexes both Key and the buttons array, so the labels must be ordered Red, Green, Blue.
    /// </summary>
    public void ChangeKey(int k)
    {
        changeBinding = true;
        changingKey = (Key)k;
        buttons[k].text = "---";
    }
}

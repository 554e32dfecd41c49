using System;
using UnityEngine;

namespace ValviRio.KingsBird.UI
{
    /// <summary>
    /// Parent of the rebind rows.
    /// </summary>
    public class ControlsMenu : MonoBehaviour
    {
        /// <summary>
        /// Refreshes the binding names shown by every rebind row.
        /// </summary>
        public static void UpdateNames()
        {
            foreach (UIRebinder rebinder in FindObjectsOfType<UIRebinder>())
            {
                rebinder.UpdateName();
            }
            foreach (UIAxisRebinder rebinder in FindObjectsOfType<UIAxisRebinder>())
            {
                rebinder.UpdateName();
            }
        }

        public void CustomBind(InputManager.Key target, KeyCode? key = null, GPButtons? button = null, GPAxis? axis = null, bool? positive = null)
        {
            throw new NotImplementedException("Controls");
        }

        public void CustomBind(InputManager.Axis target, bool targetPositive, KeyCode? key = null, GPButtons? button = null, GPAxis? axis = null, bool? positive = null)
        {
            throw new NotImplementedException("Controls");
        }
    }
}

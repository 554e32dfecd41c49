using System.Linq;
using UnityEngine;

namespace ValviRio.KingsBird.UI
{
    /// <summary>
    /// Parent of the rebind rows. Hands each rebinding on to the game's InputManager, which binds it
    /// and saves the scheme, and keeps the scheme selector on the scheme in force.
    /// </summary>
    public class ControlsMenu : MonoBehaviour
    {
        public UISelectorString schemeSelector;

        /// <summary>
        /// Fills the selector with the schemes and shows the one in force before listening to it, so
        /// that filling it chooses nothing.
        /// </summary>
        void Start()
        {
            if (schemeSelector != null)
            {
                schemeSelector.ValuesToUse = MasterController.GetInput().SchemeNames().ToList();
                schemeSelector.Value = MasterController.GetInput().CurrentSchemeName();
                schemeSelector.OnIndexChanged.AddListener(SelectScheme);
            }
        }

        /// <summary>
        /// Puts the scheme at that place of InputManager's list in force for the current peripheral;
        /// the scheme already in force (the selector shown again by UpdateNames) changes nothing.
        /// </summary>
        public void SelectScheme(int index)
        {
            InputManager input = MasterController.GetInput();
            if (index != input.SchemeInList)
            {
                input.SchemeInList = index;
                UpdateNames();
            }
        }

        /// <summary>
        /// Refreshes the binding names shown by every rebind row, and the scheme the selector shows.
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
            foreach (ControlsMenu menu in FindObjectsOfType<ControlsMenu>())
            {
                if (menu.schemeSelector != null && menu.schemeSelector.ValuesToUse != null)
                {
                    menu.schemeSelector.Value = MasterController.GetInput().CurrentSchemeName();
                }
            }
        }

        public void CustomBind(InputManager.Key target, KeyCode? key = null, GPButtons? button = null, GPAxis? axis = null, bool? positive = null)
        {
            MasterController.GetInput().CustomBind(target, key, button, axis, positive);
        }

        public void CustomBind(InputManager.Axis target, bool targetPositive, KeyCode? key = null, GPButtons? button = null, GPAxis? axis = null, bool? positive = null)
        {
            MasterController.GetInput().CustomBind(target, targetPositive, key, button, axis, positive);
        }
    }
}

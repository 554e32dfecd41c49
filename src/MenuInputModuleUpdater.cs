/*
 * A StandaloneInputModule drives UI navigation from MenuInputManager instead of Unity's built-in
 * axes. Confirm and Cancel raise submit and cancel events, and directional input raises one move
 * event on the selected object. Mouse handling is left to the base module.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuInputModuleUpdater : StandaloneInputModule
{
    private static MenuInputModuleUpdater instance;
    public static MenuInputModuleUpdater Instance {
        get {
            if (instance == null) {
                // The instance is found lazily among the children of the object returned by
                // DDObjectChecker.CheckDDOL(), then cached.
                instance = DDObjectChecker.CheckDDOL().GetComponentInChildren<MenuInputModuleUpdater>();
            }
            return instance;
        }
    }

    public static bool Enabled {
        set {
            if (Instance != null) {
                // If no instance is found, the assignment is silently ignored.
                Instance.eventSystem.enabled = value;
            }
        }
    }

    private MenuInputManager _input;
    public MenuInputManager Input {
        get {
            if (_input == null) {
                _input = GetComponentInParent<MenuInputManager>();
            }
            return _input;
        }
    }

    public override void Process() {
        BaseEventData eventData = GetBaseEventData();

        // Confirm or Cancel
        if (Input.IsPressedRecent(MenuInputManager.Key.Confirm) && Input.Catch(MenuInputManager.Key.Confirm, true)) {
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, eventData, ExecuteEvents.submitHandler);
        }
        if (Input.IsPressedRecent(MenuInputManager.Key.Cancel) && Input.Catch(MenuInputManager.Key.Cancel, true)) {
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, eventData, ExecuteEvents.cancelHandler);
        }

        // Cardinal movement
        bool left = Input.IsNegativeRecent(MenuInputManager.Axis.X) && Input.Catch(MenuInputManager.Axis.X, true);
        bool right = Input.IsPositiveRecent(MenuInputManager.Axis.X) && Input.Catch(MenuInputManager.Axis.X, true);
        bool up = Input.IsPositiveRecent(MenuInputManager.Axis.Y) && Input.Catch(MenuInputManager.Axis.Y, true);
        bool down = Input.IsNegativeRecent(MenuInputManager.Axis.Y) && Input.Catch(MenuInputManager.Axis.Y, true);

        // Left wins over right and up wins over down. For example, left and right together give x
        // = -1.
        Vector2 inputVec = new Vector2(left ? -1 : right ? 1 : 0, up ? 1 : down ? -1 : 0);
        // The 0.6 dead zone passes the ±1 values through as a direction, and a zero vector sends
        // no move event.
        AxisEventData axisEventData = GetAxisEventData(inputVec.x, inputVec.y, 0.6f);

        if (inputVec != Vector2.zero) {
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);
        }

        base.ProcessMouseEvent(); // Mouse motion/clicking
    }
}

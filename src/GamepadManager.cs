/*
 * Maps logical buttons and axes to Unity input names for the current controller type and answers
 * held, value and edge queries. SetControllerType picks the table from the first non-empty
 * joystick name. GetBool and GetFloat read the current value through that table. The GetTrigger
 * overloads compare the current value with values that LateUpdate saved at the end of the previous
 * frame, so edges depend on an instance running LateUpdate each frame. All state is static.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamepadManager : MonoBehaviour {
    /// <summary>
    /// sin(22.5°) ≈ 0.383. Buttons and triggers must exceed this to count as pressed.
    /// </summary>
    public static float deadzone = Mathf.Sin(22.5f * Mathf.Deg2Rad);

    /// <summary>
    /// Indexed by enum value. COUNT sizes the arrays, so LateUpdate throws if a value below COUNT
    /// has no binding in the current table.
    /// </summary>
    static bool[] prevButtons = new bool[(int)GPButtons.COUNT];
    static double[] prevAxis = new double[(int)GPAxis.COUNT];
    /// <summary>
    /// Starts as Xbox, the enum default, until SetControllerType recognises a name.
    /// </summary>
    public static ControllerType controllerType;

    /// <summary>
    /// The controllers share logical names but use different raw numbers; for example, A is Button0
    /// on Xbox and Button1 on PS4. Xbox triggers are axes and PS4 triggers are buttons, and both
    /// are read with GetAxis.
    /// </summary>
    static readonly Dictionary<ControllerType, Dictionary<GPButtons, string>> buttonBindings =
        new Dictionary<ControllerType, Dictionary<GPButtons, string>>(new Utils.InlineEqualityComparer<ControllerType>((x, y) => x == y, x => ((int)x).GetHashCode())) {
            {
                ControllerType.Xbox, new Dictionary<GPButtons, string>(new Utils.InlineEqualityComparer<GPButtons>((x, y) => x == y, x => ((int)x).GetHashCode())){
                    { GPButtons.LS, "Button8" }, { GPButtons.RS, "Button9" },
                    { GPButtons.A, "Button0" }, { GPButtons.B, "Button1" }, { GPButtons.X, "Button2" }, { GPButtons.Y, "Button3"},
                    { GPButtons.LB, "Button4" }, { GPButtons.RB, "Button5" },
                    { GPButtons.LT, "Axis9" }, { GPButtons.RT, "Axis10" },
                    { GPButtons.Start, "Button7" }, { GPButtons.Select, "Button6"}
                }
            },
            {
                ControllerType.PS4, new Dictionary<GPButtons, string>(new Utils.InlineEqualityComparer<GPButtons>((x, y) => x == y, x => ((int)x).GetHashCode())){
                    { GPButtons.LS, "Button10" }, { GPButtons.RS, "Button11" },
                    { GPButtons.A, "Button1" }, { GPButtons.B, "Button2" }, { GPButtons.X, "Button0" }, { GPButtons.Y, "Button3"},
                    { GPButtons.LB, "Button4" }, { GPButtons.RB, "Button5" },
                    { GPButtons.LT, "Button6" }, { GPButtons.RT, "Button7" },
                    { GPButtons.Start, "Button9" }, { GPButtons.Select, "Button8"}
                }
            }
        };

    /// <summary>
    /// The sticks and D-pad also use different numbers; for example, RSy is Axis5 on Xbox and Axis6
    /// on PS4.
    /// </summary>
    static readonly Dictionary<ControllerType, Dictionary<GPAxis, string>> axisBindings =
        new Dictionary<ControllerType, Dictionary<GPAxis, string>>(new Utils.InlineEqualityComparer<ControllerType>((x, y) => x == y, x => ((int)x).GetHashCode())) {
            {
                ControllerType.Xbox, new Dictionary<GPAxis, string>(new Utils.InlineEqualityComparer<GPAxis>((x, y) => x == y, x => ((int)x).GetHashCode())){
                    { GPAxis.LSx, "Axis1" }, { GPAxis.LSy, "Axis2" },
                    { GPAxis.RSx, "Axis4" }, { GPAxis.RSy, "Axis5" },
                    { GPAxis.Dx, "Axis6" }, { GPAxis.Dy, "Axis7"}
                }
            },
            {
                ControllerType.PS4, new Dictionary<GPAxis, string>(new Utils.InlineEqualityComparer<GPAxis>((x, y) => x == y, x => ((int)x).GetHashCode())){
                    { GPAxis.LSx, "Axis1" }, { GPAxis.LSy, "Axis2" },
                    { GPAxis.RSx, "Axis3" }, { GPAxis.RSy, "Axis6" },
                    { GPAxis.Dx, "Axis7" }, { GPAxis.Dy, "Axis8"}
                }
            }
    };

    /// <summary>
    /// Skips empty names and returns an empty string if no name is non-empty.
    /// </summary>
    public static string GetJoystick()
    {
        string[] joy = Input.GetJoystickNames();
        for (int i = 0; i < joy.Length; i++)
        {
            if (joy[i] != string.Empty)
            {
                return joy[i];
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// An unrecognised name leaves controllerType at its previous value.
    /// </summary>
    public static void SetControllerType(string str = null)
    {
        if (str == null)
        {
            str = GetJoystick();
        }
        switch (str)
        {
            case "Controller (Gamepad for Xbox 360)":
            case "Controller (Xbox One For Windows)":
                controllerType = ControllerType.Xbox;
                break;

            case "Wireless Controller":
                controllerType = ControllerType.PS4;
                break;
        }
    }

    public static bool GetBool(GPButtons button)
    {
        string binding = buttonBindings[controllerType][button];
        // Digital buttons are also read with GetAxis and the deadzone, so buttons and analog
        // triggers share one test.
        return Input.GetAxis(binding) > deadzone;
    }
    public static float GetFloat(GPButtons button)
    {
        string binding = buttonBindings[controllerType][button];
        return Input.GetAxis(binding);
    }

    /// <summary>
    /// With isPressed true, this is a press edge: held now but not at the last LateUpdate. With
    /// false, it is a release edge: for example, held before and released now gives true.
    /// </summary>
    public static bool GetTrigger(GPButtons button, bool isPressed = true)
    {
        return GetBool(button) == isPressed && prevButtons[(int)button] != isPressed;
    }

    public static bool GetBool(GPAxis axis, bool positive)
    {
        string binding = axisBindings[controllerType][axis];
        return positive ? Input.GetAxis(binding) > deadzone : Input.GetAxis(binding) < -deadzone;
    }
    public static float GetFloat(GPAxis axis)
    {
        string binding = axisBindings[controllerType][axis];
        return Input.GetAxis(binding);
    }

    public static bool GetTrigger(GPAxis axis, bool positive, bool isPressed = true)
    {
        bool getBool = GetBool(axis, positive) == isPressed;
        // Applies the same signed deadzone to the stored raw value; with positive false, a stored
        // -0.5 counts as past it.
        bool prevBool = positive ? prevAxis[(int)axis] > deadzone : prevAxis[(int)axis] < -deadzone;
        // The previous state must be the opposite of isPressed, so a press edge needs the axis to
        // have been unpressed before.
        prevBool = prevBool == !isPressed;
        return getBool && prevBool;
    }
    
    /// <summary>
    /// Runs after Update, so GetTrigger calls in the next frame compare against this frame's
    /// values.
    /// </summary>
    private void LateUpdate()
    {
        for(int i = 0; i < (int)GPButtons.COUNT; i++)
        {
            string binding = buttonBindings[controllerType][(GPButtons)i];
            // Uses the deadzone as GetBool does, so a lightly pressed analog trigger does not count
            // as previously held.
            prevButtons[i] = Input.GetAxis(binding) > deadzone;
        }
        for(int i = 0; i < (int)GPAxis.COUNT; i++)
        {
            string binding = axisBindings[controllerType][(GPAxis)i];
            // Axes are stored raw because GetTrigger applies the direction and the deadzone
            // itself.
            prevAxis[i] = Input.GetAxis(binding);
        }
    }

    public enum ControllerType { Xbox, PS4}
}

using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the controls jobs rest on, in the host's movement level started from the title in this process: the keys
/// a rebind row refuses, toggle and inverted bindings, the gamepad's axes, and the menu keys kept
/// apart from the game's. Every test starts from the scheme "keyboard: default", chosen.
/// </summary>
[Collection("Engine")]
public class ControlsRuleTests : IClassFixture<ControlsRuleTests.Level>
{
    public class Level : HostRunner.Started
    {
        public Level() : base(Host.MovementLevel.Name)
        {
        }
    }

    static InputManager Input => MasterController.GetInput();

    static MenuInputManager Menu => MenuInputManager.Instance;

    public ControlsRuleTests(Level level)
    {
        Input.SchemeInList = 0;
        Input.SchemeInList = 1;
        HostRunner.Frames(2);
    }

    /// <summary>Holds keys for two frames, reads, and lets them go again.</summary>
    static bool WhileHeld(Func<bool> read, params KeyCode[] keys)
    {
        EngineHost.SetHeldKeys(keys);
        HostRunner.Frames(2);
        bool value = read();
        EngineHost.SetHeldKeys(new KeyCode[0]);
        HostRunner.Frames(2);
        return value;
    }

    /// <summary>
    /// Pauses, opens the options and the controls group, turns a row's toggle on, then presses each
    /// key in turn as the row waits for it; back in the game, the row's text.
    /// </summary>
    static string Rebind(string name, params KeyCode[] keys)
    {
        return Rebind(name, () => { foreach (KeyCode key in keys) WhileHeld(() => true, key); });
    }

    static string Rebind(string name, Action press)
    {
        PauseMenu.instance.ToggleMenu();
        PauseMenu.instance.SwitchToOptions();
        Transform rows = PauseMenu.instance.optionsMenu.transform.Find("ControlsGroup/Options");
        rows.gameObject.SetActive(true);
        HostRunner.Frames(2);
        Toggle row = rows.Find(name).GetComponent<Toggle>();
        row.isOn = true;
        HostRunner.Frames(2);
        press();
        Assert.False(row.isOn);
        Assert.True(PauseMenu.IsPaused);
        PauseMenu.instance.ToggleMenu();
        HostRunner.Frames(2);
        return row.transform.Find("Key").GetComponent<Text>().text;
    }

    [Theory]
    [InlineData(KeyCode.Escape, "-", "X")]
    [InlineData(KeyCode.Space, "-", "X")]
    [InlineData(KeyCode.A, "A", "X")]
    [InlineData(KeyCode.X, "X", "-")]      // a key is taken from the action that had it
    public void JumpRowRefusesEscapeAndSpaceByUnbindingAndTakesOtherKeysFromOtherActions(KeyCode key, string jump, string cloak)
    {
        Assert.Equal(jump, Rebind("Jump", key));
        Assert.Equal(jump, Input.KeyBindingName(InputManager.Key.Jump));
        Assert.Equal(cloak, Input.KeyBindingName(InputManager.Key.Cloak));
    }

    /// <summary>A level change makes a new InputManager: the row shows its bindings, not the old one's.</summary>
    [Fact]
    public void JumpRowShowsTheBindingOfTheInputManagerOfTheLevelInForce()
    {
        Assert.Equal("A", Rebind("Jump", KeyCode.A));
        UnityEngine.Object.Destroy(Input.gameObject);
        HostRunner.Frames(2);
        Assert.Equal("S", Rebind("Jump", KeyCode.S));
        Assert.Equal("S", Input.KeyBindingName(InputManager.Key.Jump));
    }

    /// <summary>Runs body with the Xbox pad plugged and found, then unplugs it.</summary>
    static void WithPad(Action body)
    {
        EngineHost.SetJoystickNames("Controller (Xbox One For Windows)");
        try
        {
            HostRunner.Frames(80);
            body();
        }
        finally
        {
            EngineHost.SetJoystickNames();
            HostRunner.Frames(80);
        }
    }

    /// <summary>A new InputManager, which loads Controls.dat.</summary>
    static void Reload()
    {
        UnityEngine.Object.Destroy(Input.gameObject);
        HostRunner.Frames(2);
        Assert.NotNull(Input);
        HostRunner.Frames(2);
    }

    [Fact]
    public void JumpRowTakesAnXboxTriggerPressedGradually()
    {
        WithPad(() => {
            Assert.Equal("L Trigger", Rebind("Jump", () => {
                EngineHost.SetAxis("Axis9", 0.2f);
                HostRunner.Frames(2);
                EngineHost.SetAxis("Axis9", 1);
                HostRunner.Frames(2);
                EngineHost.SetAxis("Axis9", 0);
            }));
        });
    }

    [Fact]
    public void EachPeripheralKeepsItsSavedSchemeAfterAReloadAChangeAndACustomBindOnAnother()
    {
        WithPad(() => Input.SchemeInList = 3);
        Reload();
        Assert.Equal("keyboard: default", Input.CurrentSchemeName());
        Input.CustomBind(InputManager.Key.Jump, KeyCode.A);
        WithPad(() => {
            Assert.Equal("gamepad: dash axis", Input.CurrentSchemeName());
            Input.CustomBind(InputManager.Key.Jump, button: GPButtons.B);
        });
        Reload();
        WithPad(() => Assert.Equal("B", Input.KeyBindingName(InputManager.Key.Jump)));
    }

    [Fact]
    public void AxisRowBindsTheNegativeSideThenThePositiveAndRefusesEscapeOnEither()
    {
        Assert.Equal("- / D", Rebind("AxisX", KeyCode.Escape, KeyCode.D));
        Assert.Equal("-", Input.AxisBindingName(InputManager.Axis.X, false));
        Assert.True(WhileHeld(() => Input.IsPositive(InputManager.Axis.X), KeyCode.D));
        Assert.False(WhileHeld(() => Input.IsNegative(InputManager.Axis.X), KeyCode.LeftArrow));
    }

    [Fact]
    public void ToggleBindingTurnsOnWithOnePressAndOffWithTheNextAndInvertedOneHoldsWhileItsKeyIsUp()
    {
        Input.CustomBind(InputManager.Key.Cloak, KeyCode.X, toggle: true);
        Assert.Equal("X (toggle)", Input.KeyBindingName(InputManager.Key.Cloak));
        Assert.True(WhileHeld(() => Input.IsPressed(InputManager.Key.Cloak), KeyCode.X));
        HostRunner.Frames(10);
        Assert.True(Input.IsPressed(InputManager.Key.Cloak));
        Assert.True(WhileHeld(() => Input.IsReleased(InputManager.Key.Cloak), KeyCode.X));
        Assert.True(Input.IsReleased(InputManager.Key.Cloak));

        Input.CustomBind(InputManager.Axis.X, true, KeyCode.D, inverted: true);
        Assert.Equal("D (inverted)", Input.AxisBindingName(InputManager.Axis.X, true));
        HostRunner.Frames(2);
        Assert.True(Input.IsPositive(InputManager.Axis.X));
        Assert.True(WhileHeld(() => Input.IsReleased(InputManager.Axis.X), KeyCode.D));
    }

    [Theory]
    [InlineData(2, "Axis2", InputManager.Axis.Y, -1)]     // the stick's y grows downward
    [InlineData(2, "Axis7", InputManager.Axis.Y, 1)]      // the D-pad's y upward
    [InlineData(2, "Axis1", InputManager.Axis.X, 1)]
    [InlineData(3, "Button5", InputManager.Axis.Dash, 1)] // "gamepad: dash axis": RB dashes up
    [InlineData(4, "Button5", InputManager.Axis.Dash, -1)] // "gamepad: dash axis flipped": down
    public void XboxPadDrivesTheAxesAsItsSchemeMapsThem(int scheme, string control, InputManager.Axis axis, int direction)
    {
        Action<bool> hold = on => {
            if (control.StartsWith("Button"))
                EngineHost.SetButton(control, on);
            else
                EngineHost.SetAxis(control, on ? 1 : 0);
        };
        EngineHost.SetJoystickNames("Controller (Xbox One For Windows)");
        try
        {
            HostRunner.Frames(80);
            Assert.Equal(Peripheral.XBox, Input.CurrentPeripheral);
            Input.SchemeInList = scheme;
            hold(true);
            HostRunner.Frames(2);
            Assert.Equal(direction > 0, Input.IsPositive(axis));
            Assert.Equal(direction < 0, Input.IsNegative(axis));
        }
        finally
        {
            hold(false);
            EngineHost.SetJoystickNames();
            HostRunner.Frames(80);
        }
        Assert.Equal(Peripheral.Keyboard, Input.CurrentPeripheral);
    }

    [Fact]
    public void MenuConfirmLosesTheGameKeysAmongZXSpaceAndMenuNavigationGainsTheGameAxes()
    {
        Func<bool> confirm = () => Menu.IsPressed(MenuInputManager.Key.Confirm);
        // "keyboard: default" jumps with Z and cloaks with X.
        Assert.False(WhileHeld(confirm, KeyCode.Z));
        Assert.False(WhileHeld(confirm, KeyCode.X));
        Assert.True(WhileHeld(confirm, KeyCode.Space));
        Assert.True(WhileHeld(confirm, KeyCode.C));

        Input.CustomBind(InputManager.Key.Jump, KeyCode.Space);
        Assert.True(WhileHeld(confirm, KeyCode.Z));
        Assert.False(WhileHeld(confirm, KeyCode.Space));

        Input.CustomBind(InputManager.Axis.X, false, KeyCode.J);
        Assert.True(WhileHeld(() => Menu.IsNegative(MenuInputManager.Axis.X), KeyCode.J));
        Assert.True(WhileHeld(() => Menu.IsNegative(MenuInputManager.Axis.X), KeyCode.LeftArrow));
    }
}

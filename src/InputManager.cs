/*
 * Maps game actions (five buttons and three axes) to keyboard and gamepad inputs, choosing per
 * peripheral from a fixed list of binding schemes plus one editable custom slot. Each IScheme
 * writes its inputs into the base class's button and axis channels through Bind. CustomScheme
 * instead snapshots another scheme's bindings into dictionaries, so single entries can be edited
 * and serialized. The CustomBind overloads and the SchemeInList setter share one order: switch to
 * the custom per-peripheral setup, change it, call Bind, refresh the menu input manager, then
 * save. Saved data records scheme positions in the list, and loading maps those positions back to
 * schemes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(InputGameplayUpdater))]
public class InputManager : BaseInputManager<InputManager.Key, InputManager.Axis, InputManager.KeyComparer, InputManager.AxisComparer>, IGameplayObject
{
    /// <summary>
    /// The underlying integers (Jump 0 through Reset 4) are what ToInt, ToKey and KeyComparer work
    /// with, so reordering members changes those numbers.
    /// </summary>
    public enum Key
    {
        Jump,
        Dash,
        Cloak,
        Interact,
        Reset
    }

    /// <summary>
    /// Underlying integers run X 0, Y 1, Dash 2; ToInt, ToAxis and AxisComparer rely on them.
    /// </summary>
    public enum Axis
    {
        X,
        Y,
        Dash
    }

    /// <summary>
    /// Struct comparer passed as a type argument to the base class; the hash is the enum's integer,
    /// so the five keys hash to 0 through 4 and never collide.
    /// </summary>
    public struct KeyComparer : IEqualityComparer<Key>
    {
        public bool Equals(Key a, Key b)
        {
            return a == b;
        }

        public int GetHashCode(Key key)
        {
            return (int)key;
        }
    }

    /// <summary>
    /// Same scheme as KeyComparer: the three axes hash to 0, 1 and 2.
    /// </summary>
    public struct AxisComparer : IEqualityComparer<Axis>
    {
        public bool Equals(Axis a, Axis b)
        {
            return a == b;
        }

        public int GetHashCode(Axis axis)
        {
            return (int)axis;
        }
    }

    [Serializable]
    private struct CustomScheme : IScheme
    {
        /// <summary>
        /// Scratch channels shared by every CustomScheme built from another scheme: the constructor
        /// lets that scheme Bind into them and then reads the bindings back. Because the caches are
        /// static, each capture overwrites the previous one, so the values must be read out before
        /// another capture runs.
        /// </summary>
        [NonSerialized]
        static private Dictionary<Key, ButtonChannel> buttonCache = new Dictionary<Key, ButtonChannel>() {
            { Key.Jump, new ButtonChannel() },
            { Key.Dash, new ButtonChannel() },
            { Key.Cloak, new ButtonChannel() },
            { Key.Interact, new ButtonChannel() },
            { Key.Reset, new ButtonChannel() }
        };

        [NonSerialized]
        static private Dictionary<Axis, AxisChannel> axisCache = new Dictionary<Axis, AxisChannel>() {
            { Axis.X, new AxisChannel() },
            { Axis.Y, new AxisChannel() },
            { Axis.Dash, new AxisChannel() }
        };

        /// <summary>
        /// Binding given to each Key when this scheme is bound; CustomBind edits entries here in
        /// place.
        /// </summary>
        public Dictionary<Key, RootInputManager.BinaryBinding> keyBindings;

        /// <summary>
        /// Negative and positive sides of each axis are kept in separate dictionaries; Bind applies
        /// an axis only when both sides have an entry.
        /// </summary>
        public Dictionary<Axis, RootInputManager.BinaryBinding> axisNegativeBindings;
        public Dictionary<Axis, RootInputManager.BinaryBinding> axisPositiveBindings;

        /// <summary>
        /// Copying from another CustomScheme reuses the same three dictionary instances rather than
        /// cloning them, so edits made through the copy also change the original. Any other scheme
        /// is captured by letting it Bind into the static caches and copying each channel's
        /// bindings out. Every built-in scheme here rebinds all five keys and all three axes, so
        /// the capture holds an entry for each.
        /// </summary>
        public CustomScheme(IScheme scheme)
        {
            if (scheme.GetType() == typeof(CustomScheme))
            {
                CustomScheme customScheme = (CustomScheme)scheme;
                keyBindings = customScheme.keyBindings;
                axisNegativeBindings = customScheme.axisNegativeBindings;
                axisPositiveBindings = customScheme.axisPositiveBindings;
            }
            else
            {
                keyBindings = new Dictionary<Key, RootInputManager.BinaryBinding>();
    
                axisNegativeBindings = new Dictionary<Axis, RootInputManager.BinaryBinding>();
                axisPositiveBindings = new Dictionary<Axis, RootInputManager.BinaryBinding>();

                scheme.Bind(buttonCache, axisCache);
    
                foreach (KeyValuePair<Key, ButtonChannel> kv in buttonCache)
                {
                    keyBindings[kv.Key] = kv.Value.binding;
                }

                foreach (KeyValuePair<Axis, AxisChannel> kv in axisCache)
                {
                    axisNegativeBindings[kv.Key] = kv.Value.negative;
                    axisPositiveBindings[kv.Key] = kv.Value.positive;
                }
            }
        }

        public string Name { get { return "custom"; } }

        /// <summary>
        /// Applies every stored key binding, then each axis whose negative side also has a positive
        /// side; an axis with only one side stored keeps whatever binding its channel already had.
        /// </summary>
        public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes)
        {
            foreach (KeyValuePair<Key, RootInputManager.BinaryBinding> kv in keyBindings)
            {
                buttons[kv.Key].Rebind(kv.Value);
            }

            foreach (KeyValuePair<Axis, RootInputManager.BinaryBinding> kv in axisNegativeBindings)
            {
                if (axisPositiveBindings.ContainsKey(kv.Key))
                {
                    axes[kv.Key].Rebind(kv.Value, axisPositiveBindings[kv.Key]);
                }
            }
        }
    }

    /// <summary>
    /// The dash button is unbound here; dashing comes from the Dash axis, which shares the Down and
    /// Up arrows with the Y axis.
    /// </summary>
    private struct DefaultKeyboard : IScheme
    {
        public string Name { get { return "keyboard: default"; } }

        public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes)
        {
            buttons[Key.Jump].Rebind(new RootInputManager.KeyboardKey(KeyCode.Z));
            buttons[Key.Dash].Rebind(new RootInputManager.Unbound());
            buttons[Key.Cloak].Rebind(new RootInputManager.KeyboardKey(KeyCode.X));
            buttons[Key.Interact].Rebind(new RootInputManager.KeyboardKey(KeyCode.C));
            buttons[Key.Reset].Rebind(new RootInputManager.ForcibleKey());

            axes[Axis.X].Rebind(new RootInputManager.KeyboardKey(KeyCode.LeftArrow), new RootInputManager.KeyboardKey(KeyCode.RightArrow));
            axes[Axis.Y].Rebind(new RootInputManager.KeyboardKey(KeyCode.DownArrow), new RootInputManager.KeyboardKey(KeyCode.UpArrow));
            axes[Axis.Dash].Rebind(new RootInputManager.KeyboardKey(KeyCode.DownArrow), new RootInputManager.KeyboardKey(KeyCode.UpArrow));
        }
    }

    /// <summary>
    /// Dash and cloak are wrapped in ToggleBinding, dash moves to C and interact to V, and the Dash
    /// axis is left unbound.
    /// </summary>
    private struct ToggledKeyboard : IScheme
    {
        public string Name { get { return "keyboard: toggles"; } }

        public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes)
        {
            buttons[Key.Jump].Rebind(new RootInputManager.KeyboardKey(KeyCode.Z));
            buttons[Key.Dash].Rebind(new RootInputManager.ToggleBinding(new RootInputManager.KeyboardKey(KeyCode.C)));
            buttons[Key.Cloak].Rebind(new RootInputManager.ToggleBinding(new RootInputManager.KeyboardKey(KeyCode.X)));
            buttons[Key.Interact].Rebind(new RootInputManager.KeyboardKey(KeyCode.V));
            buttons[Key.Reset].Rebind(new RootInputManager.ForcibleKey());

            axes[Axis.X].Rebind(new RootInputManager.KeyboardKey(KeyCode.LeftArrow), new RootInputManager.KeyboardKey(KeyCode.RightArrow));
            axes[Axis.Y].Rebind(new RootInputManager.KeyboardKey(KeyCode.DownArrow), new RootInputManager.KeyboardKey(KeyCode.UpArrow));
            axes[Axis.Dash].Rebind(new RootInputManager.Unbound(), new RootInputManager.Unbound());
        }
    }

    /// <summary>
    /// Either the trigger or the bumper on a side counts, through MultiBinaryBinding. The X axis
    /// uses the same flag for stick and d-pad on each side, while each Y side pairs the stick with
    /// the opposite flag from the d-pad. XBox and PS4 both start on this scheme.
    /// </summary>
    private struct DefaultGamepad : IScheme
    {
        public string Name { get { return "gamepad: default"; } }

        public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes)
        {
            buttons[Key.Jump].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.A)));
            buttons[Key.Dash].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.RT), new RootInputManager.GamepadKey(GPButtons.RB)));
            buttons[Key.Cloak].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.LT), new RootInputManager.GamepadKey(GPButtons.LB)));
            buttons[Key.Interact].Rebind(new RootInputManager.GamepadKey(GPButtons.X));
            buttons[Key.Reset].Rebind(new RootInputManager.ForcibleKey());

            axes[Axis.X].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSx, false), new RootInputManager.GPAxisKey(GPAxis.Dx, false)), new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSx, true), new RootInputManager.GPAxisKey(GPAxis.Dx, true)));
            axes[Axis.Y].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSy, true), new RootInputManager.GPAxisKey(GPAxis.Dy, false)), new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSy, false), new RootInputManager.GPAxisKey(GPAxis.Dy, true)));
            axes[Axis.Dash].Rebind(new RootInputManager.Unbound(), new RootInputManager.Unbound());
        }
    }

    /// <summary>
    /// Identical to DefaultGamepad except that dash and cloak are wrapped in ToggleBinding.
    /// </summary>
    private struct ToggledGamepad : IScheme
    {
        public string Name { get { return "gamepad: toggles"; } }

        public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes)
        {
            buttons[Key.Jump].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.A)));
            buttons[Key.Dash].Rebind(new RootInputManager.ToggleBinding(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.RT), new RootInputManager.GamepadKey(GPButtons.RB))));
            buttons[Key.Cloak].Rebind(new RootInputManager.ToggleBinding(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.LT), new RootInputManager.GamepadKey(GPButtons.LB))));
            buttons[Key.Interact].Rebind(new RootInputManager.GamepadKey(GPButtons.X));
            buttons[Key.Reset].Rebind(new RootInputManager.ForcibleKey());

            axes[Axis.X].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSx, false), new RootInputManager.GPAxisKey(GPAxis.Dx, false)), new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSx, true), new RootInputManager.GPAxisKey(GPAxis.Dx, true)));
            axes[Axis.Y].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSy, true), new RootInputManager.GPAxisKey(GPAxis.Dy, false)), new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSy, false), new RootInputManager.GPAxisKey(GPAxis.Dy, true)));
            axes[Axis.Dash].Rebind(new RootInputManager.Unbound(), new RootInputManager.Unbound());
        }
    }

    /// <summary>
    /// Dash button unbound; the Dash axis takes RT as its negative side and RB as its positive
    /// side.
    /// </summary>
    private struct DashAxisGamepad : IScheme
    {
        public string Name { get { return "gamepad: dash axis"; } }

        public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes)
        {
            buttons[Key.Jump].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.A)));
            buttons[Key.Dash].Rebind(new RootInputManager.Unbound());
            buttons[Key.Cloak].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.LT), new RootInputManager.GamepadKey(GPButtons.LB)));
            buttons[Key.Interact].Rebind(new RootInputManager.GamepadKey(GPButtons.X));
            buttons[Key.Reset].Rebind(new RootInputManager.ForcibleKey());

            axes[Axis.X].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSx, false), new RootInputManager.GPAxisKey(GPAxis.Dx, false)), new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSx, true), new RootInputManager.GPAxisKey(GPAxis.Dx, true)));
            axes[Axis.Y].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSy, true), new RootInputManager.GPAxisKey(GPAxis.Dy, false)), new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSy, false), new RootInputManager.GPAxisKey(GPAxis.Dy, true)));
            axes[Axis.Dash].Rebind(new RootInputManager.GamepadKey(GPButtons.RT), new RootInputManager.GamepadKey(GPButtons.RB));
        }
    }

    /// <summary>
    /// Same as DashAxisGamepad with the two dash-axis sides swapped: RB negative, RT positive.
    /// </summary>
    private struct DashInvertedAxisGamepad : IScheme
    {
        public string Name { get { return "gamepad: dash axis flipped"; } }

        public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes)
        {
            buttons[Key.Jump].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.A)));
            buttons[Key.Dash].Rebind(new RootInputManager.Unbound());
            buttons[Key.Cloak].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.LT), new RootInputManager.GamepadKey(GPButtons.LB)));
            buttons[Key.Interact].Rebind(new RootInputManager.GamepadKey(GPButtons.X));
            buttons[Key.Reset].Rebind(new RootInputManager.ForcibleKey());

            axes[Axis.X].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSx, false), new RootInputManager.GPAxisKey(GPAxis.Dx, false)), new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSx, true), new RootInputManager.GPAxisKey(GPAxis.Dx, true)));
            axes[Axis.Y].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSy, true), new RootInputManager.GPAxisKey(GPAxis.Dy, false)), new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSy, false), new RootInputManager.GPAxisKey(GPAxis.Dy, true)));
            axes[Axis.Dash].Rebind(new RootInputManager.GamepadKey(GPButtons.RB), new RootInputManager.GamepadKey(GPButtons.RT));
        }
    }


    /// <summary>
    /// The Dash axis has no negative input and puts RB or RT on its positive side, so only one
    /// direction can be produced.
    /// </summary>
    private struct DashOnlyUpGamepad : IScheme
    {
        public string Name { get { return "gamepad: down-dash disabled"; } }

        public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes)
        {
            buttons[Key.Jump].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.A)));
            buttons[Key.Dash].Rebind(new RootInputManager.Unbound());
            buttons[Key.Cloak].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.LT), new RootInputManager.GamepadKey(GPButtons.LB)));
            buttons[Key.Interact].Rebind(new RootInputManager.GamepadKey(GPButtons.X));
            buttons[Key.Reset].Rebind(new RootInputManager.ForcibleKey());

            axes[Axis.X].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSx, false), new RootInputManager.GPAxisKey(GPAxis.Dx, false)), new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSx, true), new RootInputManager.GPAxisKey(GPAxis.Dx, true)));
            axes[Axis.Y].Rebind(new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSy, true), new RootInputManager.GPAxisKey(GPAxis.Dy, false)), new RootInputManager.MultiBinaryBinding(new RootInputManager.GPAxisKey(GPAxis.LSy, false), new RootInputManager.GPAxisKey(GPAxis.Dy, true)));
            axes[Axis.Dash].Rebind(new RootInputManager.Unbound(), new RootInputManager.MultiBinaryBinding(new RootInputManager.GamepadKey(GPButtons.RB), new RootInputManager.GamepadKey(GPButtons.RT)));
        }
    }

    /// <summary>
    /// Per-peripheral setup that edits go into. It is null until the first CustomBind or scheme
    /// change, then created from a copy of the defaults; from then on currentSetup points at this
    /// same dictionary.
    /// </summary>
    private Dictionary<Peripheral, IScheme> customSetup;

    /// <summary>
    /// SaveScheme falls back to the list positions of these entries when a peripheral's current
    /// scheme is not found in the list.
    /// </summary>
    private readonly Dictionary<Peripheral, IScheme> defaultSetup = new Dictionary<Peripheral, IScheme>() {
        { Peripheral.Keyboard, new DefaultKeyboard() },
        { Peripheral.XBox, new DefaultGamepad() },
        { Peripheral.PS4, new DefaultGamepad() }
    };

    /// <summary>
    /// A scheme's position in this list is its saved identity, so reordering or inserting entries
    /// changes what saved indices load as. Slot 0 is the custom slot, replaced by each CustomBind
    /// and by loading; it starts as a capture of the default keyboard.
    /// </summary>
    private readonly List<IScheme> schemes = new List<IScheme>()
    {
        new CustomScheme(new DefaultKeyboard()),
        new DefaultKeyboard(),
        new DefaultGamepad(),
        new DashAxisGamepad(),
        new DashInvertedAxisGamepad(),
        new DashOnlyUpGamepad(),
        new ToggledKeyboard(),
        new ToggledGamepad()
    };

    public InputManager() { }

    /// <summary>
    /// Returns a copy, so edits to customSetup or currentSetup never reach defaultSetup, which
    /// SaveScheme still reads for fallback.
    /// </summary>
    protected override Dictionary<Peripheral, IScheme> DefaultSetup()
    {
        return new Dictionary<Peripheral, IScheme>(defaultSetup);
    }

    /// <summary>
    /// Builds the save record: the current list position, the custom slot (or a capture of the
    /// current peripheral's scheme if slot 0 isn't a CustomScheme), and each peripheral's scheme as
    /// a list index. Contains and IndexOf use struct value equality, so a fresh DefaultGamepad()
    /// matches the one in the list. For example, Keyboard→DefaultKeyboard and XBox→DefaultGamepad
    /// save as {Keyboard: 1, XBox: 2}.
    /// </summary>
    private void SaveScheme()
    {
        SavedControlScheme save = new SavedControlScheme()
        {
            index = SchemeInList,
            customScheme = schemes[0] is CustomScheme ? (CustomScheme)schemes[0] : new CustomScheme(currentSetup[CurrentPeripheral]),
            savedSetup = currentSetup.ToDictionary(x => x.Key, x => schemes.Contains(x.Value) ? schemes.IndexOf(x.Value) : schemes.IndexOf(defaultSetup[x.Key]))
        };

        ValviRio.KingsBird.Save.ISaveExtentions.SaveWithBinaryFormatter(save, "Controls.dat");
    }

    /// <summary>
    /// Changes nothing when the file fails to load. Otherwise it restores the custom slot first, so
    /// a saved index of 0 resolves to the loaded custom scheme. It then either rebuilds customSetup
    /// from the saved indices or falls back to the defaults plus the saved list position.
    /// </summary>
    private void LoadScheme()
    {
        SavedControlScheme load;
        if (ValviRio.KingsBird.Save.ISaveExtentions.LoadWithBinaryFormatter("Controls.dat", out load))
        {
            schemes[0] = load.customScheme;
            if (load.savedSetup != null && load.savedSetup.Count > 0)
            {
                customSetup = load.savedSetup.ToDictionary(x => x.Key, x => schemes[x.Value]);
                currentSetup = customSetup;
            }
            else
            {
                currentSetup = DefaultSetup();
                // Goes through the SchemeInList setter, which rebinds and saves again, but only
                // when the saved index differs from the position the fresh defaults already give.
                SchemeInList = load.index;
            }
			UpdateJoysticks(true);
        }
    }

    /// <summary>
    /// Rebinds one action in the custom slot. The input source is picked in order: keyboard key,
    /// then gamepad button, then gamepad axis (only when both axis and positive are given), else
    /// Unbound. For example, passing both key and button binds only the key.
    /// </summary>
    public void CustomBind(Key target, KeyCode? key = null, GPButtons? button = null, GPAxis? axis = null, bool? positive = null, bool inverted = false, bool toggle = false, bool added = false)
    {
        // Switches to the editable setup, creating it from the defaults the first time, so
        // defaultSetup itself is never edited.
        if (customSetup == null) { customSetup = new Dictionary<Peripheral, IScheme>(DefaultSetup()); }
        currentSetup = customSetup;

        // Editing starts from a CustomScheme of the current peripheral's scheme; if that scheme is
        // already custom, the dictionaries are shared, so the edits below change it in place.
        CustomScheme scheme = new CustomScheme(currentSetup[CurrentPeripheral]);

        RootInputManager.BinaryBinding newBinding;
        if (key.HasValue)
        {
            newBinding = new RootInputManager.KeyboardKey(key.Value);
        }
        else if (button.HasValue)
        {
            newBinding = new RootInputManager.GamepadKey(button.Value);
        }
        else if (axis.HasValue && positive.HasValue)
        {
            newBinding = new RootInputManager.GPAxisKey(axis.Value, positive.Value);
        }
        else
        {
            newBinding = new RootInputManager.Unbound();
        }

        // Runs on the bare new binding before any wrapping, passing each key's binding through
        // RootInputManager.Subtract with it.
        SubtractKey(scheme, newBinding);

        // Wrapping order is fixed: inverted sits inside toggle, and "added" then combines the
        // existing binding with that wrapped one. Combining happens only while the target holds
        // fewer than five bindings; at five or more, the new binding replaces the old one.
        if (newBinding.Name != String.Empty)
        {
            if (inverted)
            {
                newBinding = new RootInputManager.InvertedBinding(newBinding);
            }

            if (toggle)
            {
                newBinding = new RootInputManager.ToggleBinding(newBinding);
            }

            if (added && scheme.keyBindings[target].Bindings.Count() < 5)
            {
                newBinding = new RootInputManager.MultiBinaryBinding(scheme.keyBindings[target], newBinding);
            }
        }

        // When GetForcible returns a key for this action, that key stays combined with the new
        // binding instead of being overwritten.
        RootInputManager.ForcibleKey forceKey = GetForcible(target);
        scheme.keyBindings[target] = forceKey != null ? new RootInputManager.MultiBinaryBinding(forceKey, newBinding) : newBinding;

        // The edited scheme is stored in the custom slot and in the current peripheral's setup
        // before binding, so SaveScheme sees both.
        schemes[0] = scheme;
        currentSetup[CurrentPeripheral] = scheme;
        scheme.Bind(buttons, axes);

        // The menu refresh comes after Bind, so the X and Y channels read here already hold the
        // new bindings. All current bindings go through the menu manager's Subtract first, then
        // the X and Y directions are added.
        MenuInputManager.Instance.Subtract<RootInputManager.BinaryBinding>(AllBindings(), true);
        MenuInputManager.Instance.Add(false, axes[Axis.X].negative, axes[Axis.X].positive, axes[Axis.Y].negative, axes[Axis.Y].positive);

        SaveScheme();
    }

    /// <summary>
    /// Same flow as the Key overload, but it edits one side of an axis, chosen by targetPositive.
    /// It neither calls SubtractKey nor merges a forcible key.
    /// </summary>
    public void CustomBind(Axis target, bool targetPositive, KeyCode? key = null, GPButtons? button = null, GPAxis? axis = null, bool? positive = null, bool inverted = false, bool toggle = false, bool added = false)
    {
        if (customSetup == null) { customSetup = new Dictionary<Peripheral, IScheme>(DefaultSetup()); }
        currentSetup = customSetup;

        CustomScheme scheme = new CustomScheme(currentSetup[CurrentPeripheral]);

        // targetDict is the scheme's own dictionary, so the assignment below changes the scheme
        // directly.
        Dictionary<Axis, RootInputManager.BinaryBinding> targetDict = targetPositive ? scheme.axisPositiveBindings : scheme.axisNegativeBindings;

        RootInputManager.BinaryBinding newBinding;
        if (key.HasValue)
        {
            newBinding = new RootInputManager.KeyboardKey(key.Value);
        }
        else if (button.HasValue)
        {
            newBinding = new RootInputManager.GamepadKey(button.Value);
        }
        else if (axis.HasValue && positive.HasValue)
        {
            newBinding = new RootInputManager.GPAxisKey(axis.Value, positive.Value);
        }
        else
        {
            newBinding = new RootInputManager.Unbound();
        }

        if (newBinding.Name != String.Empty)
        {
            if (inverted)
            {
                newBinding = new RootInputManager.InvertedBinding(newBinding);
            }

            if (toggle)
            {
                newBinding = new RootInputManager.ToggleBinding(newBinding);
            }

            // As in the Key overload, combining stops once the existing side holds five bindings.
            if (added && targetDict[target].Bindings.Count() < 5)
            {
                newBinding = new RootInputManager.MultiBinaryBinding(targetDict[target], newBinding);
            }
        }

        targetDict[target] = newBinding;

        schemes[0] = scheme;
        currentSetup[CurrentPeripheral] = scheme;
        scheme.Bind(buttons, axes);

        MenuInputManager.Instance.Subtract<RootInputManager.BinaryBinding>(AllBindings(), true);
        MenuInputManager.Instance.Add(false, axes[Axis.X].negative, axes[Axis.X].positive, axes[Axis.Y].negative, axes[Axis.Y].positive);

        SaveScheme();
    }

    /// <summary>
    /// Iterates every Key value through Utils.EnumEnumerable and writes each result back into the
    /// scheme's keyBindings; axis bindings are left as they are.
    /// </summary>
    private void SubtractKey(CustomScheme scheme, RootInputManager.BinaryBinding binding)
    {
        foreach (Key key in Utils.EnumEnumerable<Key>())
        {
            scheme.keyBindings[key] = RootInputManager.Subtract(scheme.keyBindings[key], binding);
        }
    }

    public string CurrentSchemeName()
    {
        return currentSetup[CurrentPeripheral].Name;
    }

    /// <summary>
    /// Names come out in list order, so a name's position matches the value SchemeInList uses.
    /// </summary>
    public IEnumerable<string> SchemeNames()
    {
        foreach (IScheme scheme in schemes)
        {
            yield return scheme.Name;
        }
    }

    public int SchemeInList
    {
        get
        {
            // Matches by Name rather than by identity, so any CustomScheme resolves to slot 0;
            // FindIndex returns -1 when no name matches.
            return schemes.FindIndex(x => x.Name == currentSetup[CurrentPeripheral].Name);
        }

        set
        {
            // Assigning the current position neither rebinds nor saves.
            if (value != SchemeInList)
            {
                if (customSetup == null) { customSetup = new Dictionary<Peripheral, IScheme>(DefaultSetup()); }
                currentSetup = customSetup;

                // Calc.MOD reduces value against the list length before it is used as an index.
                int index = Calc.MOD(value, schemes.Count);

                currentSetup[CurrentPeripheral] = schemes[index];
                // Binds the chosen scheme into the base channels, then refreshes the menu bindings
                // and saves, in the same order as CustomBind.
                currentSetup[CurrentPeripheral].Bind(buttons, axes);

                MenuInputManager.Instance.Subtract<RootInputManager.BinaryBinding>(AllBindings(), true);
                MenuInputManager.Instance.Add(false, axes[Axis.X].negative, axes[Axis.X].positive, axes[Axis.Y].negative, axes[Axis.Y].positive);

                SaveScheme();

                // Afterwards every PeripheralToggle in the active scene is told to Detect the
                // DisplayPeripheral; toggles in other loaded scenes are skipped.
                foreach (PeripheralToggle toggle in UnityEngine.Object.FindObjectsOfType<PeripheralToggle>())
                {
                    if (toggle.gameObject.scene == UnityEngine.SceneManagement.SceneManager.GetActiveScene())
                    {
                        toggle.Detect(DisplayPeripheral);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Recursive overlap test: Unbound overlaps nothing, and a MultiBinaryBinding overlaps if any
    /// member does. The arguments are swapped so the multi side is always unpacked first, and plain
    /// bindings compare by Name. For example, Multi(RT, RB) against RB checks Intersects(RB, RT),
    /// which is false, then Intersects(RB, RB), which is true by Name.
    /// </summary>
    private bool Intersects(RootInputManager.BinaryBinding a, RootInputManager.BinaryBinding b)
    {
        if (a is RootInputManager.Unbound || b is RootInputManager.Unbound)
        {
            return false;
        }
        else if (a is RootInputManager.MultiBinaryBinding)
        {
            return (a as RootInputManager.MultiBinaryBinding).Bindings.Any(x => Intersects(b, x));
        }
        else if (b is RootInputManager.MultiBinaryBinding)
        {
            return Intersects(b, a);
        }
        else
        {
            return a.Name == b.Name;
        }
    }

    /// <summary>
    /// index is the list position, customScheme holds the slot-0 contents, and savedSetup holds
    /// each peripheral's list position; a null or empty savedSetup makes LoadScheme use index
    /// instead.
    /// </summary>
    [Serializable]
    private struct SavedControlScheme : ValviRio.KingsBird.Save.ISave
    {
        public int index;
        public CustomScheme customScheme;
        public Dictionary<Peripheral, int> savedSetup;
    }

    /// <summary>
    /// Resets the base input state first, then reapplies the saved bindings on top of it.
    /// </summary>
    public void Restart()
    {
        InputRestart();
        LoadScheme();
    }

    /// <summary>
    /// The base start runs before loading, so saved bindings are applied after the base class's own
    /// setup.
    /// </summary>
    protected override void InputStart()
    {
        base.InputStart();
        LoadScheme();
    }

    /// <summary>
    /// Forwards the IGameplayObject update callbacks to the matching base input loops.
    /// </summary>
    public void OnUpdate()
    {
        InputUpdate();
    }
    public void OnFixedUpdate()
    {
        InputFixedUpdate();
    }
    public void OnLateUpdate()
    {
        InputLateUpdate();
    }

    /// <summary>
    /// Conversions between the enums and their underlying integers, consistent with the comparers'
    /// hashes; for example, ToKey(2) gives Cloak and ToInt(Axis.Dash) gives 2.
    /// </summary>
    protected override int ToInt(Key key)
    {
        return (int)key;
    }
    protected override int ToInt(Axis axis)
    {
        return (int)axis;
    }

    protected override Key ToKey(int key)
    {
        return (Key)key;
    }
    protected override Axis ToAxis(int axis)
    {
        return (Axis)axis;
    }
}

/*
 * Maps menu input (four buttons and two axes) onto keyboard and gamepad bindings for one shared
 * instance, with the per-frame work done by BaseInputManager through Unity's Update, FixedUpdate
 * and LateUpdate. DefaultSetup gives each peripheral a scheme whose Bind rebinds the shared
 * buttons and axes channel dictionaries. Subtract and Add copy the live bindings into a
 * CustomScheme and edit that copy. They then store it as the current peripheral's scheme and bind
 * it, optionally restoring the defaults first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuInputManager : BaseInputManager<MenuInputManager.Key, MenuInputManager.Axis, MenuInputManager.KeyComparer, MenuInputManager.AxisComparer> {

	private static MenuInputManager instance;

	public static MenuInputManager Instance {
		get {
			// Unity's overloaded == also reports a destroyed component as null, so the lookup runs
			// again after the cached instance is destroyed.
			if (instance == null) {
				instance = DDObjectChecker.CheckDDOL().GetComponent<MenuInputManager>();
			}
			return instance;
		}
	}

	public enum Key : int {
		Confirm, Pause, Cancel, Leaderboard
	}

	public enum Axis : int { X, Y }

	/// <summary>
	/// Equality and hashing go through the enum's integer value; the base class takes these structs
	/// as generic arguments.
	/// </summary>
	public struct KeyComparer : IEqualityComparer<Key> {
		public bool Equals (Key a, Key b) { return a == b; }
		public int GetHashCode (Key key) { return (int)key; }
	}

	public struct AxisComparer : IEqualityComparer<Axis> {
		public bool Equals (Axis a, Axis b) { return a == b; }
		public int GetHashCode (Axis axis) { return (int)axis; }
	}

	/// <summary>
	/// Plain casts, so the integers follow declaration order: Confirm 0 through Leaderboard 3, X 0
	/// and Y 1; ToKey(4) returns an undefined Key rather than failing.
	/// </summary>
	protected override int ToInt (Key key) { return (int)key; }
	protected override int ToInt (Axis axis) { return (int)axis; }
	protected override Key ToKey (int key) { return (Key)key; }
	protected override Axis ToAxis (int axis) { return (Axis)axis; }

	/// <summary>
	/// Subtract only removes a binding when it intersects this set of Z, X and Space.
	/// </summary>
	private readonly RootInputManager.MultiBinaryBinding overridable = new RootInputManager.MultiBinaryBinding(
		new RootInputManager.KeyboardKey(KeyCode.Z), new RootInputManager.KeyboardKey(KeyCode.X), new RootInputManager.KeyboardKey(KeyCode.Space));

	/// <summary>
	/// Builds a new dictionary on each call, so a reset discards every custom scheme; XBox and PS4
	/// share the combined scheme.
	/// </summary>
	protected override Dictionary<Peripheral, IScheme> DefaultSetup () {
		var map = new Dictionary<Peripheral, IScheme>();
		map.Add(Peripheral.Keyboard, new DefaultKeyboard());
		map.Add(Peripheral.XBox, new DefaultCombined());
		map.Add(Peripheral.PS4, new DefaultCombined());
		return map;
	}

	/// <summary>
	/// Keyboard and gamepad inputs are bound side by side, so either device drives each channel.
	/// </summary>
	private struct DefaultCombined : IScheme {
		public string Name { get { return "Default Combined"; } }
		public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes) {
			buttons[Key.Confirm].Rebind(
				new RootInputManager.MultiBinaryBinding(
					new RootInputManager.KeyboardKey(KeyCode.Z),
					new RootInputManager.KeyboardKey(KeyCode.X),
					new RootInputManager.KeyboardKey(KeyCode.C),
					new RootInputManager.KeyboardKey(KeyCode.Space),
					new RootInputManager.KeyboardKey(KeyCode.Return),
					new RootInputManager.GamepadKey(GPButtons.X),
					new RootInputManager.GamepadKey(GPButtons.A)
				));
			buttons[Key.Pause].Rebind( new RootInputManager.MultiBinaryBinding(
				new RootInputManager.KeyboardKey(KeyCode.Escape),
				new RootInputManager.GamepadKey(GPButtons.Start)
				));
			buttons[Key.Cancel].Rebind(new RootInputManager.MultiBinaryBinding(
				new RootInputManager.KeyboardKey(KeyCode.Backspace),
				new RootInputManager.GamepadKey(GPButtons.B)
				));
			buttons[Key.Leaderboard].Rebind(new RootInputManager.MultiBinaryBinding(
				new RootInputManager.KeyboardKey(KeyCode.Tab),
				new RootInputManager.GamepadKey(GPButtons.Y)
				));

			// Rebind takes the negative side first: left arrow, stick and D-pad pushed left.
			axes[Axis.X].Rebind(
				new RootInputManager.MultiBinaryBinding(
					new RootInputManager.KeyboardKey(KeyCode.LeftArrow),
					new RootInputManager.GPAxisKey(GPAxis.LSx, false),
					new RootInputManager.GPAxisKey(GPAxis.Dx, false)
					),
				new RootInputManager.MultiBinaryBinding(
					new RootInputManager.KeyboardKey(KeyCode.RightArrow),
					new RootInputManager.GPAxisKey(GPAxis.LSx, true),
					new RootInputManager.GPAxisKey(GPAxis.Dx, true)
					));
			// Down is negative, but the stick's positive LSy reading is listed as down while the
			// D-pad's positive Dy reading is up, so the two report opposite signs.
			axes[Axis.Y].Rebind(
				new RootInputManager.MultiBinaryBinding(
					new RootInputManager.KeyboardKey(KeyCode.DownArrow),
					new RootInputManager.GPAxisKey(GPAxis.LSy, true),
					new RootInputManager.GPAxisKey(GPAxis.Dy, false)
					),
				new RootInputManager.MultiBinaryBinding(
					new RootInputManager.KeyboardKey(KeyCode.UpArrow),
					new RootInputManager.GPAxisKey(GPAxis.LSy, false),
					new RootInputManager.GPAxisKey(GPAxis.Dy, true)
					));
		}
	}

	private struct DefaultKeyboard : IScheme {
		public string Name { get { return "Default Keyboard"; } }
		public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes) {
			buttons[Key.Confirm].Rebind(new RootInputManager.MultiBinaryBinding(
				new RootInputManager.KeyboardKey(KeyCode.Z),
				new RootInputManager.KeyboardKey(KeyCode.X),
				new RootInputManager.KeyboardKey(KeyCode.C),
				new RootInputManager.KeyboardKey(KeyCode.Space),
				new RootInputManager.KeyboardKey(KeyCode.Return)
				));
			// Single keys are bound directly, without a MultiBinaryBinding wrapper.
			buttons[Key.Pause].Rebind(new RootInputManager.KeyboardKey(KeyCode.Escape));
			buttons[Key.Cancel].Rebind(new RootInputManager.KeyboardKey(KeyCode.Backspace));
			buttons[Key.Leaderboard].Rebind(new RootInputManager.KeyboardKey(KeyCode.Tab));

			axes[Axis.X].Rebind(
				new RootInputManager.KeyboardKey(KeyCode.LeftArrow),
				new RootInputManager.KeyboardKey(KeyCode.RightArrow)
				);
			axes[Axis.Y].Rebind(
				new RootInputManager.KeyboardKey(KeyCode.DownArrow),
				new RootInputManager.KeyboardKey(KeyCode.UpArrow)
				);
		}
	}

	/// <summary>
	/// Same buttons and axis signs as the combined scheme, minus the keyboard keys.
	/// </summary>
	private struct DefaultGamepad : IScheme {
		public string Name { get { return "Default Gamepad"; } }
		public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes) {
			buttons[Key.Confirm].Rebind(new RootInputManager.MultiBinaryBinding(
				new RootInputManager.GamepadKey(GPButtons.X),
				new RootInputManager.GamepadKey(GPButtons.A)
				));
			buttons[Key.Pause].Rebind(new RootInputManager.GamepadKey(GPButtons.Start));
			buttons[Key.Cancel].Rebind(new RootInputManager.GamepadKey(GPButtons.B));
			buttons[Key.Leaderboard].Rebind(new RootInputManager.GamepadKey(GPButtons.Y));

			axes[Axis.X].Rebind(
				new RootInputManager.MultiBinaryBinding(
					new RootInputManager.GPAxisKey(GPAxis.LSx, false),
					new RootInputManager.GPAxisKey(GPAxis.Dx, false)
					),
				new RootInputManager.MultiBinaryBinding(
					new RootInputManager.GPAxisKey(GPAxis.LSx, true),
					new RootInputManager.GPAxisKey(GPAxis.Dx, true)
					));
			axes[Axis.Y].Rebind(
				new RootInputManager.MultiBinaryBinding(
					new RootInputManager.GPAxisKey(GPAxis.LSy, true),
					new RootInputManager.GPAxisKey(GPAxis.Dy, false)
					),
				new RootInputManager.MultiBinaryBinding(
					new RootInputManager.GPAxisKey(GPAxis.LSy, false),
					new RootInputManager.GPAxisKey(GPAxis.Dy, true)
					));
		}
	}

	/// <summary>
	/// Bind indexes every Key and Axis value, so each dictionary needs an entry for all of them or
	/// the indexer throws KeyNotFoundException.
	/// </summary>
	private struct CustomScheme : IScheme {

		public Dictionary<Key, RootInputManager.BinaryBinding> buttonBindings;
		public Dictionary<Axis, RootInputManager.BinaryBinding> axisNegative;
		public Dictionary<Axis, RootInputManager.BinaryBinding> axisPositive;

		public string Name { get { return "Custom"; } }
		public void Bind(Dictionary<Key, ButtonChannel> buttons, Dictionary<Axis, AxisChannel> axes) {
			foreach (var k in Utils.EnumEnumerable<Key>()) {
				buttons[k].Rebind(buttonBindings[k]);
			}
			foreach (var k in Utils.EnumEnumerable<Axis>()) {
				axes[k].Rebind(axisNegative[k], axisPositive[k]);
			}
		}
	}

	void Update () {
		InputUpdate();
	}

	void FixedUpdate () {
		InputFixedUpdate();
	}

	void LateUpdate () {
		InputLateUpdate();
	}

	/// <summary>
	/// Runs a fixed-step pass first, then catches every key and both axes.
	/// </summary>
	public void ClearInputs () {
		InputFixedUpdate();
		foreach (var k in Utils.EnumEnumerable<Key>()) {
			Catch(k, true);
		}
		foreach (var k in Utils.EnumEnumerable<Axis>()) {
			Catch(k, true);
		}
	}

	/// <summary>
	/// Any reset is applied before the type check, so a reset still takes effect when the sequence
	/// is rejected.
	/// </summary>
	public void Subtract <T> (IEnumerable<T> enumeration, bool reset) {
		if (reset) {
			currentSetup = DefaultSetup();
			currentSetup[CurrentPeripheral].Bind(buttons, axes);
		}
		// Succeeds only when the runtime sequence is an IEnumerable of BinaryBinding, or of a
		// derived reference type through covariance; otherwise the method returns with bindings
		// unchanged apart from any reset.
		var bindings = enumeration as IEnumerable<RootInputManager.BinaryBinding>;
		if (bindings == null) return;
		// Where is lazy, so Intersects is evaluated during the loop below, against the overridable
		// set of Z, X and Space.
		bindings = bindings.Where((x) => { return x.Intersects(overridable); });
		var cs = new CustomScheme();
		// Snapshots the live channel bindings so that anything not subtracted carries over; the
		// explicit casts throw InvalidCastException if a channel holds some other type.
		cs.buttonBindings = buttons.ToDictionary(x => x.Key, x => (RootInputManager.BinaryBinding)x.Value.binding);
		cs.axisNegative = axes.ToDictionary(x => x.Key, x => (RootInputManager.BinaryBinding)x.Value.negative);
		cs.axisPositive = axes.ToDictionary(x => x.Key, x => (RootInputManager.BinaryBinding)x.Value.positive);
		// Each surviving binding is removed from every button and from both sides of every axis.
		foreach (var b in bindings) {
			foreach (var k in Utils.EnumEnumerable<Key>()) {
				cs.buttonBindings[k] = RootInputManager.Subtract(cs.buttonBindings[k], b);
			}
			foreach (var k in Utils.EnumEnumerable<Axis>()) {
				cs.axisNegative[k] = RootInputManager.Subtract(cs.axisNegative[k], b);
				cs.axisPositive[k] = RootInputManager.Subtract(cs.axisPositive[k], b);
			}
		}
		// Replaces or adds the current peripheral's entry, then rebinds the channels from it.
		currentSetup[CurrentPeripheral] = cs;
		currentSetup[CurrentPeripheral].Bind(buttons, axes);
	}

	public void Add (bool reset, object xNeg, object xPos, object yNeg, object yPos) {
		var xn = xNeg as RootInputManager.BinaryBinding;
		var xp = xPos as RootInputManager.BinaryBinding;
		var yn = yNeg as RootInputManager.BinaryBinding;
		var yp = yPos as RootInputManager.BinaryBinding;
		// Unlike Subtract, a null or mistyped argument returns before any reset, leaving the setup
		// untouched.
		if (xn == null || xp == null || yn == null || yp == null) return;
		if (reset) {
			currentSetup = DefaultSetup();
			currentSetup[CurrentPeripheral].Bind(buttons, axes);
		}
		var cs = new CustomScheme();
		// Buttons are copied over unchanged; only the four axis sides receive additions.
		cs.buttonBindings = buttons.ToDictionary(x => x.Key, x => (RootInputManager.BinaryBinding)x.Value.binding);
		cs.axisNegative = axes.ToDictionary(x => x.Key, x => (RootInputManager.BinaryBinding)x.Value.negative);
		cs.axisPositive = axes.ToDictionary(x => x.Key, x => (RootInputManager.BinaryBinding)x.Value.positive);
		// Each side becomes a MultiBinaryBinding of its old binding plus the new one, so repeated
		// calls without reset nest ever deeper wrappers.
		cs.axisNegative[Axis.X] = new RootInputManager.MultiBinaryBinding(cs.axisNegative[Axis.X], xn);
		cs.axisPositive[Axis.X] = new RootInputManager.MultiBinaryBinding(cs.axisPositive[Axis.X], xp);
		cs.axisNegative[Axis.Y] = new RootInputManager.MultiBinaryBinding(cs.axisNegative[Axis.Y], yn);
		cs.axisPositive[Axis.Y] = new RootInputManager.MultiBinaryBinding(cs.axisPositive[Axis.Y], yp);
		currentSetup[CurrentPeripheral] = cs;
		currentSetup[CurrentPeripheral].Bind(buttons, axes);
	}
}

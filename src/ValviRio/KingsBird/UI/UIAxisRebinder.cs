/*
 * Rebinds one input axis from the controls menu in two passes, first with positive false and then
 * with positive true. Once StartRebind(true) arms it, Update locks the menu input and then polls
 * each frame for a key, then a gamepad button, then a gamepad axis. It passes the first hit to the
 * parent ControlsMenu's CustomBind. Next moves from the first pass to the second, then ends the
 * rebind by unlocking input and turning the Toggle off.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ValviRio.KingsBird.UI;
namespace ValviRio.KingsBird.UI {
	public class UIAxisRebinder : MonoBehaviour {
		public InputManager.Axis axis;
		MenuInputManager _menuInput;
		MenuInputManager MenuInput {
			get {
				return (_menuInput ?? (_menuInput = MenuInputManager.Instance));
			}
		}
		InputManager _input;
		InputManager GameInput {
			get {
				return (_input != null ? _input : (_input = MasterController.GetInput ()));
			}
		}
		string KeyName {
			set {
				transform.Find ("Key").GetComponent<Text> ().text = value;
			}
		}
		void Start() {
			KeyName = GameInput.AxisBindingName (axis, false) + " / " + GameInput.AxisBindingName (axis, true);
			menu = GetComponentInParent<ControlsMenu> ();
		}
		ControlsMenu menu;
		bool positive;
		public void StartRebind(bool toggle) {
			if (toggle) {
				isBinding = true;
			}
		}

		public void UpdateName() {
			KeyName = GameInput.AxisBindingName (axis, false) + " / " + GameInput.AxisBindingName (axis, true);
		}

		void Next() {
			if (!positive) {
				// The placeholder after the separator marks the second half as the one now
				// awaiting input.
				KeyName = GameInput.AxisBindingName (axis, false) + " / _";
				positive = true;
				MenuInputManager.Instance.ClearInputs ();
			} else {
				KeyName = GameInput.AxisBindingName (axis, false) + " / " + GameInput.AxisBindingName (axis, true);
				isBinding = false;
				MenuInput.Locked = false;
				GetComponent<Toggle>().isOn = false;
				MenuInputManager.Instance.ClearInputs();
			}
		}

		bool TryKey(KeyCode? code) {
			// A disallowed key still advances the step, but calls CustomBind without a code.
			if (code != null && code != KeyCode.None) {
				if (!UIRebinder.disallowed.Contains((KeyCode)code))
					menu.CustomBind (axis, positive, code);
				else
					menu.CustomBind (axis, positive);
				Next ();
				return true;
			}
			return false;
		}
		bool TryButton(GPButtons? button) {
			if (button != null) {
				if (!UIRebinder.disallowedButtons.Contains ((GPButtons)button))
					menu.CustomBind (axis, positive, null, button);
				else
					menu.CustomBind (axis, positive);
				Next ();
				return true;
			}
			return false;
		}
		bool TryAxis(Tuple<GPAxis?, bool> tuple) {
			if (tuple.a != null) {
				menu.CustomBind (axis, positive, null, null, tuple.a, tuple.b);
				Next ();
				return true;
			}
			return false;
		}

		bool isBinding = false;
		void Update() {
			if (isBinding) { 
				// The first frame of a rebind only locks and shows the placeholder; polling starts
				// on the next frame.
				if (!MenuInput.Locked) {
					MenuInput.Locked = true;
					positive = false;
					KeyName = "_ / " + GameInput.AxisBindingName (axis, true);
				}
				else if (MenuInput.Locked) {
					if (!TryKey (UIRebinder.GetAnyKey ()) && !TryButton (UIRebinder.GetAnyButton ())) {
						TryAxis (UIRebinder.GetAnyAxis ());
					}
				}
			}
		}
	}
}

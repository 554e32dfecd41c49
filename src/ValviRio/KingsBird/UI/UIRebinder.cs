/*
 * Rebinds one InputManager key from the controls menu and supplies the static input-polling
 * helpers that UIAxisRebinder also uses. After StartRebind(true), Update locks the menu input and
 * shows "_". It then checks a keyboard or mouse key, a gamepad button and a gamepad axis in that
 * order, and hands the first one found to the parent ControlsMenu's CustomBind. Return restores
 * the label, unlocks input and switches the Toggle off.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
namespace ValviRio.KingsBird.UI {
	public class UIRebinder : MonoBehaviour {
		public InputManager.Key key;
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
				string newText = value;
				Text indicator = transform.Find ("Key").GetComponent<Text> ();
				// This is the height of the text shown before this change. The new text loses one
				// character at a time, with "..." appended, until it is no taller; for example, a
				// name that wraps to a second line is cut until its "..." form fits the old
				// height.
				float preferredHeight = indicator.preferredHeight;
				indicator.text = newText;
				while (indicator.preferredHeight > preferredHeight) {
					newText = newText.Remove(newText.Length - 1);
					indicator.text = newText + "...";
				}
			}
		}
		void Start() {
			KeyName = GameInput.KeyBindingName (key);
			menu = GetComponentInParent<ControlsMenu> ();
		}
		ControlsMenu menu;
		public void StartRebind(bool toggle) {
			if (toggle) {
				isBinding = true;
			}
		}

		void Return() {
			KeyName = GameInput.KeyBindingName (key);
			isBinding = false;
			MenuInput.Locked = false;
			GetComponent<Toggle>().isOn = false;
			MenuInputManager.Instance.ClearInputs();
		}

		public void UpdateName() {
			KeyName = GameInput.KeyBindingName (key);
		}

		/// <summary>
		/// Escape and Space are never bound as codes; pressing one calls CustomBind with only the
		/// key.
		/// </summary>
		public static readonly KeyCode[] disallowed = { 
			KeyCode.Escape,
			KeyCode.Space
		};
		public static readonly GPButtons[] disallowedButtons = { 
		};
		public static KeyCode? GetAnyKey() {
			foreach (KeyCode vk in System.Enum.GetValues(typeof(KeyCode)))
			{
				// Names containing "Joystick" are skipped, so gamepad input comes only through
				// GetAnyButton and GetAnyAxis. Mouse buttons count on release and every other key
				// on press, and the first match in enum order wins.
				if (!vk.ToString().Contains("Joystick") 
				    && (mouseCodes.Contains(vk) ? Input.GetKeyUp(vk) : Input.GetKeyDown(vk))) {
					return vk;
				}
			}
			return null;
		}
		public static GPButtons? GetAnyButton() {
			foreach (GPButtons button in System.Enum.GetValues(typeof(GPButtons)))
			{
				if ((int)button < 12 && GamepadManager.GetTrigger(button, true)) {
					return button;
				}
			}
			return null;
		}
		public static Tuple<GPAxis?, bool> GetAnyAxis() {
			foreach (GPAxis axis in System.Enum.GetValues(typeof(GPAxis)))
			{
				if ((int)axis < 6) {
					if (GamepadManager.GetTrigger(axis, false, true)) {
						return new Tuple<GPAxis?, bool>(axis, false);
					}
					// false is tried before true, and the tuple's second item records which one
					// fired; a null first item means no axis registered.
					if (GamepadManager.GetTrigger(axis, true, true)) {
						return new Tuple<GPAxis?, bool>(axis, true);
					}
				}
			}
			return new Tuple<GPAxis?, bool>(null, false);
		}
		public static readonly KeyCode[] mouseCodes = {
			KeyCode.Mouse0,
			KeyCode.Mouse1,
			KeyCode.Mouse2,
			KeyCode.Mouse3,
			KeyCode.Mouse4,
			KeyCode.Mouse5,
			KeyCode.Mouse6
		};

		bool isBinding = false;
		void Update() {
			if (isBinding) { 
				if (!MenuInput.Locked) {
					MenuInput.Locked = true;
					KeyName = "_";
				}
				else if (MenuInput.Locked) {

					KeyCode? code = GetAnyKey ();
					if (code != null && code != KeyCode.None) {
						if (!disallowed.Contains ((KeyCode)code))
							menu.CustomBind (key, code);
						else
							menu.CustomBind (key);
						Return ();
						return;
					} 
					else {
						GPButtons? button = GetAnyButton ();
						if (button != null) {
							if (!disallowedButtons.Contains ((GPButtons)button))
								menu.CustomBind (key, null, button);
							else
								menu.CustomBind (key);
							Return ();
							return;
						}
						else {
							Tuple<GPAxis?, bool> axis = GetAnyAxis ();
							if (axis.a != null) {
								menu.CustomBind (key, null, null, axis.a, axis.b);
								Return ();
								return;
							}
						}
					}
				}
			}
		}
	}
}

/*
 * Menu entry that runs its UnityEvent list in order on submit and takes the EventSystem selection
 * when the pointer enters it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.Events;

public class UIMenuItem : MonoBehaviour, ISubmitHandler, IPointerEnterHandler {
	public List<UnityEvent> callbacks;

	void Awake() {
		// Adds one only if missing, so an existing Button or Toggle is kept.
		if (gameObject.GetComponent<Selectable> () == null) {
			gameObject.AddComponent<Selectable> ();
		}
	}

	public virtual void OnSubmit(BaseEventData evt) {
		RunCallbacks ();
	}

	protected void RunCallbacks() {
		callbacks.ForEach ((handler) => {
			handler.Invoke ();
		});
	}

	public void OnPointerEnter(PointerEventData evt) {
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject (gameObject);
	}
}

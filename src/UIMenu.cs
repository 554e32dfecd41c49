/*
 * Keeps the EventSystem selection inside this menu and eases highlight rectangles onto the
 * selected item. Each Update selects the first child Selectable when nothing active is selected.
 * When the selection changes, it fires IUIMenuOnDeselect on the old object and IUIMenuOnSelect on
 * the new one, and caches the new object's IUIMenuWhileSelectedUpdate components for a per-frame
 * OnUpdate. It then moves the highlights.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using ValviRio.KingsBird.UI.Interfaces;

public class UIMenu : MonoBehaviour {
	public RectTransform[] highlightPrefabs;
	public float moveSpeed = 5f;
	public float minHighlightWidth = 174.1f;
	public float maxHighlightWidth = 500f;
	public float multiplier = 1.25f;
	public GameObject SelectedObject {
		get {
			return UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
		}
		set {
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject (value);
		}
	}
	public RectTransform SelectedRect {
		get {
			if (SelectedObject != null)
				return SelectedObject.GetComponent<RectTransform> ();
			else
				return null;
		}
	}

	public void SetSelection(GameObject target) {
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject (target);
	}
	// Selects the first child item if the current selection is empty
	public void SetSelectionIfNeeded() {
		if (UnityEngine.EventSystems.EventSystem.current != null) {
			// A selection on an object that is inactive in the hierarchy counts as empty too.
			if (!(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.activeInHierarchy)) {
				SelectFirstItem();
			}
		}
	}
	void SelectFirstItem() {
		Selectable target = GetComponentInChildren<Selectable> ();
		if (target == null) {
			return;
		}
		SelectedObject = target.gameObject;
		SnapHighlightsToPosition ();
	}

	public void SnapHighlightsToPosition () {
		if (SelectedRect == null) {
			return;
		}
		Vector2 pos = DestinationPos;
		foreach (RectTransform highlight in highlightPrefabs) {
			// Placed directly with no easing, so a newly picked first item has the highlights on
			// it at once.
			highlight.position = pos;
			highlight.sizeDelta = DestinationSize(highlight);
		}
	}

	public void MoveHighlightPositions () {
		// With nothing selected the highlights stay where they are.
		if (SelectedRect == null) {
			return;
		}
		// Lerp clamps its factor to 0..1, so each frame closes that share of the remaining gap: at
		// 60 fps and moveSpeed 5 that is about 0.083, roughly 8% per frame, unaffected by
		// Time.timeScale.
		float deltaTime = Time.unscaledDeltaTime * moveSpeed;
		Vector2 pos = DestinationPos;
		foreach (RectTransform highlight in highlightPrefabs) {
			highlight.position = Vector3.Lerp(highlight.position, pos, deltaTime);
			highlight.sizeDelta = Vector2.Lerp(highlight.rect.size, DestinationSize(highlight), deltaTime);
		}
	}

	void SetRectSize (ref RectTransform rect, Vector2 size) {
		rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
		rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
	}

	GameObject LastSelectedObject;

	void SelectionChangedThisFrame(System.Action OnChange) {
		if (LastSelectedObject != SelectedObject) {
			OnChange ();
			// Stored after OnChange runs, so the callback still sees the previous selection in
			// LastSelectedObject.
			LastSelectedObject = SelectedObject;
		}
	}
	void UpdateInterfaces<T>(GameObject target, System.Action<T> action) {
		if (target == null) {
			return;
		}
		T[] components = target.GetComponents<T> ();
		for (int i = 0; i < components.Length; ++i) {
			action (components [i]);
		}
	}

	public Vector2 DestinationPos {
		get {
			return SelectedRect.TransformPoint(SelectedRect.rect.center);
		}
	}
	public Vector2 DestinationSize(RectTransform rect) {
		return new Vector2(DestinationWidth, rect.rect.height);
	}
	public float DestinationWidth {
		get {
			// The width is the item's preferred width times multiplier plus minHighlightWidth,
			// capped at maxHighlightWidth: a preferred width of 100 gives 100 × 1.25 + 174.1 =
			// 299.1, while 300 gives 549.1, which is capped to 500.
			return Mathf.Min( maxHighlightWidth, ((LayoutUtility.GetPreferredWidth(SelectedRect) * multiplier + minHighlightWidth) ) );
		}
	}

	void Start () {
		SetSelectionIfNeeded ();
	}

	void Update () {
		SetSelectionIfNeeded ();

		// LastSelectedObject starts null, so the first selection fires this too.
		SelectionChangedThisFrame (() => {
			UpdateInterfaces<IUIMenuOnDeselect>(LastSelectedObject, (a) => { a.OnDeselect(this); });
			UpdateInterfaces<IUIMenuOnSelect>(SelectedObject, (a) => { a.OnSelect(this); });
			// With nothing selected there is nothing to update while selected.
			ActiveInterfaces = SelectedObject != null ? SelectedObject.GetComponents<IUIMenuWhileSelectedUpdate>() : null;
		});

		MoveHighlightPositions ();

		if (ActiveInterfaces != null && ActiveInterfaces.Count > 0) {
			foreach (IUIMenuWhileSelectedUpdate a in ActiveInterfaces) {
				a.OnUpdate (this);
			}
		}
	}

	private IList<IUIMenuWhileSelectedUpdate> ActiveInterfaces;
}

/*
 * Base for editor components that map input events to handlers. Subclasses register handlers in
 * PopulateEvents, which ProcessInputs calls when the table is empty; then every handler whose key
 * matches the current GUI event runs. DepopulateEvents empties the table, so the next
 * ProcessInputs call fills it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public abstract class GameEditor : MonoBehaviour {
	public abstract void OverrideLeftClick();
	/// <summary>
	/// Struct keys compare field by field, so the same type, details and modifiers share one entry.
	/// </summary>
	protected Dictionary<EditorEvent, Action> dict = new Dictionary<EditorEvent, Action>();
	public abstract void PopulateEvents();
	protected struct EditorEvent {
		public EventType type;
		public int details;
		/// <summary>
		/// A null modifier, as the two-argument constructor leaves it, means any modifiers match.
		/// </summary>
		public EventModifiers? modifiers;
		public EditorEvent(EventType type, int details) {
			this.type = type;
			this.details = details;
			modifiers = null;
		}
		public EditorEvent(EventType type, KeyCode key) : this(type, (int)key) { }
		public EditorEvent(EventType type, int details, EventModifiers? modifiers) {
			this.type = type;
			this.details = details;
			this.modifiers = modifiers;
		}
	}
	public abstract void Step(Coord newmouse, Camera newcamera);
	protected void EndAnyTool<T>(ref T tool) where T : EditorTool {
		if(tool != null) tool = null;
	}
	public abstract class EditorTool {
		public virtual bool DrawGizmos(Vector2 offset) {
			return true;
		}

		public virtual bool Step() {
			return true;
		}

		/// <summary>
		/// Matches the exact runtime type only, so a subclass of a listed type is not stepped;
		/// returns false when nothing matches.
		/// </summary>
		public bool Step(params Type[] types) {
			foreach(var i in types) {
				if(i == GetType()) {
					return Step();
				}
			}
			return false;
		}

		public bool Step<T>() where T : EditorTool {
			if(typeof(T) == GetType()) {
				return Step();
			}
			return false;
		}

	}
	/// <summary>
	/// Key events check the key code and mouse events check the button, both through details; other
	/// event types match on type and modifiers alone.
	/// </summary>
	static bool MatchEvent(Event a, EditorEvent b) {
		return a.type == b.type &&
			(!b.modifiers.HasValue || a.modifiers == b.modifiers.Value) &&
			(!a.isKey || a.keyCode == (KeyCode)b.details) &&
			(!a.isMouse || a.button == b.details);
	}
	protected void AddEvent(EditorEvent ev, Action editorEvent) {
		// A second handler for an equal key is chained onto the existing delegate, so both run.
		if(!dict.ContainsKey(ev)) dict.Add(ev, editorEvent);
		else dict[ev] += editorEvent;
	}
	public void ProcessInputs() {
		if(dict.Count == 0) PopulateEvents();
		foreach(var x in dict) {
			if(MatchEvent(Event.current, x.Key)) {
				x.Value();
			}
		}
	}

	public void DepopulateEvents() {
		dict.Clear();
	}

	public static void DrawRotatedRectangle(Vector3 start, Vector3 end, float width, bool restoreMatrix = false) {
		var temp = Gizmos.matrix;
		// The unit cube is offset to span 0 to 1 on local x. Scaling x by the distance and turning
		// x toward end stretches it from start to end, and z scale 0 flattens it; the matrix stays
		// changed unless restoreMatrix is set.
		Gizmos.matrix = Matrix4x4.TRS(start,
									Quaternion.FromToRotation(Vector3.right, end - start),
									new Vector3(Vector3.Distance(start, end), width, 0));

		Gizmos.DrawCube(new Vector3(0.5f, 0, 0), new Vector3(1, 1, 1));
		if(restoreMatrix) Gizmos.matrix = temp;
	}

	public static void DrawCircle(Vector3 center, float radius, bool restoreMatrix = false) {
		var temp = Gizmos.matrix;
		// Zero z scale flattens the sphere into a disc.
		Gizmos.matrix = Matrix4x4.TRS(Vector3.zero,
									Quaternion.identity,
									new Vector3(1, 1, 0));

		Gizmos.DrawSphere(center, radius);
		if(restoreMatrix) Gizmos.matrix = temp;
	}

	public abstract void DrawGizmos();
	public abstract void EditorButtons();

	public abstract bool HasBounds();

	public abstract Bounds GetBounds();
}

/*
 * Implements a scene-view editor for drawing, snapping, selecting, copying and deleting line
 * vectors on the current layer, with gizmo previews. PopulateEvents maps mouse and key events to
 * handlers that swap the active VectorTool through StartTool, and each click calls that tool's
 * Step. Step stores the mouse in layer-local coordinates, and every draw adds the layer's parallax
 * offset back. DrawGizmos runs each redraw: it turns Shift and Ctrl changes into tool switches,
 * lets the tool draw its preview, and, if the tool returns true, draws the grid, the layers'
 * vectors and the selection. Selection, copy mode and reverse-add state are static, so they are
 * shared by every tool instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Vector;

public class VectorEditor : GameEditor {
	/// <summary>
	/// Fixed lattice that stored vectors are snapped to and checked against, unlike editorGridSize,
	/// which only sets mouse snapping.
	/// </summary>
	public const double GRID_SIZE = 16;
	/// <summary>
	/// Set while A is held; AddVectorTool.Step then adds each vector from the mouse point back to
	/// the pending point.
	/// </summary>
	private static bool reverseAdd;
	/// <summary>
	/// Camera from the latest Step call; stays null until Step has run, and GetScale and the grid
	/// drawing check for that.
	/// </summary>
	public static Camera scene;

	public static bool showHelp;
	public static bool showAllVectors;
	public static bool hideAllVectorAssets;
	public static bool testParallax;
	public static bool deleteBadVectors;

	/// <summary>
	/// Mouse position in the current layer's local space, with the parallax offset taken out by
	/// Step.
	/// </summary>
	[NonSerialized]
	public Coord mouse;

	private VectorTool tool;
	private bool shiftDown;
	private bool ctrlDown;
	/// <summary>
	/// Last hideAllVectorAssets value applied, so VectorAssetVisable runs only when the flag
	/// changes.
	/// </summary>
	private bool currentVisual;

	/// <summary>
	/// Start of the open chain that the last non-closing add extended; set by AddVectorTool.Add.
	/// </summary>
	public static Coord tail;

	/// <summary>
	/// Objects hidden by VectorAssetVisable, kept so they can be turned back on later.
	/// </summary>
	private List<GameObject> vectorAsssetsToShow = new List<GameObject>();

	public string GetToolName() {
		return tool == null ? "No tool" : tool.GetType().Name;
	}

	/// <summary>
	/// Ends the current tool first, so a pending point is not carried over as it is by StartTool.
	/// Types other than the four listed create no new tool.
	/// </summary>
	public void SetTool(Type newToolType) {
		EndAnyTool(ref tool);

		if (newToolType == typeof(FreeAddVector)) tool = new FreeAddVector().ConvertFrom(this);
		else if (newToolType == typeof(OpenAddVector)) tool = new OpenAddVector().ConvertFrom(this);
		else if (newToolType == typeof(SnapAddVector)) tool = new SnapAddVector().ConvertFrom(this);
		else if (newToolType == typeof(DeleteVector)) tool = new DeleteVector().ConvertFrom(this);
	}

	/// <summary>
	/// World units per screen pixel: the world width of the view divided by its pixel width. For
	/// example, 1280 units shown across 640 pixels gives 2. Used to keep markers the same on-screen
	/// size at any zoom.
	/// </summary>
	public static float GetScale() {
		if (scene == null) return 1;
		return (scene.ScreenToWorldPoint(new Vector3(scene.pixelWidth, 0)) - scene.ScreenToWorldPoint(new Vector3(0, 0))).x / scene.pixelWidth;
	}

	#region Tools
	public static double editorGridSize = 16;
	public static bool autoAddVectorAssets = true;

	public abstract class VectorTool : EditorTool {

		protected VectorEditor ed;

		protected VectorTool() { }

		/// <summary>
		/// Copies the owning editor from the previous tool; a null tool leaves ed unset.
		/// </summary>
		public virtual VectorTool ConvertFrom(VectorTool tool) {
			if(tool != null) {
				this.ed = tool.ed;
			}
			return this;
		}

		public VectorTool ConvertFrom(VectorEditor ed) {
			this.ed = ed;
			return this;
		}
	}

	class CopyVectors : VectorTool {
		public static bool cut = false;

		public CopyVectors() : base() {}

		/// <summary>
		/// Previews the paste. The mouse offset from the selection's reference point is rounded to
		/// editorGridSize, then each moved endpoint is snapped onto the GRID_SIZE lattice by
		/// subtracting its snap offset.
		/// </summary>
		public override bool DrawGizmos(Vector2 offset) {
			Vector2 diff = (ed.mouse - SelectVector.mouseSelect).Round(editorGridSize);

			foreach(Vector v in SelectVector.selectedVectors) {
				if(v.Exists && !v.IsPoint) {
					Vector2 start = v.Start + diff;
					Vector2 end = v.End + diff;

					start -= GetSnapOffset(start);
					end -= GetSnapOffset(end);

					Gizmos.DrawLine(start + offset, end + offset);
				}
			}
			return true;
		}

		/// <summary>
		/// Pastes a copy of the selection into the current layer, moved by the mouse offset from
		/// SelectVector.mouseSelect. Returns false when nothing is selected or no anchor is found.
		/// </summary>
		public override bool Step() {
			if (SelectVector.selectedVectors.Count == 0) {
				Debug.LogWarning("No selected vectors to copy");
				return false;
			}
			VectorManager man = LayerManager.CurrentLayer.vectors;
			Vector2 diff = ed.mouse - SelectVector.mouseSelect;

			Coord anchor = new Coord();
			bool foundAnchor = false;

			// Anchor is the Start of the first live non-point vector that has a head, or else the
			// End of the first that has a tail.
			foreach(Vector v in SelectVector.selectedVectors) {
				if(v.Exists && !v.IsPoint) {
					if(v.Head.Exists) { anchor = v.Start; foundAnchor = true; break; }
					if(v.Tail.Exists) { anchor = v.End; foundAnchor = true; break; }
				}
			}

			if(!foundAnchor) {
				Debug.LogWarning("error copying");
				return false;
			}

			// Moves the anchor, then removes its rounding remainder from diff so the anchor lands
			// on the editor grid. If (42,19) rounds to (48,16), extracDiff is (-6,3), and a diff
			// of (10,3) becomes (16,0).
			anchor = new Coord(anchor + diff);
			Coord rounded = anchor.Round(editorGridSize);
			Vector2 extracDiff = new Vector2((float)(anchor.x - rounded.x), (float)(anchor.y - rounded.y));
			diff -= extracDiff;

			// double snap
			foreach(Vector v in SelectVector.selectedVectors) {
				if(v.Exists && !v.IsPoint) {
					// Each endpoint is also rounded to GRID_SIZE, so the copies stay on the fixed
					// lattice even when editorGridSize differs.
					Coord start = new Coord(v.Start.x + diff.x, v.Start.y + diff.y).Round(GRID_SIZE);
					Coord end = new Coord(v.End.x + diff.x, v.End.y + diff.y).Round(GRID_SIZE);
					man.Add(start, end);
				}
			}

			// In cut mode the originals are removed from the manager they were selected in, which
			// can differ from the layer that received the copies.
			if(cut) {
				foreach (Vector v in SelectVector.selectedVectors) {
					if (v.Exists) {
						SelectVector.selectionVectorMan.Remove(v, false, true);
					}
				}
			}
			return true;
		}
	}

	public class SelectVector : VectorTool {
		private static Color SELECTION_COLOR = Color.magenta;
		private static Color RECTANGLE_COLOR = new Color(1, 1, 1, .55f);
		private const double CIRCLE_RADIUS = 32;

		/// <summary>
		/// Reference point for copy offsets: the average of the selected endpoints in rectangle
		/// mode, or the last click in circle mode.
		/// </summary>
		public static Coord mouseSelect;
		public static List<Vector> selectedVectors = new List<Vector>();
		public static bool rectangleMode = true;
		/// <summary>
		/// Manager the selection belongs to; when the current layer changes, Step clears the
		/// selection.
		/// </summary>
		public static VectorManager selectionVectorMan;

		public SelectVector() : base() { }
		private Coord? start;
		private Coord end;

		/// <summary>
		/// Drops the rectangle's anchor corner so the next drag starts a new box; EndTools calls
		/// this.
		/// </summary>
		public void End() {
			start = null;
		}

		public override bool DrawGizmos(Vector2 offset) {
			Gizmos.color = SELECTION_COLOR;
			Gizmos.DrawWireSphere((Vector2)ed.mouse + offset, (float)CIRCLE_RADIUS);

			if(rectangleMode && start.HasValue) {
				float sx = (float)start.Value.x;
				float sy = (float)start.Value.y;
				float ex = (float)end.x;
				float ey = (float)end.y;

				Vector3 center = new Vector3((sx + ex)/2, (sy + ey)/2);
				Vector3 size = new Vector3(Math.Abs(sx - ex), Math.Abs(sy - ey));
				Gizmos.color = RECTANGLE_COLOR;
				Gizmos.DrawCube(center + (Vector3)offset, size);
			}

			return true;
		}

		/// <summary>
		/// Rectangle mode keeps the first drag point as the fixed corner and replaces the selection
		/// with every vector inside the box. Circle mode adds the vector nearest the mouse within
		/// 32 units, once each. Always returns false.
		/// </summary>
		public override bool Step() {
			VectorManager vm = LayerManager.CurrentLayer.vectors;
			if(selectionVectorMan != vm) {
				selectedVectors.Clear();
				selectionVectorMan = vm;
			}
			Coord m = ed.mouse;
			if(rectangleMode) {
				start = start ?? m;
				end = m;
				List<Vector> result = vm.CollisionBoxAll(new Rectangle(start.Value, end));
				// The endpoint average is recomputed only when the hit count changes. A box
				// holding (0,0)-(32,0) and (32,0)-(32,32) gives an average of (24,8).
				if(result.Count != selectedVectors.Count) {
					double avgX = 0; double avgY = 0;
					foreach(Vector v in result) {
						avgX += v.X1;
						avgX += v.X2;
						avgY += v.Y1;
						avgY += v.Y2;
					}
					mouseSelect = new Coord(avgX/(result.Count * 2), avgY/(result.Count * 2));
				}
				selectedVectors = result;
			} else {
				Vector v = vm.CollisionCircle(m, CIRCLE_RADIUS);
				if(v.Exists && !selectedVectors.Contains(v)) {
					selectedVectors.Add(v);
					mouseSelect = m;
				}
			}
			return false;
		}

		public static void ClearSelected() {
			selectedVectors.Clear();
		}

		/// <summary>
		/// Thickens each selected line by drawing it three more times in each diagonal direction,
		/// offset by 1 to 3 units.
		/// </summary>
		public static void DrawSelected(Vector2 offset) {
			Gizmos.color = SELECTION_COLOR;
			foreach (Vector vector in selectedVectors) {
				bool selected = selectedVectors.Contains(vector);
				if (selected && vector.Exists && !vector.IsPoint) {
					for (int i = 1; i < 4; i++) {
						Gizmos.DrawLine(vector.Start + new Vector2(-1 * i, -1 * i) + offset, vector.End + new Vector2(-1 * i, -1 * i) + offset);
						Gizmos.DrawLine(vector.Start + new Vector2(-1 * i, 1 * i) + offset, vector.End + new Vector2(-1 * i, 1 * i) + offset);
						Gizmos.DrawLine(vector.Start + new Vector2(1 * i, -1 * i) + offset, vector.End + new Vector2(1 * i, -1 * i) + offset);
						Gizmos.DrawLine(vector.Start + new Vector2(1 * i, 1 * i) + offset, vector.End + new Vector2(1 * i, 1 * i) + offset);
					}
				}
			}
		}
	}

	abstract class AddVectorTool : VectorTool {
		/// <summary>
		/// First endpoint of the vector being drawn; null until the first click.
		/// </summary>
		protected Coord? point;
		protected abstract Coord NextPoint { get; }

		protected AddVectorTool() : base() { }

		/// <summary>
		/// When switching between add tools, the pending point is carried over so a line started in
		/// one tool can be finished in another.
		/// </summary>
		public override VectorTool ConvertFrom(VectorTool tool) {
			if(tool != null) {
				base.ConvertFrom(tool);
				if(tool.GetType().IsSubclassOf(typeof(AddVectorTool))) {
					this.point = ((AddVectorTool)tool).point == null ? null : ((AddVectorTool)tool).point;
				}
			}
			return this;
		}

		public override bool DrawGizmos(Vector2 offset) {
			if(point != null) {
				Coord next = NextPoint;
				Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
				Gizmos.DrawLine((Vector2)(point ?? Vector2.zero) + offset, next + offset);
				// A tick from the segment midpoint, built from a quarter of the segment and
				// Angle(90), marks the line's direction.
				Gizmos.DrawLine(Vector2.Lerp(point ?? Vector2.zero, next, 0.5f) + offset, Vector2.Lerp(point ?? Vector2.zero, next, 0.5f) + (Vector2)((next - point.Value) * 0.25 + new Angle(90)) + offset);
			}
			Gizmos.DrawWireSphere((Vector2)NextPoint + offset, 8 * GetScale());

			return true;
		}

		public override bool Step() {
			return Add(!reverseAdd);
		}

		/// <summary>
		/// The first call only records point. Later calls add point→next, or next→point when
		/// forward is false. The result is true only when the new vector closes a loop into a
		/// polygon.
		/// </summary>
		public bool Add(bool forward = true) {
			Coord next = NextPoint;
			if(point != null) {
				Vector added;
				VectorManager man = VectorEditor.Vectors;

				if(forward) {
					added = ExtraStep(man.Add(this.point.Value, next));
				} else {
					added = ExtraStep(man.Add(next, this.point.Value));
				}
				if(!added.Exists) return false;

				// Alignment is checked only for vectors added to the collision vector manager.
				if(man == MasterController.GetCollisionVectors()) {
					SaveManager.CheckVectorAlign(added);
				}

				// Closing a loop turns the chain into a polygon. Orphaned sprites are re-parented
				// to it when their VectorAssetKey matches one of its vectors, or, with no key,
				// when their local position equals a vector endpoint. The tool is ended before
				// corners are rebuilt.
				if(added.FormsLoop()) {
					GameObject poly = Polygon.CreatePolygon(added, LayerManager.CurrentLayer, null);
					GameObject orphaned = GameObject.Find("OrphanedVectorAssets");
					if(orphaned != null) {
						int total = 0;
						foreach(Vector v in poly.GetComponent<Polygon>().vectors) {
							foreach(SpriteRenderer r in orphaned.GetComponentsInChildren<SpriteRenderer>(true)) {
								if ((r.GetComponent<VectorAssetKey>() != null ? r.GetComponent<VectorAssetKey>().Matches(v) : (Coord) r.transform.localPosition == v.Start || (Coord)r.transform.localPosition == v.End)) {
									r.transform.SetParent(poly.transform, false);
									r.gameObject.SetActive(true);
									total++;
								}
							}
						}
						if (total > 0) Debug.Log(" Orphaned Vector Assets reattached to Polygon: " + total);
					}
					if(autoAddVectorAssets) {
						Polygon p = poly.GetComponent<Polygon>();
						List<Vector> list = p.GetVectors();
						foreach(Vector current in list) {
							VectorAssets.AddVectorAssets(poly, current);
						}
					}
					ed.EndTools();

					int destroyed = 0;
					int cornersAdded = 0;
					int semiCorners = 0;
					poly.GetComponent<Polygon>().RemakeVectorCorners(false, ref destroyed, ref cornersAdded, ref semiCorners);
					return true;
				}

				// Walks the connected chain to its free ends. Forward adds continue from the
				// chain's last End and record its first Start in tail; reverse adds do the mirror.
				if(forward) {
					for(; added.Tail.Exists; added = added.Tail){ }
					point = added.End;
					for(; added.Head.Exists; added = added.Head){ }
					tail = added.Start;
				} else {
					for(; added.Head.Exists; added = added.Head){ }
					point = added.Start;
					for(; added.Tail.Exists; added = added.Tail){ }
					tail = added.End;
				}

				return false;
			} else {
				point = next;
				return false;
			}
		}

		/// <summary>
		/// Hook for subclasses to adjust or replace the vector just added before loop checks run.
		/// </summary>
		protected virtual Vector ExtraStep(Vector added) {
			return added;
		}
	}

	abstract class AddVectorClampedTool : AddVectorTool {
		protected AddVectorClampedTool() : base() { }

		/// <summary>
		/// Draws the same preview as the base class, plus guides through the snapped point: a
		/// horizontal and a vertical line, diagonals with slopes ±1, ±2 and ±0.5, and square rings.
		/// Returning false without a camera makes the editor skip its grid and vector drawing for
		/// that redraw.
		/// </summary>
		public override bool DrawGizmos(Vector2 offset) {
			if(point != null) {
				Coord next = NextPoint;
				Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
				Gizmos.DrawLine((Vector2)(point ?? Vector2.zero) + offset, next + offset);
				Gizmos.DrawLine(Vector2.Lerp(point ?? Vector2.zero, next, 0.5f) + offset, Vector2.Lerp(point ?? Vector2.zero, next, 0.5f) + (Vector2)((next - point.Value) * 0.25 + new Angle(90)) + offset);
			}
			Gizmos.DrawWireSphere((Vector2)NextPoint + offset, 8 * GetScale());

			bool smart = GetType() == typeof(SmartAngleClampedVector);
			if(scene == null) return false;
			Vector3 min = scene.ViewportToWorldPoint(new Vector3(0, 0));
			Vector3 max = scene.ViewportToWorldPoint(new Vector3(1, 1));
			// The visible area is widened outward to whole GRID_SIZE cells so the guides reach
			// past the screen edge.
			min = new Vector3(Mathf.Floor(min.x / (float)GRID_SIZE) * (float)GRID_SIZE, Mathf.Floor(min.y / (float)GRID_SIZE) * (float)GRID_SIZE);
			max = new Vector3(Mathf.Ceil(max.x / (float)GRID_SIZE) * (float)GRID_SIZE, Mathf.Ceil(max.y / (float)GRID_SIZE) * (float)GRID_SIZE);
			Vector2 imouse = (Vector2)NextPoint;
			Gizmos.color = new Color(1, 1, 1, smart ? 0.25f : 0.5f);
			Gizmos.DrawLine(new Vector3(imouse.x, min.y, 0) + (Vector3)offset, new Vector3(imouse.x, max.y, 0) + (Vector3)offset);
			Gizmos.DrawLine(new Vector3(min.x, imouse.y, 0) + (Vector3)offset, new Vector3(max.x, imouse.y, 0) + (Vector3)offset);
			float size = Mathf.Max(max.x - min.x, max.y - min.y);
			Gizmos.color = new Color(1, 1, 1, smart ? 0.1f : 0.25f);
			Gizmos.DrawLine(new Vector3(imouse.x - size, imouse.y - size, 0) + (Vector3)offset, new Vector3(imouse.x + size, imouse.y + size, 0) + (Vector3)offset);
			Gizmos.DrawLine(new Vector3(imouse.x - size, imouse.y + size, 0) + (Vector3)offset, new Vector3(imouse.x + size, imouse.y - size, 0) + (Vector3)offset);
			Gizmos.color = new Color(1, 1, 1, smart ? 0.1f : 0.25f);
			Gizmos.DrawLine(new Vector3(imouse.x - size/2, imouse.y - size, 0) + (Vector3)offset, new Vector3(imouse.x + size/2, imouse.y + size, 0) + (Vector3)offset);
			Gizmos.DrawLine(new Vector3(imouse.x - size/2, imouse.y + size, 0) + (Vector3)offset, new Vector3(imouse.x + size/2, imouse.y - size, 0) + (Vector3)offset);
			Gizmos.DrawLine(new Vector3(imouse.x - size, imouse.y - size/2, 0) + (Vector3)offset, new Vector3(imouse.x + size, imouse.y + size/2, 0) + (Vector3)offset);
			Gizmos.DrawLine(new Vector3(imouse.x - size, imouse.y + size/2, 0) + (Vector3)offset, new Vector3(imouse.x + size, imouse.y - size/2, 0) + (Vector3)offset);
			// just a bunch of lines
			for(int i = 4; i < Math.Max(scene.pixelWidth, scene.pixelHeight)/(GRID_SIZE/2); i += 4) {
				// Rings are 4 grid cells apart. The loop runs while i is less than the larger
				// pixel size divided by half a cell: a 1920 px view gives 240, so rings go up to i
				// = 236.
				Gizmos.DrawLine(new Vector3(imouse.x - i*(float)GRID_SIZE, imouse.y - i*(float)GRID_SIZE) + (Vector3)offset, new Vector3(imouse.x - i*(float)GRID_SIZE, imouse.y + i*(float)GRID_SIZE) + (Vector3)offset);
				Gizmos.DrawLine(new Vector3(imouse.x - i*(float)GRID_SIZE, imouse.y + i*(float)GRID_SIZE) + (Vector3)offset, new Vector3(imouse.x + i*(float)GRID_SIZE, imouse.y + i*(float)GRID_SIZE) + (Vector3)offset);
				Gizmos.DrawLine(new Vector3(imouse.x + i*(float)GRID_SIZE, imouse.y - i*(float)GRID_SIZE) + (Vector3)offset, new Vector3(imouse.x + i*(float)GRID_SIZE, imouse.y + i*(float)GRID_SIZE) + (Vector3)offset);
				Gizmos.DrawLine(new Vector3(imouse.x - i*(float)GRID_SIZE, imouse.y - i*(float)GRID_SIZE) + (Vector3)offset, new Vector3(imouse.x + i*(float)GRID_SIZE, imouse.y - i*(float)GRID_SIZE) + (Vector3)offset);
			}
			return true;
		}
	}

	class FreeAddVector : AddVectorTool {
		public FreeAddVector() : base() { }

		protected override Coord NextPoint {
			// GetMouse returns GridMouse, so even this tool snaps to editorGridSize.
			get { return ed.GetMouse(); }
		}
	}

	class OpenAddVector : AddVectorTool {

		public OpenAddVector() : base() { }

		/// <summary>
		/// With findEnds, returns the nearest End among vectors that have no tail; otherwise the
		/// nearest Start among vectors that have no head. Returns start unchanged when there are
		/// none, using -1 as the "nothing found yet" distance.
		/// </summary>
		public static Coord ClosestOpen(Coord start, bool findEnds) {
			Coord closest = start;
			float closestDistance = -1;

			List<Vector> options;
			if(findEnds) {
				options = LayerManager.CurrentLayer.vectors.FindAll(x => !x.Tail.Exists);
			} else {
				options = LayerManager.CurrentLayer.vectors.FindAll(x => !x.Head.Exists);
			}
			foreach(Vector v in options) {
				Coord test;
				// I know this is kind of redundant......
				if(findEnds) {
					test = v.End;
				} else {
					test = v.Start;
				}
				float dist = Vector2.Distance(start, test);
				if(closestDistance == -1 || dist < closestDistance) {
					closest = test;
					closestDistance = dist;
				}
			}
			return closest;
		}

		protected override Coord NextPoint {
			get {
				Coord mouse = ed.GridMouse;
				// Before the first click it snaps to the nearest open End so a chain can be
				// continued; afterwards it snaps to the nearest open Start so a chain can be
				// closed.
				return ClosestOpen(mouse, point == null);
			}
		}
	}

	class SnapAddVector : AddVectorTool {
		private const double CIRCLE_RADIUS = 16;

		public SnapAddVector() : base() { }

		public override bool DrawGizmos(Vector2 offset) {
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere((Vector2)ed.mouse + offset, (float)CIRCLE_RADIUS);

			return true;
		}

		/// <summary>
		/// Splits the vector under the mouse at the lattice point nearest the mouse, and leaves a
		/// one-step gap after that point. The gap starts the next line, since point is set to it.
		/// </summary>
		public override bool Step() {
			VectorManager man = LayerManager.CurrentLayer.vectors;
			Vector hover = man.CollisionCircle(ed.mouse, CIRCLE_RADIUS);
			if(!hover.Exists)
				return false;
			double dx = hover.End.x - hover.Start.x;
			double dy = hover.End.y - hover.Start.y;
			// The gcd of the grid-cell counts gives how many equal lattice steps fit along the
			// vector. For (0,0)-(64,32) it is gcd(4,2)=2, so the step is (32,16) and the
			// candidates are (0,0), (32,16) and (64,32).
			int gcd = Calc.GCD(Math.Abs(dx / GRID_SIZE), Math.Abs(dy / GRID_SIZE));
			double xStep = dx/gcd;
			double yStep = dy/gcd;
			bool first = true;
			float smallest = 0;
			Coord best = new Coord(), after = new Coord();
			for(int i = 0; i <= gcd; i++) {
				Coord option = new Coord(hover.Start.x + xStep*i, hover.Start.y + yStep*i);
				float dist = Vector2.Distance(ed.mouse, option);
				if(first || dist < smallest) {
					first = false;
					smallest = dist;
					best = option;
					// If the nearest candidate is the far end, the split moves onto the following
					// vector, skipping a point vector in between, and the step is recomputed from
					// that vector.
					if(i == gcd) {
						if(hover.Tail.Exists) {
							if(hover.Tail.IsPoint) {
								if(!hover.Tail.Tail.Exists) {
									Debug.LogError("Can't find vector to edit, tail doesn't exist");
									ed.EndTools();
									return false;
								}
								hover = hover.Tail.Tail;
							} else {
								hover = hover.Tail;
							}
							dx = hover.End.x - hover.Start.x;
							dy = hover.End.y - hover.Start.y;
							gcd = Calc.GCD(Math.Abs(dx / GRID_SIZE), Math.Abs(dy / GRID_SIZE));
							xStep = dx/gcd;
							yStep = dy/gcd;
						}
					}
					after = new Coord(best.x + xStep, best.y + yStep);
				}
			}
			Coord start = hover.Start;
			Coord end = hover.End;
			// The hovered vector is replaced by start→best and after→end.
			man.Remove(hover, false, true);
			man.Add(start, best);
			man.Add(after, end);
			point = best;
			return true;
		}

		protected override Coord NextPoint {
			get { return point == null ? ed.GridMouse : point.Value; }
		}
	}

	class SmartAngleClampedVector : AddVectorClampedTool {
		/// <summary>
		/// Nearest open chain start, refreshed by FillOptions; the corner path finishes there.
		/// </summary>
		private Coord closestTail;
		List<Vector3> smartCompleteOptions = new List<Vector3>();
		/// <summary>
		/// True during the second add in Step, so NextPoint returns closestTail instead of the
		/// corner.
		/// </summary>
		private bool second = false;

		public SmartAngleClampedVector() : base() { }

		protected override Coord NextPoint {
			get {
				if(second) {
					return closestTail;
				} else {
					// Picks the corner option nearest the snapped mouse. The options are filled
					// only by DrawOptions, so this uses the list from the last redraw.
					return point == null ? ed.GridMouse : (Coord)GetClosest(ed.GridMouse, smartCompleteOptions.ToArray());
				}
			}
		}

		public void DrawOptions(Vector2 offset) {
			if(point != null) {
				FillOptions();
				Gizmos.color = new Color(.75f, .75f, .75f, .5f);
				foreach(Vector2 potential in smartCompleteOptions) {
					Gizmos.DrawWireSphere(potential + offset, 16);
				}
				Vector2 next = NextPoint;
				Gizmos.color = Color.green;
				Gizmos.DrawWireSphere(next + offset, 16);
				Gizmos.DrawLine(next + offset, (Vector2)(point ?? Vector2.zero) + offset);
				Gizmos.DrawLine(next + offset, closestTail + offset);
			}
		}

		/// <summary>
		/// Draws two vectors in one click: pending point → chosen corner, then corner →
		/// closestTail. Either add can close a loop and end the tool.
		/// </summary>
		public override bool Step() {
			Coord next = NextPoint;
			base.Step();
			point = next;
			second = true;
			base.Step();
			second = false;
			return true;
		}

		/// <summary>
		/// Returns Vector3.zero when options is empty.
		/// </summary>
		private Vector3 GetClosest(Vector3 start, Vector3[] options) {
			float min = -1;
			Vector3 closest = Vector3.zero;
			foreach(Vector3 option in options) {
				float dist = Vector3.Distance(start, option);
				if(min == -1 || dist < min) {
					min = dist;
					closest = option;
				}
			}
			if(min == -1 && options.Length != 0)
				Debug.Log("Error: can't find nearest vector");
			return closest;
		}

		private void FillOptions() {
			closestTail = OpenAddVector.ClosestOpen(ed.GridMouse, false);
			// Index 7 stands for a vertical line. Its stored 0 is never used as a slope, because
			// the branches at i==7 and j==7 handle it.
			float[] slopes = { -2, -1, -.5f, 0, .5f, 1, 2, 0 };

			smartCompleteOptions.Clear();
			Vector2 me = point ?? Vector2.zero;
			Vector2 end = closestTail;
			// Each pair of distinct directions, one line through point and one through
			// closestTail, is intersected, and only intersections on the GRID_SIZE lattice are
			// kept. For me (0,0) and end (64,32), slope 1 against slope 0 meets at (32,32).
			for(int i = 0; i < 8; i++) {
				for(int j = 0; j < 8; j++) {
					if(i == j)
						continue;
					Vector2 point = Vector2.zero;
					float slope1 = slopes[i];
					float slope2 = slopes[j];
					float int1 = me.y - slope1 * me.x;
					float int2 = end.y - slope2 * end.x;
					if(i == 7) {
						point.x = me.x;
						point.y = slope2 * point.x + int2;
					} else if(j == 7) {
						point.x = end.x;
						point.y = slope1 * point.x + int1;
					} else {
						point.x = (int1 - int2) / (slope2 - slope1);
						point.y = slope1 * point.x + int1;
					}
					if(point.x % GRID_SIZE != 0 || point.y % GRID_SIZE != 0)
						continue;
					smartCompleteOptions.Add(point);
				}
			}
		}
	}

	class AngleClampedVector : AddVectorClampedTool {
		public AngleClampedVector() : base() { }

		protected override Coord NextPoint {
			get {
				return point == null ? ed.GridMouse : ed.AngleClampedPoint(point.Value);
			}
		}

		/// <summary>
		/// Returns the vector unchanged, the same as the base hook.
		/// </summary>
		protected override Vector ExtraStep(Vector added) {
			return added;
		}
	}

	class DeleteVector : VectorTool {
		private const double DELETION_CIRCLE_RADIUS = 32;

		public DeleteVector() : base() {}

		public override bool DrawGizmos(Vector2 offset) {
			Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			Gizmos.DrawWireSphere((Vector2)ed.mouse+offset, (float)DELETION_CIRCLE_RADIUS);
			return true;
		}

		/// <summary>
		/// Clears the selection, then removes the vector nearest the mouse within 32 units. Returns
		/// false so RightClick keeps this tool active through a drag.
		/// </summary>
		public override bool Step() {
			SelectVector.ClearSelected();
			VectorManager vm = LayerManager.CurrentLayer.vectors;
			Vector closest = vm.CollisionCircle(ed.mouse, DELETION_CIRCLE_RADIUS);
			if (closest.Exists) {
				vm.Remove(closest, false, true);
			}
			return false;
		}
	}
	#endregion

	private static VectorManager Vectors {
		get { return LayerManager.CurrentLayer.vectors; }
	}

	private Coord GridMouse {
		get {
			return mouse.Round(editorGridSize);
		}
	}

	private Coord AngleClampedPoint(Coord point) {
		// Snaps the mouse to the grid, then limits the offset from point with Calc.ClampAngle at
		// editorGridSize.
		return point + Calc.ClampAngle(GridMouse - point, editorGridSize);
	}


	public override void PopulateEvents() {
		// Registers handlers only once; later calls find dict already filled.
		if (dict.Count == 0) {
			AddEvent(new EditorEvent(EventType.Layout, 0), OverrideLeftClick);
			AddEvent(new EditorEvent(EventType.MouseDown, 0), LeftClick);
			AddEvent(new EditorEvent(EventType.MouseDrag, 0), LeftClickDrag);
			AddEvent(new EditorEvent(EventType.MouseDown, 1), RightClick);
			AddEvent(new EditorEvent(EventType.MouseDrag, 1), RightClick);
			AddEvent(new EditorEvent(EventType.MouseUp,   1), EndTools);

			// Held keys switch to a temporary tool, and releasing the key returns to
			// FreeAddVector.
			AddEvent(new EditorEvent(EventType.KeyDown, KeyCode.S), StartTool<SnapAddVector>);
			AddEvent(new EditorEvent(EventType.KeyUp,   KeyCode.S), StartTool<FreeAddVector>);
			AddEvent(new EditorEvent(EventType.KeyDown, KeyCode.D), StartRegularSelect);
			AddEvent(new EditorEvent(EventType.KeyUp,   KeyCode.D), StartTool<FreeAddVector>);
			AddEvent(new EditorEvent(EventType.KeyDown, KeyCode.B), StartRectangleSelect);
			AddEvent(new EditorEvent(EventType.KeyUp,   KeyCode.B), StartTool<FreeAddVector>);
			AddEvent(new EditorEvent(EventType.KeyDown, KeyCode.Tab), CycleLayer);
			AddEvent(new EditorEvent(EventType.KeyDown, KeyCode.A), ReverseAddStart);
			AddEvent(new EditorEvent(EventType.KeyUp,   KeyCode.A), ReverseAddStop);
			AddEvent(new EditorEvent(EventType.KeyDown, KeyCode.C), StartCopy);
			AddEvent(new EditorEvent(EventType.KeyUp,   KeyCode.C), StartTool<FreeAddVector>);
			AddEvent(new EditorEvent(EventType.KeyDown, KeyCode.X), StartCut);
			AddEvent(new EditorEvent(EventType.KeyUp,   KeyCode.X), StartTool<FreeAddVector>);
			AddEvent(new EditorEvent(EventType.KeyDown, KeyCode.V), EditorCameraTools.ZoomStart);
			AddEvent(new EditorEvent(EventType.KeyUp,   KeyCode.V), EditorCameraTools.ZoomStop);
		}
	}

	private void StartRegularSelect() {
		SelectVector.rectangleMode = false;
		StartTool<SelectVector>();
	}

	private void StartRectangleSelect() {
		SelectVector.rectangleMode = true;
		StartTool<SelectVector>();
	}

	private void DrawHelp() {
	}

	public Coord GetMouse() {
		return GridMouse;
	}

	/// <summary>
	/// Draws each vector and collects any that throw while drawing, removing them only after the
	/// loop so the manager is not changed while it is enumerated. Clears deleteBadVectors, so this
	/// runs once per request.
	/// </summary>
	private void DrawAndDeleteBads(VectorManager vectorMan) {
		List<Vector> toDelete = new List<Vector>();
		foreach(Vector v in vectorMan) {
			try {
				DrawVector(v);
			} catch {
				Debug.Log("removing bad vector");
				toDelete.Add(v);
			}
		}
		foreach(Vector v in toDelete) {
			vectorMan.Remove(v, true, true);
		}
		deleteBadVectors = false;
	}

	public override void DrawGizmos() {
		// Edge detection: the Shift and Ctrl handlers fire once per press or release, not on every
		// redraw.
		if(Event.current.shift) {
			if(!shiftDown) ShiftDown();
			shiftDown = true;
		} else {
			if(shiftDown) ShiftUp();
			shiftDown = false;
		}
		if(Event.current.control) {
			if(!ctrlDown) CtrlDown();
			ctrlDown = true;
		} else {
			if(ctrlDown) CtrlUp();
			ctrlDown = false;
		}

		if(showHelp) {
			DrawHelp();
		}

		Vector2 parallaxOffset = LayerManager.CurrentLayer.GetParallaxOffset();
		// Nothing but the mouse marker and the asset toggle is drawn while the application is
		// playing.
		if(!Application.isPlaying) {
			// A tool's DrawGizmos returning false suppresses the grid, the vectors and the
			// selection for this redraw.
			if(tool == null || tool.DrawGizmos(parallaxOffset)) {
				if(scene != null) {
					int imod = (int)editorGridSize;
					Vector3 mod = LayerManager.CurrentLayer.GetParallaxOffset();
					// offset grid by parallax - modulo distance
					mod = new Vector2(mod.x % imod, mod.y % imod);
					Gizmos.color = new Color(1, 1, 1, 0.1f);
					Vector3 min = scene.ViewportToWorldPoint(new Vector3(0, 0));
					Vector3 max = scene.ViewportToWorldPoint(new Vector3(1, 1));
					min = new Vector3(Mathf.Floor(min.x / imod) * imod, Mathf.Floor(min.y / imod) * imod);
					max = new Vector3(Mathf.Ceil(max.x / imod) * imod, Mathf.Ceil(max.y / imod) * imod);
	
					// The grid is drawn only when lines are more than two pixels apart. A 1024 px
					// view spanning 8192 units at 16 per cell gives 512 × 2 = 1024, which is not
					// less, so the grid is skipped.
					if((max.x - min.x) * 2 / imod < scene.pixelWidth && (max.y - min.y) * 2 / imod < scene.pixelHeight) {
						for(float i = min.x; i < max.x; i+=imod)
							Gizmos.DrawLine(new Vector3(i, min.y, 0) + mod, new Vector3(i, max.y, 0) + mod);
						for(float i = min.y; i < max.y; i+=imod)
							Gizmos.DrawLine(new Vector3(min.x, i, 0) + mod, new Vector3(max.x, i, 0) + mod);
					}
				}

				Gizmos.color = new Color(1, 1, 1, 1);
				foreach(Layer l in LayerManager.Manager.Layers) {
					// Only the current layer is drawn unless showAllVectors is set; each layer is
					// drawn at its own parallax offset.
					if(!showAllVectors && l != LayerManager.CurrentLayer) continue;
					VectorManager vectorMan = l.vectors;
					// A layer without a vector manager ends the whole method here, skipping the
					// selection, the mouse marker and the asset toggle.
					if(vectorMan == null)
						return;
					Coord layerOffset = l.GetParallaxOffset();
					if(deleteBadVectors) {
						DrawAndDeleteBads(vectorMan);
					} else {
						foreach(Vector current in vectorMan) {
							DrawVector(current, offset: layerOffset);
						}
					}
				}

				if(tool != null && tool.GetType() == typeof(SmartAngleClampedVector)) {
					((SmartAngleClampedVector)tool).DrawOptions(LayerManager.CurrentLayer.GetParallaxOffset());
				}
				SelectVector.DrawSelected(LayerManager.CurrentLayer.GetParallaxOffset());
			}
		}
		if(tool == null) {
			Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			Gizmos.DrawWireSphere((Vector2)GetMouse() + LayerManager.CurrentLayer.GetParallaxOffset(), 8 * GetScale());
		}
		if(currentVisual != hideAllVectorAssets) {
			currentVisual = hideAllVectorAssets;
			VectorAssetVisable();
		}
	}

	/// <summary>
	/// The default all-zero Color means "use white".
	/// </summary>
	private void DrawCoord(Coord coord, Color color = new Color()) {
		if(color == new Color())
			Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		else Gizmos.color = color;
		Gizmos.DrawWireSphere((Vector2)coord, 4 * GetScale());
	}

	private void DrawVector(Vector v, Color? color = null, Coord offset = new Coord()) {
		if(color == null) {
			// On the player layer, vectors with an endpoint off the GRID_SIZE lattice are drawn
			// red.
			if(LayerManager.CurrentLayer.name == Layer.PLAYER_LAYER) {
				if(v.Start.Round(VectorEditor.GRID_SIZE) != v.Start || v.End.Round(VectorEditor.GRID_SIZE) != v.End) {
					Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
				} else {
					Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				}
			} else {
				Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
		} else {
			Gizmos.color = color ?? default(Color);
		}
		// A point vector is drawn as a circle with a 32-unit line toward its turned-left angle.
		if(v.IsPoint) {
			Gizmos.DrawWireSphere((Vector2)(v.Start + offset), 8f);
			Gizmos.DrawLine((Vector2)(v.Start + offset), (Vector2)(v.Start + offset + new Coord(v.Angle.TurnLeft, 32)));
		} else {
			Gizmos.DrawLine((Vector2)(v.Start + offset), (Vector2)(v.End + offset));
			// Start marker: red circle if there is no head, a small circle if the head links back
			// to this vector, and a red cube if the link is one-sided.
			if(!v.Head.Exists) {
				Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
				Gizmos.DrawWireSphere((Vector2)(v.Start + offset), 4 * GetScale());
			} else if(v.Head.Tail == v) {
				Gizmos.DrawWireSphere((Vector2)(v.Start + offset), 2);
			} else {
				Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
				Gizmos.DrawWireCube((Vector2)(v.Start + offset), Vector3.one * 16 * GetScale());
			}
			// End marker: green circle if there is no tail, a red cube if the tail does not link
			// back, and nothing when the link is consistent.
			if(!v.Tail.Exists) {
				Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
				Gizmos.DrawWireSphere((Vector2)(v.End + offset), 4 * GetScale());
			} else if(v.Tail.Head != v) {
				Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
				Gizmos.DrawWireCube((Vector2)(v.End + offset), Vector3.one * 16 * GetScale());
			}
		}
	}
	/// <summary>
	/// Hiding records every object tagged VectorAsset before deactivating it. Unity's tag search
	/// finds only active objects, so the list is the only way to reactivate them later. Showing
	/// with an empty list logs an error.
	/// </summary>
	public void VectorAssetVisable(){
		if(hideAllVectorAssets){
			GameObject[] go = GameObject.FindGameObjectsWithTag("VectorAsset");
			foreach(GameObject g in go){
				vectorAsssetsToShow.Add(g);
				g.SetActive(false);
			}
		}
		else{
			if(vectorAsssetsToShow.Count == 0){
				Debug.LogError("This shouldnt be empty go get Morgan!");
			}
			foreach(GameObject g in vectorAsssetsToShow){
				g.SetActive(true);
			}
			vectorAsssetsToShow.Clear();
		}
	}

	public override void EditorButtons() {

	}

	public override void OverrideLeftClick() {
	}

	public override void Step(Coord newmouse, Camera newcamera) {
		// Stores the mouse in layer-local space; drawing adds the parallax offset back.
		mouse = newmouse - LayerManager.CurrentLayer.GetParallaxOffset();
		scene = newcamera;
	}

	public override bool HasBounds() {
		return true;
	}

	/// <summary>
	/// An empty layer gives a 640-unit box at the editor's position. Otherwise the bounds cover
	/// every endpoint, with the size taken from the absolute difference of min and max.
	/// </summary>
	public override Bounds GetBounds() {
		VectorManager man = LayerManager.CurrentLayer.vectors;
		if (man.Count == 0)
			return new Bounds(transform.position, Vector3.one * 640);
		bool first = true;
		Coord min = Coord.Zero;
		Coord max = Coord.Zero;
		foreach(Vector v in man) {
			if(first) {
				min = v.Start;
				max = v.Start;
				first = false;
			}
			min = new Coord(Math.Min(min.x, v.Start.x), Math.Min(min.y, v.Start.y));
			min = new Coord(Math.Min(min.x, v.End.x), Math.Min(min.y, v.End.y));
			max = new Coord(Math.Max(max.x, v.Start.x), Math.Max(max.y, v.Start.y));
			max = new Coord(Math.Max(max.x, v.End.x), Math.Max(max.y, v.End.y));
		}
		return new Bounds((Vector2)((min + max) * 0.5), (Vector2)(min - max).Abs);
	}

	/// <summary>
	/// The distance from original to its rounded GRID_SIZE point; subtracting it from original
	/// gives the rounded point.
	/// </summary>
	public static Vector2 GetSnapOffset(Coord original) {
		Coord rounded = original.Round(GRID_SIZE);
		return new Vector2(
			(float)(original.x - rounded.x),
			(float)(original.y - rounded.y)
			);
	}

	/// <summary>
	/// The new tool is built from the old one before the old one ends, so it can take the editor
	/// and any pending point. Asking for the type already active does nothing.
	/// </summary>
	private void StartTool<T>() where T : VectorTool, new() {
		if(tool == null) {
			tool = new T().ConvertFrom(this);
		} else if(tool.GetType() != typeof(T)) {
			var newTool = new T().ConvertFrom(tool);
			EndAnyTool<VectorTool>(ref tool);
			tool = newTool;
		}
	}
	private void StartFreeAdd() {
		StartTool<FreeAddVector>();
	}
	private void LeftClick() {
		// While zoom mode is on, a left click zooms and is not passed to the tool.
		if(EditorCameraTools.zooming) {
			EditorCameraTools.Zoom();
			return;
		}
		if(tool == null) {
			StartTool<FreeAddVector>();
		}
		// A left click always has a tool, because FreeAddVector is started when none is active.
		tool.Step(typeof(FreeAddVector), typeof(AngleClampedVector), typeof(SmartAngleClampedVector), typeof(SnapAddVector), typeof(OpenAddVector), typeof(CopyVectors));
	}
	private void LeftClickDrag() {
		if(tool != null)
			tool.Step(typeof(SelectVector));
	}
	private void RightClick() {
		StartTool< DeleteVector >();
		if(tool != null && tool.Step()) {
			EndAnyTool<VectorTool>(ref tool);
		}
		// Marking the event used stops Unity's other right-click handling from also acting on it.
		Event.current.Use();	// overrides the right click
	}
	private void EndTools() {
		if (tool.GetType() == typeof(SelectVector)) {
			((SelectVector)tool).End();
		}
		EndAnyTool(ref tool);
	}
	private void StartCopy() {
		CopyVectors.cut = false;
		StartTool<CopyVectors>();
	}
	private void StartCut() {
		CopyVectors.cut = true;
		StartTool<CopyVectors>();
	}
	private void CycleLayer() {
		LayerManager.CycleLayer(Event.current.shift);
	}
	private void ReverseAddStart() {
		reverseAdd = true;
	}
	private void ReverseAddStop() {
		reverseAdd = false;
	}
	/// <summary>
	/// Ctrl with angle clamping gives the smart corner tool; otherwise it starts snapping to open
	/// chain ends.
	/// </summary>
	private void CtrlDown() {
		if(tool != null && tool.GetType() == typeof(AngleClampedVector)) {
			StartTool<SmartAngleClampedVector>();
		} else {
			StartTool<OpenAddVector>();
		}
	}
	private void CtrlUp() {
		// Releasing Ctrl changes tools only while an add tool is active. The smart tool falls back
		// to angle clamping, since Shift may still be held.
		if(tool != null && tool.GetType().IsSubclassOf(typeof(AddVectorTool))) {
			if(tool.GetType() == typeof(SmartAngleClampedVector)) {
				StartTool<AngleClampedVector>();
			} else {
				StartTool<FreeAddVector>();
			}
		}
	}
	/// <summary>
	/// Shift with open-end snapping gives the smart corner tool; otherwise it starts angle
	/// clamping.
	/// </summary>
	private void ShiftDown() {
		if(tool != null && tool.GetType() == typeof(OpenAddVector)) {
			StartTool<SmartAngleClampedVector>();
		} else {
			StartTool<AngleClampedVector>();
		}
	}
	private void ShiftUp() {
		// Releasing Shift changes tools only while an add tool is active. The smart tool falls
		// back to open-end snapping, since Ctrl may still be held.
		if(tool != null && tool.GetType().IsSubclassOf(typeof(AddVectorTool))) {
			if(tool.GetType() == typeof(SmartAngleClampedVector)) {
				StartTool <OpenAddVector>();
			} else {
				StartTool<FreeAddVector>();
			}
		}
	}

}

/*
 * Stores line segments as linked records in per-manager dictionaries and hands out small Vector
 * handles that pair a record key with a manager key. VectorManager owns a VectorDictionary of
 * VectorData records and registers it in the static managers table under its id. On each Add it
 * links the new segment to open ends that share its endpoints, inserts zero-length stop points at
 * some corners, and merges parallel neighbours. A Vector finds its dictionary lazily through that
 * table by dictKey, so handles work again once the manager has re-registered in
 * OnAfterDeserialize. The manager also answers predicate searches and ray, circle, box and
 * shape-sweep collision queries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Value-type handle to one segment: the record key plus the registry key of its manager. Two
/// handles are equal when they share the record key and resolve to the same dictionary instance; a
/// handle with record key 0 never Exists.
/// </summary>
[Serializable]
public struct Vector
{
	//=================
	//Fields

	[SerializeField]
	private int index;
	/// <summary>
	/// Registry key of the owning manager's dictionary; it is serialized so the dictionary can be
	/// found again after the non-serialized cached reference is lost.
	/// </summary>
	[SerializeField]
	private int dictKey;

	/// <summary>
	/// Shared by every handle and manager and keyed by manager id; VectorManager.PopulateLookup
	/// fills it and Data reads from it.
	/// </summary>
	static private ManagerDictionary managers = new ManagerDictionary();
	[NonSerialized]
	private VectorDictionary data; //lookup table to reset when vector is accessed after serialization

	//=================
	//Internal

	private Vector(VectorData v, VectorDictionary data, int dictKey)
	{
		this.data = data;
		// A null record yields index 0 and dictKey 0, the null handle, although the given
		// dictionary is still cached.
		if (v == null)
		{
			this.index = 0;
			this.dictKey = 0;
		}
		else
		{
			this.index = v.Index;
			this.dictKey = dictKey;
		}
	}

	/// <summary>
	/// Uses the cached reference when present, otherwise looks it up by dictKey and caches it in
	/// this copy of the struct; returns null when the key is not registered.
	/// </summary>
	private VectorDictionary Data
	{
		get
		{
			if (this.data == null && managers.ContainsKey(dictKey))
				data = managers[dictKey];
			return data;
		}
	}
	private VectorData Access { get { return AccessSpecific(this.index); } }
	/// <summary>
	/// Both throw if this handle's own record is missing; a missing neighbour (link -1) yields null
	/// rather than an exception.
	/// </summary>
	private VectorData AccessHead { get { return AccessSpecific(AccessSpecific(this.index).Head); } }
	private VectorData AccessTail { get { return AccessSpecific(AccessSpecific(this.index).Tail); } }

	/// <summary>
	/// -1 is the no-link marker and maps to null; any other key that cannot be resolved throws
	/// NullReferenceException, so property reads on a dead handle fail at once.
	/// </summary>
	private VectorData AccessSpecific(int i)
	{
		if (i == -1)
			return null;
		if (this.Data == null)
			throw new NullReferenceException();
		if (!this.Data.ContainsKey(i))
			throw new NullReferenceException();
		return this.Data[i];
	}

	//=================
	//Properties

	public bool Exists { get { return !(Data == null || index <= 0 || !Data.ContainsKey(index)); } }

	/// <summary>
	/// Classifies by direction angle: -100 falls in (-135,-60] and gives Left, 30 gives Ground, 100
	/// gives Right, and 150 or -150 give Ceiling.
	/// </summary>
	public Kind GetKind
	{
		get
		{
			Angle angle = this.Angle;
			if (angle <= -135)
				return Kind.Ceiling;
			else if (angle <= -60)
				return Kind.Left;
			else if (angle < 60)
				return Kind.Ground;
			else if (angle < 135)
				return Kind.Right;
			else
				return Kind.Ceiling;
		}
	}
	public Angle Angle { get { return this.Access.Angle(this.Data); } }
	public Coord Delta { get { return this.Access.Delta; } }
	public double DX { get { return this.Access.DX; } }
	public double DY { get { return this.Access.DY; } }
	public Coord End { get { return this.Access.End; } }
	/// <summary>
	/// A record without a head link gives a handle with index 0, so Head.Exists is false at a
	/// chain's start; Tail behaves the same at the end.
	/// </summary>
	public Vector Head { get { return new Vector(this.AccessHead, this.Data, this.dictKey); } }
	public Angle HeadAngle { get { return this.Access.HeadAngle(AccessHead, Data); } }
	public Angle HeadVertexNormal { get { return this.Access.HeadVertexNormal(Data); } }
	public bool IsPoint { get { return this.Access.IsPoint; } }
	public double Length { get { return this.Access.Length; } }
	public double LengthSqr { get { return this.Access.LengthSqr; } }
	public Coord Start { get { return this.Access.Start; } }
	public Vector Tail { get { return new Vector(this.AccessTail, this.Data, this.dictKey); } }
	public Angle TailAngle { get { return this.Access.TailAngle(AccessTail, Data); } }
	public Angle TailVertexNormal { get { return this.Access.TailVertexNormal(Data); } }
	/// <summary>
	/// Prev and Next skip zero-length stop points: when the neighbour is a point the walk continues
	/// through it until a real segment, or a missing link, which gives Null.
	/// </summary>
	public Vector Prev { get { return Head.Exists ? Head.IsPoint ? Head.Prev : Head : Null; } }
	public Vector Next { get { return Tail.Exists ? Tail.IsPoint ? Tail.Next : Tail : Null; } }
	public Coord Normalized { get { return Access.Normalized(Data); } }
	public Coord Nonzero { get { return Access.Nonzero(Data); } }
	public double X1 { get { return this.Access.X1; } }
	public double X2 { get { return this.Access.X2; } }
	public double Y1 { get { return this.Access.Y1; } }
	public double Y2 { get { return this.Access.Y2; } }

	//=================
	//Methods
	public bool FormsLoop() { return this.Access.FormsLoop(this.Data.Count, this.Data); }
	/// <summary>
	/// Both operands must resolve to the same dictionary instance, otherwise ArgumentException; the
	/// work is then done on the underlying records.
	/// </summary>
	public Angle VertexAngle(Vector v) { if (v.Data != Data) throw new ArgumentException("Vectors do not belong to the same Manager."); return this.Access.VertexAngle(v.Access, this.Data); }
	public bool IsParallel(Vector v, int direction = 0) { if (v.Data != Data) throw new ArgumentException("Vectors do not belong to the same Manager."); return Access.IsParallel(v.Access, direction, Data); }

	//=================
	//Static Properties
	static public Vector Null { get { return new Vector(null, null, 0); } }

	//=================
	//Methods
	public Coord Position(double t) { return Coord.Lerp(Start, End, t); }

	//=================
	//Object Methods
	public override bool Equals(object obj) { if (Calc.PreCheckEquals(this, obj)) return this == (Vector)obj; else return false; }
	/// <summary>
	/// Uses the same two parts as ==, index and dictionary reference, so equal handles hash alike.
	/// </summary>
	public override int GetHashCode() { return index.GetHashCode() ^ (Data == null ? 0 : Data.GetHashCode()); }
	public override string ToString() { return base.ToString() + "( " + index + "," + dictKey + ")"; }

	//=================
	//Operators

	public static bool operator ==(Vector a1, Vector a2) { return (a1.index == a2.index && a1.Data == a2.Data); }
	public static bool operator !=(Vector a1, Vector a2) { return !(a1 == a2); }
	public enum Kind
	{
		Ground,
		Right,
		Left,
		Ceiling
	};

	/***VectorDictionary***/

	[Serializable]
	private class VectorDictionary : SerializableDictionary<int, VectorData> { }

	/***ManagerDictionary***/

	private class ManagerDictionary : SerializableDictionary<int, VectorDictionary> { }

	/***VectorManager***/

	[Serializable]
	public class VectorManager : ISerializationCallbackReceiver
	{
		//=================
		//Fields

		[SerializeField]
		private VectorDictionary data; // serializable data dictionary
		/// <summary>
		/// Starting at 1 keeps key 0 free for the null handle; Process and ProcessVertex each take
		/// the current value and advance it.
		/// </summary>
		[SerializeField]
		private int index = 1; // next key in the data dictionary
		/// <summary>
		/// Set by PopulateLookup to the smallest unused positive registry key and stamped into
		/// every handle this manager creates.
		/// </summary>
		[SerializeField]
		private int id; // lookup id, zero until assigned

		/// <summary>
		/// Raised after Add, public Remove, Clear and deserialization; the segment rebuilt inside
		/// Merge does not raise it on its own.
		/// </summary>
		public Action vectorsChanged;

		//=================
		//Constructor

		public VectorManager() { data = new VectorDictionary(); }

		//=================
		//Internal

		private Vector AddSegment(Coord start, Coord end, bool doChanged = true, bool disallowPoints = true)
		{
			// Registers first so the returned handle's id is valid. Zero-length input returns a
			// default handle, which never Exists; only Merge passes disallowPoints false.
			PopulateLookup();
			//convention direction, vectors have direction
			if (disallowPoints && start == end)
				return new Vector();

			VectorData V = new VectorData(start, end, index);
			// Process may merge the new record with parallel neighbours, so the returned record
			// can have another key and a longer span than start to end.
			V = Process(V);

			if (doChanged)
			{
				if (vectorsChanged != null)
					vectorsChanged();
			}

			return new Vector(V, data, id);
		}

		/// <summary>
		/// Point neighbours are stop records and go with the segment; the head side recurses only
		/// further headward and the tail side only further tailward, so a run of points is removed
		/// without walking back. Links are cleared before the key is dropped so neighbours keep no
		/// stale key.
		/// </summary>
		private void Remove(VectorData v, bool checkHead = true, bool checkTail = true)
		{
			if (checkHead && data.ContainsKey(v.Head))
				if (v.GetHead(data).IsPoint)
					Remove(v.GetHead(data), true, false);
			if (checkTail && data.ContainsKey(v.Tail))
				if (v.GetTail(data).IsPoint)
					Remove(v.GetTail(data), false, true);
			v.Unlink(data);
			data.Remove(v.Index);
		}

		/// <summary>
		/// Replaces two linked records with one segment from a.Start to b.End, built through
		/// AddSegment so the result is linked again and may merge further with its own parallel
		/// neighbours.
		/// </summary>
		private Vector Merge(VectorData a, VectorData b)
		{
			if (a == null || b == null)
				return Null;
			// Merge needs a mutual link. If the arguments arrive tail-first they are swapped; two
			// segments linked both ways round are merged as they come.
			if (b.GetTail(data) == a && a.GetHead(data) == b && a.GetTail(data) != b)
				return Merge(b, a);
			else if (a.GetTail(data) == b && b.GetHead(data) == a)
			{
				Coord s = a.Start;
				Coord e = b.End;
				// Removing a and b also drops stop points hanging off them and frees the
				// neighbours' ends, so Process on the new segment can relink to the same
				// neighbours.
				Remove(a);
				Remove(b);
				return AddSegment(s, e, false, false);
			}
			else
				return Null;
		}

		//=================
		//Methods

		public Vector Add(double startx, double starty, double endx, double endy) { return AddSegment(new Coord(startx, starty), new Coord(endx, endy)); }
		/// <summary>
		/// Overloads taking a Vector start at the handle's End or end at its Start, so the new
		/// segment shares that endpoint and Process links it; reading a handle that does not Exist
		/// throws.
		/// </summary>
		public Vector Add(Coord start, Coord end) { return AddSegment(start, end); }
		public Vector Add(Vector h, double endx, double endy) { return AddSegment(h.End, new Coord(endx, endy)); }
		public Vector Add(double startx, double starty, Vector t) { return AddSegment(new Coord(startx, starty), t.Start); }
		public Vector Add(Vector h, Coord end) { return Add(h.End, end); }
		public Vector Add(Coord start, Vector t) { return Add(start, t.Start); }
		public Vector Add(Vector h, Vector t) { return Add(h.End, t.Start); }

		/// <summary>
		/// Unless forced, ignores handles that do not exist, belong to another manager, or are stop
		/// points, which go only with their segment. A forced delete skips those checks and removes
		/// just the record, leaving adjacent points.
		/// </summary>
		public void Remove(Vector v, bool forceDelete = false, bool checkPolygons = true) //forced deletion skips the existence checks
		{
			if (forceDelete != true) //checks required
			{
				if (!v.Exists || v.IsPoint || !this.Contains(v))
					return;
			}

			if (checkPolygons)
				Polygon.DestroyVector(v, this);

			Remove(data[v.index], !forceDelete, !forceDelete);

			if (Count == 0)
				DepopulateLookup();
			if (vectorsChanged != null)
				vectorsChanged();
		}

		/// <summary>
		/// Inserts the record under the next key, then wires it in. A point adds further stops only
		/// when linked on both sides and the turn to its tail is below -90. A segment with a free
		/// end links to the first record, in dictionary order, whose matching end is open at the
		/// same coordinate, and each new corner goes through ProcessVertex. Then a parallel tail,
		/// then a parallel head, is merged away, and the merged record is returned.
		/// </summary>
		VectorData Process(VectorData v)
		{
			data.Add(index, v);
			index++;
			if (v.IsPoint)
			{
				if (v.Head != -1 && v.Tail != -1 && v.GetTail(data).Angle(data) - v.Angle(data) < -90)
					ProcessVertex(v, v.GetTail(data));
			}
			else
			{
				if (v.Head == -1)
				{
					VectorData prev = GetOpenTail(v.Start);
					if (prev != null)
					{
						v.SetHead(prev.Index, data);
						ProcessVertex(prev, v);
					}
				}
				if (v.Tail == -1)
				{
					VectorData next = GetOpenHead(v.End);
					if (next != null)
					{
						v.SetTail(next.Index, data);
						ProcessVertex(v, next);
					}
				}
				// The tail merge runs first and v is re-read by the merged handle's key, so the
				// head check below works on the merged record.
				if (v.Tail != -1 && v.IsParallel(v.GetTail(data), 1, this.data))
					v = data[Merge(v, v.GetTail(data)).index];
				if (v.Head != -1 && v.IsParallel(v.GetHead(data), 1, this.data))
					v = data[Merge(v.GetHead(data), v).index];
			}
			return v;
		}

		/// <summary>
		/// Adds zero-length stop records at a corner where the turn from head to tail is negative
		/// and the two directions have opposite signs on x or y. The stop sits at the shared
		/// corner, is linked between head and tail, and takes its angle from head by the point rule
		/// in VectorData.Angle; the check then repeats between stop and tail, so one corner can
		/// collect several stops.
		/// </summary>
		private void ProcessVertex(VectorData head, VectorData tail)
		{
			if (tail.Angle(data) - head.Angle(data) < 0)
			{
				// Nonzero lets stop points, whose Delta is zero, still give an axis direction to
				// the sign test; directions (1,1) and (-1,0) differ in x sign and qualify.
				if (Math.Sign(head.Nonzero(data).x) * Math.Sign(tail.Nonzero(data).x) == -1 || Math.Sign(head.Nonzero(data).y) * Math.Sign(tail.Nonzero(data).y) == -1)
				{
					VectorData stop = new VectorData(head.End, tail.Start, index);
					stop.SetHead(head.Index, data);
					stop.SetTail(tail.Index, data);
					data.Add(index, stop);
					index++;
					ProcessVertex(stop, stop.GetTail(data));
				}
			}
		}

		/// <summary>
		/// Linear scan in dictionary order by exact coordinate equality; GetOpenTail below matches
		/// end and tail link the same way.
		/// </summary>
		private VectorData GetOpenHead(Coord c)
		{
			foreach (KeyValuePair<int, VectorData> KVP in data)
				if (KVP.Value.Head == -1 && KVP.Value.Start == c)
					return KVP.Value;
			return null;
		}

		private VectorData GetOpenTail(Coord c)
		{
			foreach (KeyValuePair<int, VectorData> KVP in data)
				if (KVP.Value.Tail == -1 && KVP.Value.End == c)
					return KVP.Value;
			return null;
		}

		/// <summary>
		/// Maps the id to the current dictionary, overwriting any earlier entry, so it also
		/// re-registers after Clear or deserialization has replaced the dictionary.
		/// </summary>
		private void PopulateLookup()
		{
			if (this.id == 0)
			{
				int i = 1;
				while (managers.ContainsKey(i))
					i++;
				this.id = i;
			}
			if (managers.ContainsKey(id))
				managers[id] = this.data;
			else
				managers.Add(id, this.data);
		}

		private void DepopulateLookup() { }

		//=================
		//Iterator

		public VectorEnumerator GetEnumerator() { return new VectorEnumerator(this); }

		//=================
		//Nested Structures

		public struct VectorEnumerator
		{
			VectorManager manager;
			Dictionary<int, VectorData>.Enumerator enumerator;

			/// <summary>
			/// Provides Current and MoveNext so foreach works on a manager; each Current is a fresh
			/// handle over the live dictionary, and changing the dictionary mid-loop makes the next
			/// MoveNext throw.
			/// </summary>
			public VectorEnumerator(VectorManager manager)
			{
				this.manager = manager;
				enumerator = manager.data.GetEnumerator();
			}

			public Vector Current { get { return new Vector(enumerator.Current.Value, manager.data, manager.id); } }

			public bool MoveNext() { return enumerator.MoveNext(); }
		}

		//=================
		//Properties

		public int Count { get { return data.Count; } }

		//=================
		//Methods

		public void Clear()
		{
			// The old dictionary is emptied before being replaced, so handles that cached it see
			// no records; the new one is registered by the next Add.
			this.DepopulateLookup();
			data.Clear();
			data = new VectorDictionary();
			index = 1;
			if (vectorsChanged != null)
				vectorsChanged();
		}

		/// <summary>
		/// Matches by dictionary reference, so a handle from another manager with the same key is
		/// rejected.
		/// </summary>
		public bool Contains(Vector v) { return v.Data == data && data.ContainsKey(v.index); }

		/// <summary>
		/// Returns the first match in dictionary enumeration order, or Null.
		/// </summary>
		public Vector Find(Func<Vector, bool> predicate)
		{
			foreach (KeyValuePair<int, VectorData> KVP in data)
				if (predicate(new Vector(KVP.Value, data, this.id)))
					return new Vector(KVP.Value, data, this.id);
			return Null;
		}

		public List<Vector> FindAll(Func<Vector, bool> predicate)
		{
			List<Vector> output = new List<Vector>();
			foreach (KeyValuePair<int, VectorData> KVP in data)
				if (predicate(new Vector(KVP.Value, data, this.id)))
					output.Add(new Vector(KVP.Value, data, this.id));
			return output;
		}

		public void DoForAll(Action<Vector> action)
		{
			foreach (KeyValuePair<int, VectorData> KVP in data)
				action(new Vector(KVP.Value, data, this.id));
		}

		/// <summary>
		/// Returns the first intersecting segment in enumeration order, not the closest;
		/// CollisionCircleAll returns every hit.
		/// </summary>
		public Vector CollisionCircle(Coord center, double radius)
		{
			foreach (KeyValuePair<int, VectorData> KVP in data)
				if (Calc.SegCircle(KVP.Value.Start, KVP.Value.End, center, radius))
					return new Vector(KVP.Value, data, this.id);
			return Null;
		}

		public List<Vector> CollisionCircleAll(Coord center, double radius)
		{
			List<Vector> output = new List<Vector>();
			foreach (KeyValuePair<int, VectorData> KVP in data)
				if (Calc.SegCircle(KVP.Value.Start, KVP.Value.End, center, radius))
					output.Add(new Vector(KVP.Value, data, this.id));
			return output;
		}

		public List<Vector> CollisionBoxAll(Rectangle r)
		{
			List<Vector> output = new List<Vector>();
			foreach (KeyValuePair<int, VectorData> KVP in data)
				if (Calc.SegBox(KVP.Value.Start, KVP.Value.End, r.A, r.B))
					output.Add(new Vector(KVP.Value, data, this.id));
			return output;
		}

		/// <summary>
		/// Keeps the smallest parameter in [0, 1) from Calc.PointPSeg, so hits at or past end are
		/// ignored and on a tie the earlier record wins. With no hit nearest stays null, giving a
		/// handle with index 0 that does not Exist.
		/// </summary>
		public Vector CollisionRay(Coord start, Coord end)
		{
			double t = 1;
			double tMod;
			VectorData nearest = null;
			foreach (KeyValuePair<int, VectorData> KVP in data)
			{
				tMod = Calc.PointPSeg(start, end, KVP.Value.Start, KVP.Value.End, false, true);
				if (tMod >= 0 && tMod < t)
				{
					nearest = KVP.Value;
					t = tMod;
				}
			}
			return new Vector(nearest, data, this.id);
		}

		/// <summary>
		/// Appends to the caller's list without clearing it, in dictionary order rather than by
		/// distance.
		/// </summary>
		public void CollisionRayAll(Coord start, Coord end, List<Vector> output)
		{
			double tMod;
			foreach (KeyValuePair<int, VectorData> KVP in data)
			{
				tMod = Calc.PointPSeg(start, end, KVP.Value.Start, KVP.Value.End, false, true);
				if (tMod >= 0 && tMod < 1)
					output.Add(new Vector(KVP.Value, data, this.id));
			}
		}

		/// <summary>
		/// Records rejected by constraint are skipped before any intersection test.
		/// </summary>
		public Vector CollisionRay(Coord start, Coord end, Func<Vector, bool> constraint)
		{
			double t = 1;
			double tMod;
			VectorData nearest = null;
			foreach (KeyValuePair<int, VectorData> KVP in data)
			{
				if (!constraint(new Vector(KVP.Value, data, this.id)))
					continue;
				tMod = Calc.PointPSeg(start, end, KVP.Value.Start, KVP.Value.End, false, true);
				if (tMod >= 0 && tMod < t)
				{
					nearest = KVP.Value;
					t = tMod;
				}
			}
			return new Vector(nearest, data, this.id);
		}

		/// <summary>
		/// Each segment's box is grown by epsilon on every side, so a segment from (2,3) to (5,1)
		/// with epsilon 0.5 gives (1.5,0.5) to (5.5,3.5), and is tested against the shape's bounds
		/// swept by delta. Survivors pass the optional constraint, then shape.VectorSweep gives the
		/// time; the smallest time in [from, 1) wins.
		/// </summary>
		public Vector CollisionShapeSweep(IShape shape, Coord delta, Func<Vector, bool> constraint, double from = 0, double epsilon = 0)
		{
			double t = 1;
			double tMod;
			VectorData nearest = null;
			Vector h;

			Coord sweepMin = Coord.Min(shape.Bounds.A, shape.Bounds.A + delta);
			Coord sweepMax = Coord.Max(shape.Bounds.B, shape.Bounds.B + delta);
			Coord cMin, cMax;
			Coord cEpsilon = new Coord(epsilon, epsilon);
			foreach (KeyValuePair<int, VectorData> KVP in data)
			{
				cMin = KVP.Value.Min - cEpsilon;
				cMax = KVP.Value.Max + cEpsilon;
				if (!Calc.BoxBox(sweepMin, sweepMax, cMin, cMax, true))
					continue;
				h = new Vector(KVP.Value, data, id);
				if (constraint != null && !constraint(h))
					continue;
				tMod = shape.VectorSweep(h, delta, true, epsilon); //rays for now, as currently unknown segment to shape absalute collision
				if (tMod >= from && tMod < t)
				{
					nearest = KVP.Value;
					t = tMod;
				}
			}
			return new Vector(nearest, data, this.id);
		}

		//=================
		//Serialiable
		public void OnBeforeSerialize() { this.DepopulateLookup(); }

		/// <summary>
		/// Re-registers the dictionary so handles resolve by dictKey again, then removes points
		/// with points as head, tail and head's head. Candidates are gathered first because
		/// removing inside the foreach would break enumeration, and removal does not cascade, so
		/// only listed records go.
		/// </summary>
		public void OnAfterDeserialize()
		{
			this.PopulateLookup();
			List<Vector> depopulate = new List<Vector>();
			foreach (Vector v in this)
				if (v.IsPoint)
					if (v.Head.IsPoint)
						if (v.Tail.IsPoint)
							if (v.Head.Head.IsPoint)
								depopulate.Add(v);

			foreach (Vector v in depopulate)
				this.Remove(v.Access, false, false);
			if (vectorsChanged != null)
				vectorsChanged();
		}

		/// <summary>
		/// Rebinds handles when the registry no longer maps this id to this dictionary. Returns
		/// false unchanged if the mapping is already right or any handle carries another manager
		/// key; otherwise takes a fresh id and rewrites every handle in place, keeping its record
		/// key and cached dictionary.
		/// </summary>
		public bool RecoverLookup(List<List<Vector>> lists)
		{
			if (//id exists
				managers.ContainsKey(id)
				//our data is in the id spot
				&& managers[id] == data)
				return false;
			//ids must be initialized into our current id
			foreach (List<Vector> list in lists)
				foreach (Vector v in list)
					if (v.dictKey != this.id)
						return false;
			this.id = 0; //reset to zero so that populate can set it to a good spot
			PopulateLookup();
			for (int i = 0; i < lists.Count; i++) //set all ids to our id
				for (int j = 0; j < lists[i].Count; j++)
				{
					Vector v = lists[i][j];
					lists[i][j] =
						new Vector()
						{
							data = v.data,
							index = v.index,
							dictKey = this.id
						};
				}
			return true;
		}
	}

	/***VectorData***/

	[Serializable]
	sealed private class VectorData
	{
		//=================
		//Fields

		[SerializeField]
		private int index; //index in the dictionary
		[SerializeField]
		private Coord start;
		[SerializeField]
		private Coord end;
		[SerializeField]
		private int head; //connection to previous segment vector
		[SerializeField]
		private int tail; //connection to next segment vector

		//=================
		//Constructor

		internal VectorData(Coord start, Coord end, int index)
		{
			this.start = start;
			this.end = end;
			// -1 on both links marks an unconnected record; Process links it after insertion.
			head = tail = -1;
			this.index = index;
		}

		//=================
		//Methods

		static void Join(VectorData head, VectorData tail)
		{
			// Joins only when both sides are free, so an existing link is never overwritten;
			// SetHead and SetTail detach first.
			if (head.tail == -1 && tail.head == -1)
			{
				head.tail = tail.index;
				tail.head = head.index;
			}
		}

		static void Disjoin(VectorData head, VectorData tail)
		{
			if (head == null || tail == null)
				return;
			// Only a mutual link is cleared; a one-sided pair is left as it is.
			if (head.tail == tail.index && tail.head == head.index)
			{
				head.tail = -1;
				tail.head = -1;
			}
		}

		//=================
		//Public Properties

		public int Index { get { return index; } }
		public double X1 { get { return start.x; } }
		public double Y1 { get { return start.y; } }
		public double X2 { get { return end.x; } }
		public double Y2 { get { return end.y; } }
		public double DX { get { return end.x - start.x; } }
		public double DY { get { return end.y - start.y; } }
		/// <summary>
		/// Exact coordinate equality; ProcessVertex creates such records as corner stops.
		/// </summary>
		public bool IsPoint { get { return start == end; } }
		public Coord Start { get { return start; } }
		public Coord End { get { return end; } }
		public Coord Min { get { return new Coord(start.x < end.x ? start.x : end.x, start.y < end.y ? start.y : end.y); } }
		public Coord Max { get { return new Coord(start.x > end.x ? start.x : end.x, start.y > end.y ? start.y : end.y); } }
		public Coord Delta { get { return end - start; } }
		/// <summary>
		/// A point has no Delta direction, so it gets one of four axis unit vectors chosen by the
		/// quadrant of its derived angle; a segment gets its normalised Delta.
		/// </summary>
		public Coord Normalized(VectorDictionary data)
		{
			return IsPoint
				? Calc.Split(Angle(data).Quadrant, new Coord(1, 0), new Coord(0, 1), new Coord(-1, 0), new Coord(0, -1), "Invalid vector point.")
				: Delta.Norm;
		}
		/// <summary>
		/// A segment's Delta is returned unscaled; callers such as ProcessVertex use only its
		/// signs.
		/// </summary>
		public Coord Nonzero(VectorDictionary data) { return IsPoint ? Normalized(data) : Delta; }
		public double LengthSqr { get { return Delta.LengthSqr; } }
		public double Length { get { return Delta.Length; } }
		/// <summary>
		/// A point takes its direction from its head record: an orthogonal head angle is turned
		/// right, any other is rounded down to a multiple of 90, so 135 gives 90, 45 gives 0 and
		/// -45 gives -90.
		/// </summary>
		public Angle Angle(VectorDictionary data)
		{
			if (IsPoint)
			{
				Angle a = GetHead(data).Angle(data);
				if (a.IsOrtho)
					return a.TurnRight;
				return new Angle(Math.Floor((double)a / 90) * 90);
			}
			return new Angle(Delta);
		}
		public int Head { get { return head; } }
		public int Tail { get { return tail; } }

		/// <summary>
		/// Detaches any current head, then links only when this Start equals that record's End,
		/// first freeing that record's old tail; a non-matching key or -1 leaves the head at -1.
		/// </summary>
		public void SetHead(int value, VectorDictionary data)
		{
			if (value == head)
				return;
			if (head != -1)
				Disjoin(GetHead(data), this);
			if (value != -1 && this.Start == data[value].End)
			{
				if (data[value].tail != -1)
					Disjoin(data[value], data[data[value].tail]);
				Join(data[value], this);
			}
		}

		/// <summary>
		/// Links only when this End equals the target's Start; after the old tail is detached, a
		/// non-matching target leaves the tail at -1.
		/// </summary>
		public void SetTail(int value, VectorDictionary data)
		{
			if (value == tail)
				return;
			if (tail != -1)
				Disjoin(this, GetTail(data));
			if (value != -1 && this.End == data[value].Start)
			{
				if (data[value].head != -1)
					Disjoin(data[value], data[data[value].head]);
				Join(this, data[value]);
			}
		}

		/// <summary>
		/// Missing keys, including -1, give null instead of throwing.
		/// </summary>
		public VectorData GetHead(VectorDictionary data) { return data.ContainsKey(head) ? data[head] : null; }
		public VectorData GetTail(VectorDictionary data) { return data.ContainsKey(tail) ? data[tail] : null; }

		/// <summary>
		/// Turn from the head's direction to this one, so head at 30 and this at 75 give 45; 0
		/// without a head.
		/// </summary>
		public Angle HeadAngle(VectorData head, VectorDictionary data)
		{
			if (head != null)
				return Angle(data) - GetHead(data).Angle(data);
			return new Angle(0);
		}

		public Angle TailAngle(VectorData tail, VectorDictionary data)
		{
			if (tail != null)
				return GetTail(data).Angle(data) - Angle(data);
			return new Angle(0);
		}

		/// <summary>
		/// Halfway between this direction and the head's, turned left; without a head, this
		/// direction turned left.
		/// </summary>
		public Angle HeadVertexNormal(VectorDictionary data)
		{
			if (GetHead(data) != null)
				return Angle(data).Lerp(GetHead(data).Angle(data), .5).TurnLeft;
			return Angle(data).TurnLeft;
		}

		public Angle TailVertexNormal(VectorDictionary data)
		{
			if (GetTail(data) != null)
				return Angle(data).Lerp(GetTail(data).Angle(data), .5).TurnLeft;
			return Angle(data).TurnLeft;
		}

		/// <summary>
		/// Same bisector rule as the vertex normals, with any record as the other side.
		/// </summary>
		public Angle VertexAngle(VectorData v, VectorDictionary data) { return Angle(data).Lerp(v.Angle(data), .5).TurnLeft; }

		/// <summary>
		/// Follows tail links at most count times: true on reaching this record again, false on a
		/// missing link; the bound ends the walk in a cycle that excludes this record.
		/// </summary>
		public bool FormsLoop(int count, VectorDictionary data)
		{
			VectorData target = GetTail(data);
			for (int i = 0; i < count; i++)
			{
				if (target == null)
					return false;
				if (target == this)
					return true;
				target = target.GetTail(data);
			}
			return false;
		}

		/// <summary>
		/// Points are replaced by their axis unit vector so zero-length stops can still be
		/// compared.
		/// </summary>
		public bool IsParallel(VectorData access, int direction, VectorDictionary data)
		{
			Coord current, other;
			if (IsPoint)
				current = this.Normalized(data);
			else
				current = Delta;
			if (access.IsPoint)
				other = access.Normalized(data);
			else
				other = access.Delta;
			return current.IsParallel(other);
		}

		/// <summary>
		/// Clears both links through the setters, which also clear the neighbours' matching links.
		/// </summary>
		public void Unlink(VectorDictionary data)
		{
			if (head != -1)
				SetHead(-1, data);
			if (tail != -1)
				SetTail(-1, data);
		}
	}
}

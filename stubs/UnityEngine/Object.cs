// Stand-in for the game engine's object model (objects, components, game objects, transforms): only the
// types and members the game's scripts call. Messages, destroys and the frame loop live in EngineLoop.cs,
// cloning in EngineCloner.cs. Bookkeeping fields are [NonSerialized] so Instantiate does not copy them.
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public class Object {
    [NonSerialized] internal int id;
    [NonSerialized] internal bool destroyed;
    string objectName;

    public Object() { id = ++Engine.LastId; }

    // A component's name is its game object's.
    public string name {
      get { var c = this as Component; return c != null && c.go != null ? c.go.name : objectName; }
      set { var c = this as Component; if (c != null && c.go != null) c.go.name = value; else objectName = value; }
    }
    public HideFlags hideFlags { get; set; }
    public int GetInstanceID() => id;
    public override string ToString() => name + " (" + GetType().FullName + ")";

    public static void Destroy(Object o) => Engine.Destroy(o);
    public static void DestroyImmediate(Object o) => Engine.DestroyNow(o);
    public static void DontDestroyOnLoad(Object o) => SceneManager.DontDestroy(o);

    public static T Instantiate<T>(T original) where T : Object => (T)EngineCloner.Instantiate(original, null, true, false, default, default);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineCloner.Instantiate(original, parent, false, false, default, default);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)EngineCloner.Instantiate(original, parent, worldPositionStays, false, default, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)EngineCloner.Instantiate(original, null, true, true, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)EngineCloner.Instantiate(original, parent, true, true, position, rotation);
    public static Object Instantiate(Object original) => EngineCloner.Instantiate(original, null, true, false, default, default);

    public static T FindObjectOfType<T>() where T : Object { var l = Engine.FindAll<T>(true); return l.Count > 0 ? l[0] : null; }
    public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll<T>(false).ToArray();

    // Fake null: a destroyed object equals null and converts to false.
    public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
    public static bool operator ==(Object a, Object b) {
      bool an = (object)a == null, bn = (object)b == null;
      if (an && bn) return true;
      if (bn) return a.destroyed;
      if (an) return b.destroyed;
      return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
    public override int GetHashCode() => id;
  }

  public class Component : Object {
    [NonSerialized] internal GameObject go;
    // awoken: Awake ran; live: OnEnable ran and OnDisable did not since; queued/started: Start.
    [NonSerialized] internal bool awoken, live, queued, started;
    [NonSerialized] internal Action[] messages;

    public GameObject gameObject => go;
    public Transform transform => go.tr;
    public string tag { get => go.tag; set => go.tag = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(go.GetComponents<T>()); }
    public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
    public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => go.GetComponentsInChildren(includeInactive, result);
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
  }

  public class Behaviour : Component {
    bool isEnabled = true;
    public bool enabled { get => isEnabled; set { if (isEnabled == value) return; isEnabled = value; Engine.EnabledChanged(this); } }
    public bool isActiveAndEnabled => live;
  }

  public class MonoBehaviour : Behaviour {
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
    public Coroutine StartCoroutine(string methodName) {
      var m = Engine.FindMethod(GetType(), methodName, typeof(IEnumerator));
      if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
      IEnumerator routine;
      try { routine = (IEnumerator)m.Invoke(this, null); }
      catch (System.Reflection.TargetInvocationException e) { Engine.LogException(e.InnerException); return null; }
      return Engine.StartCoroutine(this, routine, methodName);
    }
    public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);
    public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.InvokeRepeating(this, methodName, time, repeatRate);
  }

  public class ScriptableObject : Object { }

  public class GameObject : Object {
    [NonSerialized] internal readonly List<Component> comps = new List<Component>();
    [NonSerialized] internal Transform tr;
    [NonSerialized] internal bool active = true, template;
    [NonSerialized] internal SceneData home; // the scene of a root object

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, true) { Attach(new Transform()); Engine.PlaceRoot(this); }
    public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
    // A bare object without a transform or a scene; EngineCloner completes it.
    internal GameObject(string name, bool bare) { this.name = name; template = Engine.Templating > 0; }

    public Transform transform => tr;
    /// <summary>
    /// Any int is stored here, unlike Unity, which rejects a layer outside 0..31 with an error.
    /// </summary>
    public int layer { get; set; }
    /// <summary>
    /// Any string is kept as the tag here, unlike Unity, which throws when the tag is not defined
    /// in the project.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (tr.par == null || tr.par.go.activeInHierarchy);
    public Scene scene => new Scene(Home);

    internal SceneData Home { get { var t = tr; while (t.par != null) t = t.par; return t.go.home; } }

    public void SetActive(bool value) {
      if (active == value) return;
      bool was = activeInHierarchy;
      active = value;
      if (activeInHierarchy != was) Engine.ActiveChanged(this, !was);
    }

    internal void Attach(Component c) {
      c.go = this;
      comps.Add(c);
      if (c is Transform t) tr = t;
      Engine.All.Add(c);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    // Adds the [RequireComponent] types first; a RectTransform replaces the Transform.
    internal Component AddComponent(Type type) {
      foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
        foreach (var need in r.types)
          if (need != null && GetComponent(need) == null) AddComponent(need);
      if (typeof(Transform).IsAssignableFrom(type)) {
        if (type == typeof(RectTransform) && !(tr is RectTransform)) ReplaceTransform(new RectTransform());
        return tr;
      }
      var c = (Component)Activator.CreateInstance(type, true);
      Attach(c);
      Engine.Added(c);
      return c;
    }

    void ReplaceTransform(RectTransform rt) {
      var old = tr;
      rt.lp = old.lp; rt.lr = old.lr; rt.ls = old.ls; rt.par = old.par;
      rt.kids.AddRange(old.kids);
      foreach (var k in rt.kids) k.par = rt;
      if (old.par != null) old.par.kids[old.par.kids.IndexOf(old)] = rt;
      comps[comps.IndexOf(old)] = rt;
      rt.go = this;
      tr = rt;
      Engine.All.Add(rt);
      old.destroyed = true;
    }

    internal Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
    public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
    public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T t) l.Add(t); return l.ToArray(); }

    // Self first, then the children depth-first; inactive objects only when asked.
    void Collect<T>(List<T> list, bool inactive, bool one) {
      if (!inactive && !active) return;
      foreach (var c in comps) if (c is T t) { list.Add(t); if (one) return; }
      foreach (var k in tr.kids) { k.go.Collect(list, inactive, one); if (one && list.Count > 0) return; }
    }
    public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
    // The object it is called on is always searched; includeInactive decides which children are.
    public T GetComponentInChildren<T>(bool includeInactive) {
      var l = new List<T>(1);
      foreach (var c in comps) if (c is T t) return t;
      if (includeInactive || activeInHierarchy) Collect(l, includeInactive, true);
      return l.Count > 0 ? l[0] : default;
    }
    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
    public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) {
      results.Clear();
      if (includeInactive || activeInHierarchy) Collect(results, includeInactive, false);
    }
    public T GetComponentInParent<T>() {
      for (var t = tr; t != null; t = t.par)
        if (t.go.activeInHierarchy) foreach (var c in t.go.comps) if (c is T x) return x;
      return default;
    }

    // An active object by name, or by path "A/B/C" that may begin below a root ("/A/B" begins at a root);
    // below the path's first object, which must be active, the path goes on through inactive children too.
    public static GameObject Find(string name) {
      bool fromRoot = name.StartsWith("/");
      var parts = name.Trim('/').Split('/');
      foreach (var g in Engine.Roots()) { var r = FindPath(g, parts, fromRoot); if (r != null) return r; }
      return null;
    }
    static GameObject FindPath(GameObject g, string[] parts, bool here) {
      if (!g.active) return null;
      if (g.name == parts[0]) { var r = Descend(g, parts, 1); if (r != null) return r; }
      if (here) return null;
      foreach (var k in g.tr.kids) { var r = FindPath(k.go, parts, false); if (r != null) return r; }
      return null;
    }
    static GameObject Descend(GameObject g, string[] parts, int i) {
      if (i == parts.Length) return g;
      foreach (var k in g.tr.kids)
        if (k.go.name == parts[i]) { var r = Descend(k.go, parts, i + 1); if (r != null) return r; }
      return null;
    }

    /// <summary>
    /// An undefined tag gives an empty array here, unlike Unity, which throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) {
      var l = new List<GameObject>();
      foreach (var g in Engine.Roots()) WithTag(g, tag, l);
      return l.ToArray();
    }
    static void WithTag(GameObject g, string tag, List<GameObject> l) {
      if (!g.active) return;
      if (g.tag == tag) l.Add(g);
      foreach (var k in g.tr.kids) WithTag(k.go, tag, l);
    }
  }

  // Local position/rotation/scale; world values are composed through the parents.
  public class Transform : Component, IEnumerable {
    internal Vector3 lp = Vector3.zero;
    internal Quaternion lr = Quaternion.identity;
    internal Vector3 ls = Vector3.one;
    [NonSerialized] internal Transform par;
    [NonSerialized] internal List<Transform> kids = new List<Transform>();

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 localEulerAngles { get => ToEuler(lr); set => lr = Quaternion.Euler(value.x, value.y, value.z); }
    public Vector3 position { get => par == null ? lp : par.TransformPoint(lp); set => lp = par == null ? value : par.InverseTransformPoint(value); }
    public Quaternion rotation { get => par == null ? lr : par.rotation * lr; set => lr = par == null ? value : Inverse(par.rotation) * value; }
    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    internal Vector3 lossyScale => par == null ? ls : Mul(par.lossyScale, ls);

    public Vector3 TransformPoint(Vector3 p) { var q = lp + lr * Mul(ls, p); return par == null ? q : par.TransformPoint(q); }
    internal Vector3 InverseTransformPoint(Vector3 p) {
      var q = par == null ? p : par.InverseTransformPoint(p);
      var r = Inverse(lr) * (q - lp);
      return new Vector3(Div(r.x, ls.x), Div(r.y, ls.y), Div(r.z, ls.z));
    }
    internal void SetLossyScale(Vector3 s) {
      var p = par == null ? Vector3.one : par.lossyScale;
      ls = new Vector3(Div(s.x, p.x), Div(s.y, p.y), Div(s.z, p.z));
    }

    public Transform parent { get => par; set => SetParent(value, true); }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays) {
      if (ReferenceEquals(p, par)) return;
      Vector3 wp = position, ws = lossyScale;
      Quaternion wr = rotation;
      bool was = go.activeInHierarchy;
      var scene = go.Home;
      if (par != null) par.kids.Remove(this); else scene?.roots.Remove(go);
      go.home = null;
      par = p;
      if (p != null) p.kids.Add(this);
      else if (scene != null) { scene.roots.Add(go); go.home = scene; }
      if (worldPositionStays) { position = wp; rotation = wr; SetLossyScale(ws); }
      if (go.activeInHierarchy != was) Engine.ActiveChanged(go, !was);
    }

    public int childCount => kids.Count;
    public Transform GetChild(int i) => kids[i];
    // A relative path; inactive children are found.
    public Transform Find(string n) => FindPath(this, n.Split('/'), 0);
    static Transform FindPath(Transform t, string[] parts, int i) {
      if (i == parts.Length) return t;
      foreach (var k in t.kids) if (k.go.name == parts[i]) { var r = FindPath(k, parts, i + 1); if (r != null) return r; }
      return null;
    }

    public int GetSiblingIndex() => par != null ? par.kids.IndexOf(this) : go.home != null ? go.home.roots.IndexOf(go) : 0;
    public void SetSiblingIndex(int i) { if (par != null) Move(par.kids, this, i); else if (go.home != null) Move(go.home.roots, go, i); }
    public void SetAsFirstSibling() => SetSiblingIndex(0);
    static void Move<T>(List<T> list, T x, int i) { list.Remove(x); list.Insert(Math.Clamp(i, 0, list.Count), x); }

    /// <summary>
    /// Walks a copy of the children taken when the loop starts, so reparenting inside a foreach
    /// still visits every child. Unity's enumerator reads the live child list by index instead.
    /// </summary>
    public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

    static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    static float Div(float a, float b) => b == 0 ? 0 : a / b;
    static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    // Euler angles in degrees, 0..360, for the engine's Z-then-X-then-Y rotation order.
    static Vector3 ToEuler(Quaternion q) {
      float sx = Math.Clamp(2 * (q.w * q.x - q.y * q.z), -1f, 1f), x = MathF.Asin(sx), y, z;
      if (MathF.Abs(sx) < 0.9999f) {
        y = MathF.Atan2(2 * (q.x * q.z + q.w * q.y), 1 - 2 * (q.x * q.x + q.y * q.y));
        z = MathF.Atan2(2 * (q.x * q.y + q.w * q.z), 1 - 2 * (q.x * q.x + q.z * q.z));
      } else {
        y = MathF.Atan2(-2 * (q.x * q.z - q.w * q.y), 1 - 2 * (q.y * q.y + q.z * q.z));
        z = 0;
      }
      return new Vector3(Degrees(x), Degrees(y), Degrees(z));
    }
    static float Degrees(float r) { var d = r * 180f / MathF.PI % 360f; return d < 0 ? d + 360f : d; }
  }

  public class RectTransform : Transform {
    public enum Edge { Left, Right, Top, Bottom }
    public enum Axis { Horizontal, Vertical }
    Vector2 size = new Vector2(100, 100);
    /// <summary>
    /// Always centred on the pivot, with sizeDelta as its size. In Unity that holds only for a
    /// (0.5, 0.5) pivot with both anchors at one point.
    /// </summary>
    public Rect rect => new Rect(-size.x / 2, -size.y / 2, size.x, size.y);
    public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
    public Vector2 sizeDelta { get => size; set => size = value; }
    /// <summary>
    /// A stored value with no link to position or size. In Unity, setting offsetMin moves the
    /// lower-left corner and changes sizeDelta and anchoredPosition.
    /// </summary>
    public Vector2 offsetMin { get; set; }
    /// <summary>
    /// Sets sizeDelta on that axis directly, which matches Unity only when the anchors on that axis
    /// meet.
    /// </summary>
    public void SetSizeWithCurrentAnchors(Axis axis, float s) { if (axis == Axis.Horizontal) size.x = s; else size.y = s; }
  }
}

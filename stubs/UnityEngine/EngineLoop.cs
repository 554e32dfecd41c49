// Stand-in only: the engine's side of the object lifecycle and the player loop (messages by name,
// Start queue, fixed steps, coroutines, InvokeRepeating, deferred destroys). The real engine keeps this
// in native code; the game's scripts never see this class.
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  internal static class Engine {
    internal static int LastId, FrameCount;
    // > 0 while a Resources asset builds: what is made then is an inert template.
    internal static int Templating;
    // While a scene builds: the scene that receives new objects, and the components whose Awake waits.
    internal static SceneData Building;
    internal static List<Component> Deferred;
    // Every component ever attached, in creation order (destroyed ones are dropped at the end of a frame).
    internal static readonly List<Component> All = new List<Component>();

    const int Awake = 0, OnEnable = 1, Start = 2, FixedUpdate = 3, Update = 4, LateUpdate = 5, OnDisable = 6, OnDestroy = 7;
    static readonly string[] names = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
    static readonly Dictionary<Type, MethodInfo[]> methods = new Dictionary<Type, MethodInfo[]>();
    static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>(), orderOf = new Dictionary<Type, int>();
    static readonly List<Component> starts = new List<Component>(), updatables = new List<Component>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<Repeat> repeats = new List<Repeat>();
    static readonly List<Object> doomed = new List<Object>();
    static bool purge;

    sealed class Repeat { public MonoBehaviour owner; public Action act; public double next; public float rate; }

    // ---- messages

    internal static MethodInfo FindMethod(Type type, string name, Type returns) {
      for (var t = type; t != null && t != typeof(Object); t = t.BaseType) {
        var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
        // The nearest declared method of that name decides the result, so a Start that returns
        // IEnumerator gives null here and is never called, unlike Unity, which runs such a Start
        // as a coroutine.
        if (m != null) return m.ReturnType == returns ? m : null;
      }
      return null;
    }

    static MethodInfo[] Methods(Type type) {
      if (!methods.TryGetValue(type, out var r)) {
        r = new MethodInfo[names.Length];
        for (int i = 0; i < names.Length; i++) r[i] = FindMethod(type, names[i], typeof(void));
        methods[type] = r;
      }
      return r;
    }

    static Action Handler(Component c, int message) {
      if (c.messages == null) {
        var m = Methods(c.GetType());
        c.messages = new Action[m.Length];
        for (int i = 0; i < m.Length; i++) if (m[i] != null) c.messages[i] = (Action)Delegate.CreateDelegate(typeof(Action), c, m[i]);
      }
      return c.messages[message];
    }

    static void Send(Component c, int message) { var a = Handler(c, message); if (a != null) Call(a); }

    static void Call(Action a) { try { a(); } catch (Exception e) { LogException(e); } }

    internal static void LogException(Exception e) => Debug.Emit("Error", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

    // ---- lifecycle

    static bool Enabled(Component c) => !(c is Behaviour b) || b.enabled;

    // A component just added by AddComponent.
    internal static void Added(Component c) {
      if (c.go.template) return;
      if (Deferred != null) { Deferred.Add(c); return; }
      if (c.go.activeInHierarchy) Wake(c);
    }

    // The root of a tree just made by Instantiate.
    internal static void Created(GameObject root) {
      if (root.template) return;
      if (Deferred != null) { AddTree(root, Deferred); return; }
      if (root.activeInHierarchy) ActivateTree(root);
    }
    static void AddTree(GameObject g, List<Component> list) { list.AddRange(g.comps); foreach (var k in g.tr.kids) AddTree(k.go, list); }

    // After a scene's build: Awake (+OnEnable) for what it made, in creation order.
    internal static void WakeAll(List<Component> list) { foreach (var c in list) if (!c.destroyed && c.go.activeInHierarchy) Wake(c); }

    internal static void PlaceRoot(GameObject g) {
      if (g.template) return;
      var s = Building ?? SceneManager.active ?? SceneManager.Untitled();
      s.roots.Add(g); g.home = s;
    }

    static void Wake(Component c) {
      if (c.destroyed) return;
      if (!c.awoken) { c.awoken = true; Send(c, Awake); }
      if (!c.destroyed && Enabled(c) && c.go.activeInHierarchy) Enable(c);
    }

    static void Enable(Component c) {
      if (c.live) return;
      c.live = true;
      Send(c, OnEnable);
      if (c.started || c.queued) return;
      var m = Methods(c.GetType());
      if (m[Start] == null && m[FixedUpdate] == null && m[Update] == null && m[LateUpdate] == null) c.started = true;
      else { c.queued = true; starts.Add(c); }
    }

    static void Disable(Component c) {
      if (!c.live) return;
      c.live = false;
      Send(c, OnDisable);
    }

    internal static void ActiveChanged(GameObject g, bool nowActive) {
      if (g.template || Deferred != null) return;
      if (nowActive) ActivateTree(g); else DeactivateTree(g);
    }

    static void ActivateTree(GameObject g) {
      foreach (var c in g.comps.ToArray()) { if (!g.activeInHierarchy) return; Wake(c); }
      foreach (var k in g.tr.kids.ToArray()) if (k.go.active && g.activeInHierarchy) ActivateTree(k.go);
    }

    static void DeactivateTree(GameObject g) {
      foreach (var c in g.comps.ToArray()) { Disable(c); if (c is MonoBehaviour m) StopCoroutines(m, null); }
      foreach (var k in g.tr.kids.ToArray()) if (k.go.active) DeactivateTree(k.go);
    }

    internal static void EnabledChanged(Behaviour b) {
      if (b.go == null || b.go.template || Deferred != null || !b.awoken || !b.go.activeInHierarchy) return;
      if (b.enabled) Enable(b); else Disable(b);
    }

    // ---- destroy

    internal static void Destroy(Object o) { if (o && !doomed.Contains(o)) doomed.Add(o); }

    internal static void DestroyNow(Object o) {
      if (!o) return;
      purge = true;
      if (o is GameObject g) {
        if (!g.template && g.activeInHierarchy) DeactivateTree(g);
        SendDestroy(g);
        if (g.tr.par != null) g.tr.par.kids.Remove(g.tr); else g.home?.roots.Remove(g);
        MarkDestroyed(g);
      } else if (o is Component c) {
        if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
        Disable(c);
        if (c is MonoBehaviour m) StopCoroutines(m, null);
        if (c.awoken) Send(c, OnDestroy);
        c.go.comps.Remove(c);
        c.destroyed = true;
      } else o.destroyed = true;
    }

    static void SendDestroy(GameObject g) {
      foreach (var c in g.comps.ToArray()) if (c.awoken && !c.destroyed) Send(c, OnDestroy);
      foreach (var k in g.tr.kids.ToArray()) SendDestroy(k.go);
    }

    static void MarkDestroyed(GameObject g) {
      g.destroyed = true;
      foreach (var c in g.comps) { c.destroyed = true; c.live = false; }
      foreach (var k in g.tr.kids) MarkDestroyed(k.go);
    }

    // ---- look-ups

    internal static List<T> FindAll<T>(bool first) where T : Object {
      var r = new List<T>();
      foreach (var c in All)
        if (c is T t && !c.destroyed && !c.go.template && c.go.activeInHierarchy) { r.Add(t); if (first) break; }
      return r;
    }

    // Root objects of the loaded scenes, then of the DontDestroyOnLoad scene.
    internal static List<GameObject> Roots() {
      var r = new List<GameObject>();
      foreach (var s in SceneManager.scenes) r.AddRange(s.roots);
      if (SceneManager.dontDestroy != null) r.AddRange(SceneManager.dontDestroy.roots);
      return r;
    }

    // ---- execution order

    internal static void SetOrder(Type type, int order) {
      orders[type] = order;
      orderOf.Clear();
      updatables.Sort(Compare);
    }

    static int Order(Type type) {
      if (!orderOf.TryGetValue(type, out var o)) {
        o = 0;
        for (var t = type; t != null; t = t.BaseType) if (orders.TryGetValue(t, out o)) break;
        orderOf[type] = o;
      }
      return o;
    }

    static int Compare(Component a, Component b) {
      int d = Order(a.GetType()).CompareTo(Order(b.GetType()));
      return d != 0 ? d : a.id.CompareTo(b.id);
    }

    // ---- the frame

    internal static void Frame() {
      FrameCount++;
      Time.unscaled = 1f / 60;
      Time.delta = Math.Min(Time.unscaled * Time.timeScale, Time.maximumDeltaTime);
      Time.now += Time.delta;
      SceneManager.RunPending();
      Input.NextFrame();
      RunStarts();
      while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6) {
        Time.fixedNow += Time.fixedDeltaTime;
        RunStarts();
        Time.inFixed = true;
        try { Phase(FixedUpdate); } finally { Time.inFixed = false; }
      }
      RunStarts();
      Phase(Update);
      RunCoroutines();
      RunRepeats();
      RunStarts();
      Phase(LateUpdate);
      for (int i = 0; i < doomed.Count; i++) DestroyNow(doomed[i]);
      doomed.Clear();
      // After the frame in which the game quits, every object is destroyed, as the engine does on closing.
      if (EngineHost.QuitRequested) foreach (var g in Roots()) DestroyNow(g);
      if (purge) {
        purge = false;
        All.RemoveAll(c => c.destroyed);
        updatables.RemoveAll(c => c.destroyed);
      }
    }

    // Start before the first FixedUpdate/Update/LateUpdate; what a Start makes starts too.
    static void RunStarts() {
      while (starts.Count > 0) {
        var batch = starts.ToArray();
        starts.Clear();
        Array.Sort(batch, Compare);
        foreach (var c in batch) {
          c.queued = false;
          if (c.destroyed || c.started || !c.live) continue;
          c.started = true;
          var m = Methods(c.GetType());
          if (m[FixedUpdate] != null || m[Update] != null || m[LateUpdate] != null) {
            int i = updatables.BinarySearch(c, Comparer<Component>.Create(Compare));
            updatables.Insert(i < 0 ? ~i : i, c);
          }
          Send(c, Start);
        }
      }
    }

    static void Phase(int message) {
      foreach (var c in updatables.ToArray()) {
        if (c.destroyed || !c.live) continue;
        var a = Handler(c, message);
        if (a != null) Call(a);
      }
    }

    // ---- coroutines

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method) {
      if (routine == null) return null;
      if (!owner.go.activeInHierarchy) {
        Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
        return null;
      }
      var co = new Coroutine { owner = owner, routine = routine, method = method };
      coroutines.Add(co);
      Step(co);
      return co;
    }

    internal static void StopCoroutines(MonoBehaviour owner, string method) {
      foreach (var co in coroutines) if (co.owner == (object)owner && (method == null || co.method == method)) co.done = true;
    }

    // Runs to the next yield and reads what it waits for.
    static void Step(Coroutine co) {
      co.lastFrame = FrameCount;
      co.waitFor = null;
      co.resumeAt = float.MinValue;
      bool more;
      try { more = co.routine.MoveNext(); } catch (Exception e) { LogException(e); more = false; }
      if (co.done) return;
      if (!more) {
        co.done = true;
        if (co.waiter != null && !co.waiter.done && co.waiter.waitFor == co) Step(co.waiter);
        return;
      }
      switch (co.routine.Current) {
        case WaitForSeconds w: co.resumeAt = Time.time + w.seconds; break;
        case Coroutine c: Wait(co, c); break;
        case IEnumerator e: Wait(co, StartCoroutine(co.owner, e, null)); break;
        case AsyncOperation op: co.waitFor = op; break;
      }
    }

    static void Wait(Coroutine co, Coroutine on) {
      if (on == null) return;
      co.waitFor = on;
      on.waiter = co;
    }

    // After Update: resume what waits for the next frame, elapsed seconds or a finished operation.
    static void RunCoroutines() {
      foreach (var co in coroutines.ToArray()) {
        if (co.done) continue;
        if (co.owner.destroyed) { co.done = true; continue; }
        if (co.lastFrame == FrameCount || Time.time < co.resumeAt) continue;
        if (co.waitFor is Coroutine c && !c.done) continue;
        if (co.waitFor is AsyncOperation op && !op.isDone) continue;
        Step(co);
      }
      coroutines.RemoveAll(c => c.done);
    }

    // ---- InvokeRepeating: at most one call a frame, on scaled time; keeps going until the owner is destroyed.

    internal static void InvokeRepeating(MonoBehaviour owner, string method, float time, float rate) {
      var m = FindMethod(owner.GetType(), method, typeof(void));
      if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called."); return; }
      repeats.Add(new Repeat { owner = owner, act = (Action)Delegate.CreateDelegate(typeof(Action), owner, m), next = Time.time + time, rate = rate });
    }

    static void RunRepeats() {
      repeats.RemoveAll(r => r.owner.destroyed);
      foreach (var r in repeats.ToArray()) {
        if (r.owner.destroyed || Time.time < r.next) continue;
        r.next += r.rate;
        Call(r.act);
      }
    }
  }
}

// Stand-in for the game engine's scene manager: only the types and members the game's scripts call.
// Scenes are registered by the host (EngineHost.RegisterScene) with a build action; a load or unload
// completes at the start of the next frame.
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
  // One loaded (or loading) copy of a scene; also the registry entry the copies are made from.
  internal sealed class SceneData {
    internal string name, path;
    internal int buildIndex;
    internal Action build;
    internal readonly List<GameObject> roots = new List<GameObject>();
    internal bool loaded, valid = true;
  }

  public struct Scene {
    internal SceneData d;
    internal Scene(SceneData d) { this.d = d; }
    public string name => d?.name;
    public string path => d?.path;
    public int buildIndex => d != null ? d.buildIndex : -1;
    public bool isLoaded => d != null && d.loaded;
    public bool IsValid() => d != null && d.valid;
    public GameObject[] GetRootGameObjects() => d == null ? new GameObject[0] : d.roots.ToArray();
    public static bool operator ==(Scene a, Scene b) => ReferenceEquals(a.d, b.d);
    public static bool operator !=(Scene a, Scene b) => !ReferenceEquals(a.d, b.d);
    public override bool Equals(object o) => o is Scene s && s == this;
    public override int GetHashCode() => d == null ? 0 : d.GetHashCode();
  }

  public enum LoadSceneMode { Single, Additive }

  public static class SceneManager {
    static readonly List<SceneData> registered = new List<SceneData>();
    // Loaded scenes, and those whose load completes next frame (isLoaded false until then).
    internal static readonly List<SceneData> scenes = new List<SceneData>();
    internal static SceneData active, dontDestroy;
    static readonly List<(SceneData scene, LoadSceneMode mode, bool unload, AsyncOperation op)> pending = new List<(SceneData, LoadSceneMode, bool, AsyncOperation)>();

    public static int sceneCount => scenes.Count;
    public static Scene GetActiveScene() => new Scene(active);
    public static bool SetActiveScene(Scene s) {
      if (!s.isLoaded || s.d == dontDestroy) return false;
      active = s.d;
      return true;
    }
    public static Scene GetSceneAt(int i) => new Scene(scenes[i]);
    public static Scene GetSceneByName(string n) => new Scene(scenes.Find(s => s.name == n));
    public static Scene GetSceneByPath(string p) => new Scene(scenes.Find(s => s.path == p));

    public static void LoadScene(string n, LoadSceneMode m = LoadSceneMode.Single) => Request(Registered(n), n, m);
    public static void LoadScene(int i) => Request(registered.Find(s => s.buildIndex == i), "#" + i, LoadSceneMode.Single);
    public static AsyncOperation LoadSceneAsync(string n, LoadSceneMode m = LoadSceneMode.Single) => Request(Registered(n), n, m);
    public static AsyncOperation UnloadSceneAsync(Scene s) {
      if (!s.IsValid() || !scenes.Contains(s.d)) return null;
      var op = new AsyncOperation();
      pending.Add((s.d, LoadSceneMode.Single, true, op));
      return op;
    }

    public static event Action<Scene, LoadSceneMode> sceneLoaded;
    public static event Action<Scene> sceneUnloaded;

    internal static void Register(string name, Action build, int buildIndex) {
      registered.RemoveAll(s => s.name == name);
      if (buildIndex < 0) { buildIndex = 0; foreach (var s in registered) buildIndex = Math.Max(buildIndex, s.buildIndex + 1); }
      registered.Add(new SceneData { name = name, path = "Assets/Scenes/" + name + ".unity", buildIndex = buildIndex, build = build, valid = false });
    }

    // By name, or by path with or without "Assets/" and ".unity" ("Scenes/GDCMenu").
    static SceneData Registered(string n) {
      n = Strip(n);
      return registered.Find(s => n.Contains("/") ? Strip(s.path) == n : s.name == n);
    }
    static string Strip(string p) {
      if (p.StartsWith("Assets/")) p = p.Substring(7);
      return p.EndsWith(".unity") ? p.Substring(0, p.Length - 6) : p;
    }

    static AsyncOperation Request(SceneData def, string asked, LoadSceneMode mode) {
      if (def == null) {
        Debug.LogError("Scene '" + asked + "' couldn't be loaded because it has not been added to the build settings.");
        return null;
      }
      var s = new SceneData { name = def.name, path = def.path, buildIndex = def.buildIndex, build = def.build };
      scenes.Add(s);
      var op = new AsyncOperation();
      pending.Add((s, mode, false, op));
      return op;
    }

    // At the start of a frame: the loads and unloads asked for before it.
    internal static void RunPending() {
      var ops = pending.ToArray();
      pending.Clear();
      foreach (var p in ops) {
        if (p.unload) Unload(p.scene); else Load(p.scene, p.mode);
        p.op.isDone = true;
      }
    }

    static void Load(SceneData s, LoadSceneMode mode) {
      if (!scenes.Contains(s)) return;
      if (mode == LoadSceneMode.Single) foreach (var o in scenes.ToArray()) if (o != s && o.loaded) Unload(o);
      if (mode == LoadSceneMode.Single || active == null) active = s;
      var made = new List<Component>();
      var (building, deferred) = (Engine.Building, Engine.Deferred);
      Engine.Building = s;
      Engine.Deferred = made;
      try { s.build?.Invoke(); }
      finally { Engine.Building = building; Engine.Deferred = deferred; }
      Engine.WakeAll(made);
      s.loaded = true;
      try { sceneLoaded?.Invoke(new Scene(s), mode); } catch (Exception e) { Engine.LogException(e); }
    }

    static void Unload(SceneData s) {
      if (!scenes.Contains(s)) return;
      foreach (var g in s.roots.ToArray()) Engine.DestroyNow(g);
      s.loaded = false;
      s.valid = false;
      scenes.Remove(s);
      if (active == s) active = scenes.Find(x => x.loaded);
      try { sceneUnloaded?.Invoke(new Scene(s)); } catch (Exception e) { Engine.LogException(e); }
    }

    // The empty scene the engine holds before any scene is loaded; a Single load unloads it.
    internal static SceneData Untitled() {
      active = new SceneData { name = "", path = "", buildIndex = -1, loaded = true, valid = true };
      scenes.Add(active);
      return active;
    }

    // DontDestroyOnLoad: a root object moves to the scene of that name, which is never unloaded.
    internal static void DontDestroy(Object o) {
      var g = o as GameObject ?? (o as Component)?.go;
      if (g == null || g.template) return;
      if (g.tr.par != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
      if (dontDestroy == null) dontDestroy = new SceneData { name = "DontDestroyOnLoad", path = "", buildIndex = -1, loaded = true };
      g.home?.roots.Remove(g);
      g.home = dontDestroy;
      dontDestroy.roots.Add(g);
    }
  }
}

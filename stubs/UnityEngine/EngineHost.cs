// Stand-in only: the side of the engine that the host program drives in the engine's place
// (scene and asset registration, the frame loop, input feed, paths, log sink). The real engine has
// no such class; the game's scripts never call it.
#pragma warning disable
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public static class EngineHost {
    /// Application.persistentDataPath, dataPath and version.
    public static string PersistentDataPath = "data";
    public static string DataPath = "data";
    public static string Version = "1.0";

    /// Registers a scene by name; its path is "Assets/Scenes/<name>.unity" and its build index the
    /// given one (or the next free one). When the scene loads, build() runs with the new scene as the
    /// target of `new GameObject`; Awake/OnEnable of what it made run after it returns.
    public static void RegisterScene(string name, Action build, int buildIndex = -1) => SceneManager.Register(name, build, buildIndex);

    /// Registers a Resources asset. build() runs once, on the first Resources.Load of the path, with
    /// messages suppressed: what it makes is an inert template outside every scene.
    public static void RegisterResource(string path, Func<Object> build) => Resources.Register(path, build);

    /// Runs a type's messages later (higher order) or earlier (lower) than the default 0 within each
    /// phase; subclasses inherit it unless set themselves. Equal orders run in creation order.
    public static void SetExecutionOrder(Type type, int order) => Engine.SetOrder(type, order);

    /// Frames run so far.
    public static int FrameCount => Engine.FrameCount;

    /// Runs one frame of 1/60 s of unscaled time: pending scene loads, input edges, Starts, fixed
    /// steps, Update, coroutines, InvokeRepeating, LateUpdate, then the destroys of the frame.
    public static void Frame() => Engine.Frame();

    /// Input for the frames that follow, until changed.
    public static void SetHeldKeys(IEnumerable<KeyCode> keys) => Input.SetKeys(keys);
    public static void SetAxis(string name, float value) => Input.SetAxis(name, value);
    public static void SetButton(string name, bool held) => Input.SetButton(name, held);
    public static void SetJoystickNames(params string[] names) => Input.SetJoysticks(names);

    /// Where Debug.Log, LogWarning and LogError go: (kind, message), kind "Log", "Warning" or "Error".
    /// Exceptions thrown by the game's messages arrive as "Error" with their stack trace.
    public static Action<string, string> LogSink = (kind, message) => Console.WriteLine(kind + ": " + message);

    /// The engine editor's scene camera, which Camera.current gives while set.
    public static Camera SceneCamera;

    /// Set by Application.Quit.
    public static bool QuitRequested;
  }
}

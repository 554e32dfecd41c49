// Stand-in for the game engine's time, input, application, debug, resources, prefs and the IMGUI event:
// only the types and members the game's scripts call. The host feeds input and paths through EngineHost.
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
  /// <summary>
  /// Engine services backed by state the host sets: Input swaps in the key and button sets given
  /// for the next frame at each NextFrame, Time reads internal clock fields, Debug hands text to
  /// the host's log sink, Resources builds each registered asset on first load, and PlayerPrefs
  /// keeps a text file.
  /// </summary>
  public class YieldInstruction {}
  public sealed class Coroutine : YieldInstruction {
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal string method;
    internal bool done;
    internal int lastFrame;
    internal float resumeAt;
    internal object waitFor;
    internal Coroutine waiter;
  }
  public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float s) { seconds = s; } }
  public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } }

  public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }
  [Flags] public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }
  // The IMGUI event being handled: the host's editor mode sets current for each event of its script.
  public sealed class Event {
    public static Event current { get; set; }
    public EventType type { get; set; } public KeyCode keyCode { get; set; } public EventModifiers modifiers { get; set; } public int button { get; set; }
    public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
    public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag;
    public bool shift => (modifiers & EventModifiers.Shift) != 0;
    public bool control => (modifiers & EventModifiers.Control) != 0;
    // A used event is handled: no one else acts on it.
    public void Use() { type = EventType.Used; }
  }
  public sealed class GUILayoutOption {}
  public sealed class ExitGUIException : Exception {}
  // ExitGUI ends the current GUI pass; whoever runs the pass catches the exception.
  public static class GUIUtility { public static void ExitGUI() { throw new ExitGUIException(); } }

  public static class Time {
    internal static double now, fixedNow;
    internal static float delta, unscaled;
    internal static bool inFixed;
    // Inside FixedUpdate, time is the fixed time and deltaTime the fixed step.
    public static float deltaTime => inFixed ? fixedDeltaTime : delta;
    public static float unscaledDeltaTime => unscaled;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float time => (float)(inFixed ? fixedNow : now);
    public static float fixedTime => (float)fixedNow;
    /// <summary>
    /// Starts at 0.8, unlike Unity, which starts at 1.
    /// </summary>
    public static float timeScale { get; set; } = 0.8f;
    public static float maximumDeltaTime { get; set; } = 0.3333333f;
  }

  public interface ILogger { bool logEnabled { get; set; } void Log(object m); }
  public static class Debug {
    sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; public void Log(object m) => Debug.Log(m); }
    public static ILogger logger { get; } = new Logger();
    public static void Log(object m) => Emit("Log", m);
    public static void Log(object m, Object ctx) => Emit("Log", m);
    public static void LogWarning(object m) => Emit("Warning", m);
    public static void LogError(object m) => Emit("Error", m);
    internal static void Emit(string kind, object m) { if (logger.logEnabled) EngineHost.LogSink?.Invoke(kind, m == null ? "Null" : m.ToString()); }
  }

  // Keys and buttons held this frame and the last one (for the Down/Up edges); axes as set.
  public static class Input {
    static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();
    static HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
    static readonly HashSet<string> nextButtons = new HashSet<string>();
    static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    static string[] joysticks = new string[0];

    public static bool GetKey(KeyCode k) => held.Contains(k);
    public static bool GetKeyDown(KeyCode k) => held.Contains(k) && !last.Contains(k);
    public static bool GetKeyUp(KeyCode k) => !held.Contains(k) && last.Contains(k);
    // A button ("Button0".."Button11") is also a virtual axis: 1 while held.
    public static float GetAxis(string a) => axes.TryGetValue(a, out var v) ? v : buttons.Contains(a) ? 1 : 0;
    /// <summary>
    /// An unknown name gives false here, where Unity throws as it does for GetAxis.
    /// </summary>
    public static bool GetButton(string b) => buttons.Contains(b);
    /// <summary>
    /// Always zero here: the scroll wheel is never read, unlike Unity.
    /// </summary>
    public static Vector2 mouseScrollDelta => default;
    public static bool anyKeyDown => held.Any(k => !last.Contains(k)) || buttons.Any(b => !lastButtons.Contains(b));
    public static string[] GetJoystickNames() => (string[])joysticks.Clone();

    internal static void SetKeys(IEnumerable<KeyCode> keys) => next = new HashSet<KeyCode>(keys);
    internal static void SetButton(string b, bool down) { if (down) nextButtons.Add(b); else nextButtons.Remove(b); }
    internal static void SetAxis(string a, float v) => axes[a] = v;
    internal static void SetJoysticks(string[] names) => joysticks = names ?? new string[0];
    internal static void NextFrame() {
      last = held; held = new HashSet<KeyCode>(next);
      lastButtons = buttons; buttons = new HashSet<string>(nextButtons);
    }
  }

  public static class Application {
    /// <summary>
    /// Fixed at true, where Unity gives false in the editor outside play mode.
    /// </summary>
    public static bool isPlaying => true;
    public static string dataPath => EngineHost.DataPath;
    public static string persistentDataPath => EngineHost.PersistentDataPath;
    public static string version => EngineHost.Version;
    public static int targetFrameRate { get; set; } = -1;
    /// <summary>
    /// Only sets the host's flag and returns, where Unity closes the player and ignores the call in
    /// the editor.
    /// </summary>
    public static void Quit() => EngineHost.QuitRequested = true;
  }

  public static class Screen {
    public static bool fullScreen { get; set; } = true;
    public static Resolution currentResolution { get; private set; } = Res(1920, 1080);
    /// <summary>
    /// A fixed list of three, where Unity lists the modes the monitor supports.
    /// </summary>
    public static Resolution[] resolutions => new[] { Res(1280, 720), Res(1600, 900), Res(1920, 1080) };
    public static void SetResolution(int w, int h, bool full) { currentResolution = Res(w, h); fullScreen = full; }
    static Resolution Res(int w, int h) => new Resolution { width = w, height = h };
  }
  public static class Cursor { public static bool visible { get; set; } = true; }
  public static class QualitySettings { public static int vSyncCount { get; set; } = 1; }

  // Assets registered by the host; each is built once, on first load, as an inert template.
  public static class Resources {
    static readonly Dictionary<string, Func<Object>> builders = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<string, Object> built = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
    static readonly List<string> paths = new List<string>();

    internal static void Register(string path, Func<Object> build) {
      if (!builders.ContainsKey(path)) paths.Add(path);
      builders[path] = build;
      built.Remove(path);
    }

    public static Object Load(string path) {
      if (built.TryGetValue(path, out var o)) return o;
      if (!builders.TryGetValue(path, out var build)) return null;
      Engine.Templating++;
      try { o = build(); } finally { Engine.Templating--; }
      return built[path] = o;
    }
    public static T Load<T>(string path) where T : Object {
      var o = Load(path);
      if (o is T t) return t;
      return o is GameObject g ? g.GetComponent<T>() : null;
    }
    public static T[] LoadAll<T>(string folder) where T : Object {
      var prefix = folder.Trim('/');
      var r = new List<T>();
      foreach (var p in paths.ToArray())
        if (prefix == "" || p.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase)) { var x = Load<T>(p); if (x != null) r.Add(x); }
      return r.ToArray();
    }
    /// <summary>
    /// Done at once and frees nothing, where Unity unloads assets no longer referenced,
    /// asynchronously.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
  }

  // Kept in PlayerPrefs.txt under persistentDataPath, a "key=value" line each (both escaped).
  public static class PlayerPrefs {
    static Dictionary<string, string> prefs;
    static string prefsPath;
    static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.txt");
    // Read again when the data folder changes (a new start in the same process).
    static Dictionary<string, string> Prefs {
      get {
        if (prefs != null && prefsPath == FilePath) return prefs;
        prefs = new Dictionary<string, string>();
        prefsPath = FilePath;
        if (File.Exists(FilePath))
          foreach (var line in File.ReadAllLines(FilePath)) {
            int i = line.IndexOf('=');
            if (i > 0) prefs[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
          }
        return prefs;
      }
    }
    public static string GetString(string k) => Prefs.TryGetValue(k, out var v) ? v : "";
    public static void SetString(string k, string v) => Prefs[k] = v;
    public static bool HasKey(string k) => Prefs.ContainsKey(k);
    /// <summary>
    /// The file is written only here, while Unity also saves PlayerPrefs on its own when the
    /// application quits.
    /// </summary>
    public static void Save() {
      Directory.CreateDirectory(EngineHost.PersistentDataPath);
      File.WriteAllLines(FilePath, Prefs.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
    }
  }

  // The engine's full key list (UIRebinder polls every value).
  public enum KeyCode {
    None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
    Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
    Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
    LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
    Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
    KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
    UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
    F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
    Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
    RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
    AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
    Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
    JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
    Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
    Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
    Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9,
    Joystick2Button10, Joystick2Button11, Joystick2Button12, Joystick2Button13, Joystick2Button14, Joystick2Button15, Joystick2Button16, Joystick2Button17, Joystick2Button18, Joystick2Button19,
    Joystick3Button0 = 390, Joystick3Button1, Joystick3Button2, Joystick3Button3, Joystick3Button4, Joystick3Button5, Joystick3Button6, Joystick3Button7, Joystick3Button8, Joystick3Button9,
    Joystick3Button10, Joystick3Button11, Joystick3Button12, Joystick3Button13, Joystick3Button14, Joystick3Button15, Joystick3Button16, Joystick3Button17, Joystick3Button18, Joystick3Button19,
    Joystick4Button0 = 410, Joystick4Button1, Joystick4Button2, Joystick4Button3, Joystick4Button4, Joystick4Button5, Joystick4Button6, Joystick4Button7, Joystick4Button8, Joystick4Button9,
    Joystick4Button10, Joystick4Button11, Joystick4Button12, Joystick4Button13, Joystick4Button14, Joystick4Button15, Joystick4Button16, Joystick4Button17, Joystick4Button18, Joystick4Button19,
    Joystick5Button0 = 430, Joystick5Button1, Joystick5Button2, Joystick5Button3, Joystick5Button4, Joystick5Button5, Joystick5Button6, Joystick5Button7, Joystick5Button8, Joystick5Button9,
    Joystick5Button10, Joystick5Button11, Joystick5Button12, Joystick5Button13, Joystick5Button14, Joystick5Button15, Joystick5Button16, Joystick5Button17, Joystick5Button18, Joystick5Button19,
    Joystick6Button0 = 450, Joystick6Button1, Joystick6Button2, Joystick6Button3, Joystick6Button4, Joystick6Button5, Joystick6Button6, Joystick6Button7, Joystick6Button8, Joystick6Button9,
    Joystick6Button10, Joystick6Button11, Joystick6Button12, Joystick6Button13, Joystick6Button14, Joystick6Button15, Joystick6Button16, Joystick6Button17, Joystick6Button18, Joystick6Button19,
    Joystick7Button0 = 470, Joystick7Button1, Joystick7Button2, Joystick7Button3, Joystick7Button4, Joystick7Button5, Joystick7Button6, Joystick7Button7, Joystick7Button8, Joystick7Button9,
    Joystick7Button10, Joystick7Button11, Joystick7Button12, Joystick7Button13, Joystick7Button14, Joystick7Button15, Joystick7Button16, Joystick7Button17, Joystick7Button18, Joystick7Button19,
    Joystick8Button0 = 490, Joystick8Button1, Joystick8Button2, Joystick8Button3, Joystick8Button4, Joystick8Button5, Joystick8Button6, Joystick8Button7, Joystick8Button8, Joystick8Button9,
    Joystick8Button10, Joystick8Button11, Joystick8Button12, Joystick8Button13, Joystick8Button14, Joystick8Button15, Joystick8Button16, Joystick8Button17, Joystick8Button18, Joystick8Button19,
  }

  [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
  public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }
  // attributes
  [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)] public abstract class PropertyAttribute : Attribute { }
  [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
  [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute {}
  /// <summary>
  /// These property attributes drop their arguments, where Unity keeps them in public fields
  /// (tooltip; min and max; header; height).
  /// </summary>
  public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string t) { } }
  public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float a, float b) { } }
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string h) { } }
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() {} public SpaceAttribute(float h) {} }
  public sealed class ExecuteInEditMode : Attribute {}
  // Read by AddComponent, which adds the named components first.
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { internal readonly Type[] types; public RequireComponent(Type t) { types = new[] { t }; } public RequireComponent(Type a, Type b) { types = new[] { a, b }; } }
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string n) {} }
  public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string n) {} }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// host &lt;scene&gt; &lt;events-file&gt; --editor: the engine editor's part for the level editor. Opens the
    /// level (its Awake and Start run as they do when a level loads), chooses the VectorEditor
    /// (EditorManager.InitEditor), and for each event of the script does what the editor's scene view
    /// does: sets Event.current, calls EditorManager.Step with the mouse in world units and the scene
    /// camera, runs the editor's ProcessInputs, then repaints (the selected Controller's gizmos) and
    /// prints the current layer's vectors.
    /// </summary>
    public static class EditorMode
    {
        /// <summary>
        /// One event of an event script: "&lt;event&gt; &lt;button or key&gt; [x y]" with event down, drag or up
        /// (a mouse button: 0 left, 1 right) or keydown or keyup (a KeyCode name), and the mouse
        /// position in world units (the last one when left out). "#" starts a comment.
        /// </summary>
        public struct EditorInput
        {
            public EventType type;
            public int button;
            public KeyCode key;
            public Vector2? mouse;
            public string text;
        }

        static readonly Dictionary<string, EventType> Types = new Dictionary<string, EventType> {
            { "down", EventType.MouseDown }, { "drag", EventType.MouseDrag }, { "up", EventType.MouseUp },
            { "keydown", EventType.KeyDown }, { "keyup", EventType.KeyUp }
        };

        public static List<EditorInput> Load(string path)
        {
            var events = new List<EditorInput>();
            int number = 0;
            foreach (string raw in File.ReadAllLines(path))
            {
                number++;
                string line = raw.Split('#')[0].Trim();
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                var input = new EditorInput { text = line };
                bool ok = (parts.Length == 2 || parts.Length == 4) && Types.TryGetValue(parts[0], out input.type);
                if (ok && (input.type == EventType.KeyDown || input.type == EventType.KeyUp))
                    ok = Enum.TryParse(parts[1], false, out input.key) && Enum.IsDefined(typeof(KeyCode), input.key);
                else if (ok)
                    ok = int.TryParse(parts[1], out input.button);
                if (ok && parts.Length == 4)
                {
                    ok = float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) &
                        float.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float y);
                    input.mouse = new Vector2(x, y);
                }
                if (!ok)
                    throw new FormatException($"event script line {number}: expected '<down|drag|up> <button> [x y]' or '<keydown|keyup> <Key> [x y]', got '{raw}'");
                events.Add(input);
            }
            return events;
        }

        public static int Run(string scene, string eventsFile)
        {
            List<EditorInput> events = Load(eventsFile);
            Content.Register();

            // The level opens as a level started on its own does: with the persistent objects and
            // the management scene, which load with it.
            DDObjectChecker.CheckDDOL();
            SceneManager.LoadScene(scene, LoadSceneMode.Single);
            LevelManager.LoadManagement();
            EditorManager manager = null;
            // LayerManager.Start loads the level's data and adds the editors to the Controller.
            for (int frame = 0; frame < 60 && (manager == null || manager.GetComponent<VectorEditor>() == null); frame++)
            {
                EngineHost.Frame();
                GameObject controller = GameObject.Find("Controller");
                manager = controller != null ? controller.GetComponent<EditorManager>() : null;
            }
            if (manager == null)
                throw new InvalidOperationException(scene + " has no Controller with an EditorManager");

            GameObject sceneCameraObject = new GameObject("SceneCamera");
            Camera sceneCamera = sceneCameraObject.AddComponent<Camera>();
            sceneCamera.orthographic = true;
            sceneCamera.orthographicSize = 540;
            sceneCameraObject.transform.position = new Vector3(0, 0, -10);
            EngineHost.SceneCamera = sceneCamera;

            manager.InitEditor<VectorEditor>();
            VectorEditor editor = (VectorEditor)manager.editor;
            Print("start", editor);

            // The modifier keys held, as the events carry them.
            var held = new HashSet<KeyCode>();
            Vector2 mouse = Vector2.zero;
            foreach (EditorInput input in events)
            {
                if (input.type == EventType.KeyDown)
                    held.Add(input.key);
                else if (input.type == EventType.KeyUp)
                    held.Remove(input.key);
                EventModifiers modifiers =
                    (held.Contains(KeyCode.LeftShift) || held.Contains(KeyCode.RightShift) ? EventModifiers.Shift : EventModifiers.None) |
                    (held.Contains(KeyCode.LeftControl) || held.Contains(KeyCode.RightControl) ? EventModifiers.Control : EventModifiers.None);
                mouse = input.mouse ?? mouse;

                Event.current = new Event { type = input.type, button = input.button, keyCode = input.key, modifiers = modifiers };
                manager.Step(new Coord(mouse.x, mouse.y), sceneCamera);
                editor.ProcessInputs();

                // The repaint that follows each event draws the gizmos of the selected Controller.
                Event.current = new Event { type = EventType.Repaint, modifiers = modifiers };
                var behaviours = new List<MonoBehaviour>();
                manager.GetComponents(behaviours);
                foreach (MonoBehaviour b in behaviours)
                    foreach (string message in new[] { "OnDrawGizmos", "OnDrawGizmosSelected" })
                        b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
                Print(input.text, editor);
            }
            return 0;
        }

        /// <summary>
        /// "event &lt;line&gt; tool=&lt;tool&gt; selected=&lt;n&gt;", then a line per vector of the current layer:
        /// "  vector (x,y) (x,y) &lt;kind&gt;", with " point" for a corner filler and " selected" when selected.
        /// </summary>
        static void Print(string text, VectorEditor editor)
        {
            List<Vector> selected = VectorEditor.SelectVector.selectedVectors;
            Console.WriteLine("event " + text + " tool=" + editor.GetToolName() + " selected=" + selected.Count(v => v.Exists));
            foreach (Vector v in LayerManager.CurrentLayer.vectors)
                Console.WriteLine("  vector " + Program.Pair(v.Start) + " " + Program.Pair(v.End) + " " + v.GetKind +
                    (v.IsPoint ? " point" : "") + (selected.Contains(v) ? " selected" : ""));
        }
    }
}

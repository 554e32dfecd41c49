using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The helper, debug and test components in a room like the flow levels (FlowLevels.Room), a
    /// level of its own: the dampener, a box from x = -256 to 256 and up to y = 512; the teleport
    /// point at x = -384 (planted down 64). While the level is not completed, its start
    /// (CompletedLevelInvoker) fires TransformTest.Invoke(0), whose event turns the Portal off and
    /// on, so that the Portal's OnEnableEventInvoker teleports the bird, and ControllerRebind's
    /// ChangeKey(0), which binds Red to the next pad button. Also the FPS text, the pad overlay
    /// (ControllerHUD, with a Lagger), the Cube (CubeRotation) and the Mover (Movement), a second
    /// camera with ExampleScript, the edit-time helpers, and the exit at x = 1472 to the hub.
    /// </summary>
    public static class Sandbox
    {
        public const string Name = "Sandbox";

        static readonly string[] HudParts = { "Thumbstick", "Jump", "X", "Y", "LT", "LB", "RT", "RB" };

        /// <summary>
        /// fps= the FPSCounter's text, tint=(r,g,b) the main camera's background, binds= the rebind
        /// buttons' texts, padhud= the pad overlay's shown parts (or "gone"), cube= the Cube's angle
        /// and whether it turns, mover=(x,y,z) the Mover, oblique= the ExampleScript camera's
        /// projection [1,2], helpers= the helpers' effects.
        /// </summary>
        public static void Register()
        {
            Content.Levels.Add(Name);
            EngineHost.RegisterScene(Name, Build);
            EngineHost.RegisterResource("Sandbox/Marker", () => new GameObject("Marker", typeof(SpriteRenderer)));
            Content.TraceFields.Add(("fps", () => Find<FPSCounter>(c => c.box.text.Replace(" ", ""))));
            Content.TraceFields.Add(("tint", () => Find<ControllerRebind>(c => Triple(Camera.main.backgroundColor.r, Camera.main.backgroundColor.g, Camera.main.backgroundColor.b))));
            Content.TraceFields.Add(("binds", () => Find<ControllerRebind>(c => string.Join("|", c.buttons.Select(b => b.text)))));
            Content.TraceFields.Add(("padhud", PadHud));
            Content.TraceFields.Add(("cube", () => Find<CubeRotation>(c => Program.Number(c.transform.localEulerAngles.z) + (c.enabled ? ":on" : ":off"))));
            Content.TraceFields.Add(("mover", () => Find<Movement>(m => Triple(m.transform.position.x, m.transform.position.y, m.transform.position.z))));
            Content.TraceFields.Add(("oblique", () => Find<ExampleScript>(e => Program.Number(e.GetComponent<Camera>().projectionMatrix[1, 2]))));
            Content.TraceFields.Add(("helpers", Helpers));
        }

        static string Find<T>(System.Func<T, string> field) where T : Object
        {
            T found = Object.FindObjectOfType<T>();
            return found != null ? field(found) : "-";
        }


        static string Triple(float a, float b, float c)
        {
            return "(" + Program.Number(a) + "," + Program.Number(b) + "," + Program.Number(c) + ")";
        }

        /// <summary>The pad overlay's parts that show, "none", or "gone" once it has destroyed itself.</summary>
        static string PadHud()
        {
            GameObject canvas = GameObject.Find("SandboxCanvas");
            if (canvas == null)
                return "-";
            Transform hud = canvas.transform.Find("PadHUD");
            if (hud == null)
                return "gone";
            string[] shown = HudParts.Where(part => hud.Find(part).gameObject.activeSelf).ToArray();
            return shown.Length > 0 ? string.Join("|", shown) : "none";
        }

        /// <summary>
        /// The Locked object's position and scale and how many lock components it keeps, the hide
        /// flags of Hidden, Fixed and the Cleared children, the instantiated prefab's name and the
        /// level data ID, joined by ";".
        /// </summary>
        static string Helpers()
        {
            GameObject locked = GameObject.Find("Locked");
            if (locked == null)
                return "-";
            Transform cleared = GameObject.Find("Cleared").transform;
            return Triple(locked.transform.position.x, locked.transform.position.y, locked.transform.position.z) + "x" + Program.Number(locked.transform.localScale.x) +
                ":" + (locked.GetComponents<LockPosition>().Length + locked.GetComponents<LockScale>().Length) +
                ";" + GameObject.Find("Hidden").hideFlags + ";" + GameObject.Find("Fixed").hideFlags +
                ";" + cleared.GetChild(0).gameObject.hideFlags + "," + cleared.GetChild(1).gameObject.hideFlags +
                ";" + GameObject.Find("Prefabs").transform.GetChild(0).name + ";" + (uint)LevelDataManager.LevelData;
        }

        static void Build()
        {
            FlowLevels.Room();

            Content.Box<PlayerDampenerController>(new GameObject("Dampener"), 0, 256, 512, 512);

            GameObject point = new GameObject("TeleportPoint");
            point.transform.position = new Vector2(-384, 96);
            PlayerTeleporter teleporter = point.AddComponent<PlayerTeleporter>();
            teleporter.snapCamera = true;
            teleporter.plantDown = -64;
            GameObject portal = new GameObject("Portal");
            portal.SetActive(false);
            OnEnableEventInvoker invoker = portal.AddComponent<OnEnableEventInvoker>();
            invoker.enableEvent = new UnityEvent();
            invoker.enableEvent.AddPersistentListener(teleporter, "Teleport");
            TransformTest test = new GameObject("TransformTest").AddComponent<TransformTest>();
            UnityEvent open = new UnityEvent();
            open.AddPersistentListener(portal, "SetActive", false);
            open.AddPersistentListener(portal, "SetActive", true);
            test.ev = new List<UnityEvent> { open };

            GameObject canvas = new GameObject("SandboxCanvas");
            Content.Child(canvas, "FPS").AddComponent<Text>();
            canvas.AddComponent<FPSCounter>().box = canvas.transform.Find("FPS").GetComponent<Text>();
            ControllerRebind rebind = canvas.AddComponent<ControllerRebind>();
            rebind.buttons = new[] { "Red", "Green", "Blue" }.Select(key => Content.Child(canvas, key + "/Text").AddComponent<Text>()).ToArray();

            // While the level is not completed, its start opens the Portal and asks for Red's button.
            CompletedLevelInvoker levelStart = new GameObject("LevelStart").AddComponent<CompletedLevelInvoker>();
            levelStart.completed = new UnityEvent();
            levelStart.nonCompleted = new UnityEvent();
            levelStart.nonCompleted.AddPersistentListener(test, "Invoke", 0);
            levelStart.nonCompleted.AddPersistentListener(rebind, "ChangeKey", 0);

            GameObject hud = Content.Child(canvas, "PadHUD");
            hud.SetActive(false);
            foreach (string part in HudParts)
                Content.Child(hud, part);
            foreach (string text in new[] { "Thumb_TextX", "Thumb_TextY" })
            {
                Content.Child(hud, text).AddComponent<Text>();
                Content.Child(hud, text + "/Shadow").AddComponent<Text>();
            }
            hud.AddComponent<ControllerHUD>();
            // Lags the overlay's one frame with three warnings.
            Content.Child(hud, "Lagger").AddComponent<Lagger>().count = 3;
            hud.SetActive(true);

            new GameObject("Cube").AddComponent<CubeRotation>();
            new GameObject("Mover").AddComponent<Movement>();
            GameObject oblique = new GameObject("ObliqueCamera", typeof(Camera));
            oblique.AddComponent<ExampleScript>().obl = 0.5f;

            GameObject locked = new GameObject("Locked");
            locked.transform.position = new Vector3(100, 200, 5);
            locked.AddComponent<LockPosition>().position = new Vector3(64, 32, 0);
            locked.AddComponent<LockScale>().scale = new Vector3(2, 2, 1);
            new GameObject("Hidden").AddComponent<HideInHierarchy>();
            new GameObject("Fixed").AddComponent<NotEditable>();
            GameObject clear = new GameObject("Cleared");
            clear.AddComponent<ClearChildrenHideFlags>();
            Content.Child(clear, "A").AddComponent<HideInHierarchy>();
            Content.Child(clear, "B").AddComponent<NotEditable>();
            new GameObject("Snapper").AddComponent<TransformSnapper>().gridSize = 16;
            new GameObject("Surrogate").AddComponent<CameraSurrogate>();
            new GameObject("Highscores").AddComponent<HighscoreController>();
            new GameObject("LevelData").AddComponent<LevelDataManager>().levelData.ID = 16;
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            prefabs.AddComponent<PrefabInstantiator>().prefabs = new List<GameObject> { Resources.Load<GameObject>("Sandbox/Marker") };
            prefabs.SetActive(true);
            Content.Box<BoxTestObject>(new GameObject("BoxTest"), -512, 448, 64, 64);

            FlowLevels.Door("Exit", "ToGrove", 1472, Hub.Grove);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// dotnet run --project host -- &lt;scene&gt; [keys-file] [--trace N] [--data DIR] [--frames N]
    /// Registers the content, starts in the title, whose first key starts the scene, runs frames with
    /// the keys of the script held, and prints the log and, with --trace N, a trace line every N frames.
    /// With --editor, EditorMode runs the level editor on an event script instead.
    /// </summary>
    public static class Program
    {
        const string Usage = "usage: host <scene> [keys-file] [--trace N] [--data DIR] [--frames N]\n       host <level> <events-file> --editor";

        public static int Main(string[] args)
        {
            string scene = null, keysFile = null, data = "data";
            int trace = 0;
            bool editor = false;
            int? frames = null;
            KeysScript script;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--trace": trace = int.Parse(args[++i]); break;
                        case "--data": data = args[++i]; break;
                        case "--frames": frames = int.Parse(args[++i]); break;
                        case "--editor": editor = true; break;
                        default:
                            if (scene == null) scene = args[i];
                            else if (keysFile == null) keysFile = args[i];
                            else throw new FormatException("unexpected argument " + args[i]);
                            break;
                    }
                }
                if (scene == null)
                    throw new FormatException("no scene given");
                script = keysFile != null && !editor ? KeysScript.Load(keysFile) : new KeysScript();
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is IOException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }
            int total = frames ?? (keysFile != null ? script.TotalFrames : 600);

            data = Path.GetFullPath(data);
            Directory.CreateDirectory(data);
            EngineHost.PersistentDataPath = data;
            EngineHost.DataPath = data;
            EngineHost.Version = "1.0";
            EngineHost.LogSink = (kind, message) => Console.WriteLine(kind + ": " + message);

            // Input is sampled before the gameplay objects read it within each step.
            EngineHost.SetExecutionOrder(typeof(InputGameplayUpdater), -100);
            EngineHost.SetExecutionOrder(typeof(MenuInputManager), -100);

            if (editor)
                return EditorMode.Run(scene, keysFile);
            Content.Register();

            // A run starts as the game does, in the title scene: its DemoInput.Start makes the
            // persistent objects and loads the management scene, and its first key starts the scene
            // named here.
            Title.FirstLevel = scene;
            SceneManager.LoadScene(Title.Menu, LoadSceneMode.Single);

            for (int frame = 0; frame < total && !EngineHost.QuitRequested; frame++)
            {
                // The input held in this frame; past the end of the script none is held.
                script.Feed(frame);
                EngineHost.Frame();
                if (trace > 0 && EngineHost.FrameCount % trace == 0)
                    Console.WriteLine(TraceLine());
            }
            return 0;
        }

        /// <summary>
        /// trace frame=&lt;n&gt; scene=&lt;name&gt; pos=(x,y) vel=(x,y) grounded=&lt;b&gt; killed=&lt;b&gt; paused=&lt;b&gt; sel=&lt;name&gt; hud=&lt;texts&gt;
        /// anim=&lt;animation&gt; surface=&lt;kind&gt; cloaking=&lt;b&gt; checkpoint=&lt;name&gt; cam=(x,y)
        /// fade=&lt;alpha of the fade image&gt; panel=&lt;texts of the doors' info panel&gt;, then the
        /// fields of Content.TraceFields; "-" for what does not exist (yet).
        /// </summary>
        static string TraceLine()
        {
            Player player = MasterController.GetPlayer();
            CameraController camera = UnityEngine.Object.FindObjectOfType<CameraController>();
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            return "trace frame=" + EngineHost.FrameCount +
                " scene=" + SceneManager.GetActiveScene().name +
                " pos=" + Show(() => Pair(player.Position)) +
                " vel=" + Show(() => Pair(player.Velocity)) +
                " grounded=" + Show(() => player.Grounded) +
                " killed=" + Show(() => player.Killed) +
                " paused=" + GameplayObject.paused +
                " sel=" + (selected != null ? selected.name : "-") +
                " hud=" + Hud() +
                " anim=" + Show(() => player.Modules.anim != null ? (object)player.Modules.anim.CurrentAnim : "-") +
                " surface=" + Show(() => player.Grounded ? (object)player.Contact.GetKind : "-") +
                " cloaking=" + Show(() => player.Cloaking) +
                " checkpoint=" + Show(() => player.Checkpoint != null ? player.Checkpoint.name : "-") +
                " cam=" + Show(() => camera != null ? Pair((Coord)camera.transform.position) : "-") +
                " fade=" + (FadeLoader.fl != null && FadeLoader.fl.fader != null ? Number(FadeLoader.fl.fader.color.a) : "-") +
                " panel=" + Panel() +
                string.Concat(Content.TraceFields.Select(f => " " + f.name + "=" + f.value()));
        }

        /// <summary>A field of the player, or "-" when there is no player.</summary>
        static string Show(Func<object> field)
        {
            return MasterController.GetPlayer() != null ? field().ToString() : "-";
        }

        internal static string Pair(Coord c)
        {
            return "(" + Number(c.x) + "," + Number(c.y) + ")";
        }

        internal static string Number(double d)
        {
            return d == 0 ? "0" : d.ToString("0.###", CultureInfo.InvariantCulture);
        }

        /// <summary>The texts of the doors' info panel while it shows, joined by "|".</summary>
        static string Panel()
        {
            LevelInfoPanel panel = LevelInfoPanel.Singleton;
            if (panel == null || !panel.gameObject.activeInHierarchy)
                return "-";
            string[] texts = panel.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
            return texts.Length > 0 ? string.Join("|", texts) : "-";
        }

        /// <summary>The texts of the HUD's active Text components, joined by "|".</summary>
        static string Hud()
        {
            GameObject hud = GameObject.Find("DDCanvas/PauseMenu/HUD");
            if (hud == null)
                return "-";
            string[] texts = hud.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
            return texts.Length > 0 ? string.Join("|", texts) : "-";
        }
    }
}

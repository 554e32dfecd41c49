using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The ending and the credits, rooms like the flow levels (FlowLevels.Room).
    /// Kingdom_Test_Ending: the ending choice (ConclusionCutsceneController) over x = -64 .. 960, its
    /// outer bands x &lt; 192 (peace) and x &gt; 704 (freedom), with its Animator and the two emblems,
    /// whose Animators stand still until the choice; ColorChanges with a second colour ramp (the peace
    /// ending's); and the exit to the credits, which the choice's clip goes through (EndingClip).
    /// Credits: the credits' vertical Scrollbar (CreditsScrollbar, which ChangeNavIfZero follows),
    /// selected for the menu as they open (CreditsMenu), the Back button below it, CreditsController,
    /// and the exit to ThanksForPlaying far from the bird. Its node is of no type, so leaving shows no
    /// results.
    /// </summary>
    public static class Ending
    {
        public const string Name = "Kingdom_Test_Ending";
        public const string Credits = "Credits";

        public static void Register()
        {
            Content.Levels.Add(Name);
            EngineHost.RegisterScene(Name, BuildEnding);
            EngineHost.RegisterScene(Credits, BuildCredits);
            Content.TraceFields.Add(("emblems", () => {
                ConclusionCutsceneController ending = Object.FindObjectOfType<ConclusionCutsceneController>();
                return ending != null ? Emblem(ending.leftEmblem) + "," + Emblem(ending.rightEmblem) : "-";
            }));
            Content.TraceFields.Add(("scroll", () => {
                CreditsScrollbar credits = Object.FindObjectOfType<CreditsScrollbar>();
                return credits != null && credits.bar != null ? credits.bar.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) : "-";
            }));
        }

        /// <summary>An emblem's state, with "+" while it bursts.</summary>
        static string Emblem(EmblemController emblem)
        {
            return (EmblemController.State)emblem.Anim.GetInteger("State") + (emblem.Anim.GetBool("Burst") ? "+" : "");
        }

        static void BuildEnding()
        {
            FlowLevels.Room();
            GameObject layers = GameObject.Find("LayerManager");
            Content.SetPrivate(layers.GetComponent<LayerManager>(), "gradients", new List<Gradient> { new Gradient(), new Gradient() });
            new GameObject("ColorChanges").AddComponent<ColorChangeManager>();

            GameObject go = new GameObject("Conclusion");
            go.AddComponent<Animator>();
            ConclusionCutsceneController ending = Content.Box<ConclusionCutsceneController>(go, 448, 64, 1024, 128);
            ending.leftEmblem = Emblem(go, "LeftEmblem");
            ending.rightEmblem = Emblem(go, "RightEmblem");
            ending.cutscene = go.GetComponent<Animator>();
            go.AddComponent<EndingClip>().exit = FlowLevels.Door("Exit", "ToCredits", 1472, Credits);
        }

        static EmblemController Emblem(GameObject parent, string name)
        {
            GameObject go = Content.Child(parent, name);
            go.AddComponent<SpriteRenderer>();
            EmblemController emblem = go.AddComponent<EmblemController>();
            emblem.Anim = go.AddComponent<Animator>();
            emblem.Anim.speed = 0;
            return emblem;
        }

        static void BuildCredits()
        {
            FlowLevels.Room();
            GameObject credits = Content.Child(GameObject.Find("Canvas"), "Credits");
            Button back = Content.Child(credits, "Back").AddComponent<Button>();
            GameObject bar = Content.Child(credits, "Scrollbar");
            CreditsScrollbar scrollbar = bar.AddComponent<CreditsScrollbar>();
            scrollbar.back = back;
            Scrollbar scroll = bar.AddComponent<Scrollbar>();
            scroll.onValueChanged.AddPersistentListener(scrollbar, "ChangeNavIfZero");
            credits.AddComponent<CreditsMenu>().first = scroll;
            new GameObject("CreditsController").AddComponent<CreditsController>();
            FlowLevels.Door("Exit", "ToThanks", 1472, "ThanksForPlaying");
        }
    }

    /// <summary>
    /// The credits' menu as the scene opens it: the bird's level start turns the menu's event system
    /// off (PlayerPip.StartLevel) and the camera removes a scene's own (CameraController.Start), so
    /// once the level has started this turns the menu's on again and selects the scene's first
    /// selection, the scrollbar, where the menu's Down then reaches it.
    /// </summary>
    public class CreditsMenu : MonoBehaviour
    {
        public Selectable first;

        private bool opened;

        void Update()
        {
            if (opened || EventSystem.current != null)
                return;
            opened = true;
            MenuInputModuleUpdater.Enabled = true;
            EventSystem.current.SetSelectedGameObject(first.gameObject);
        }
    }

    /// <summary>
    /// The clip of the ending's Animator, as the engine plays it and raises its animation events:
    /// once Left or Right has been on for a second the choice is made and the emblems start
    /// (SetSpeeds); a second later the bird goes to its cage or its cloaks (ToCage, ToCloaks); a
    /// second after that the clip ends and the scene goes on through the exit.
    /// </summary>
    public class EndingClip : MonoBehaviour
    {
        public EndPoint exit;

        private float time;
        private int side;

        void Update()
        {
            Animator animator = GetComponent<Animator>();
            ConclusionCutsceneController ending = GetComponent<ConclusionCutsceneController>();
            float before = time;
            if (side == 0)
            {
                int held = animator.GetBool("Left") ? -1 : animator.GetBool("Right") ? 1 : 0;
                time = held != 0 ? time + Time.deltaTime : 0;
                if (time >= 1)
                {
                    side = held;
                    time = 0;
                    ending.SetSpeeds();
                }
                return;
            }
            time += Time.deltaTime;
            if (before < 1 && time >= 1)
            {
                if (side < 0)
                    ending.ToCage();
                else
                    ending.ToCloaks();
            }
            if (before < 2 && time >= 2)
                exit.GoToNext(-1, false);
        }
    }
}

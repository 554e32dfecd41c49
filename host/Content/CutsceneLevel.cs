using UnityEngine;

namespace Host
{
    /// <summary>
    /// A level with a legacy cutscene, a room like the flow levels (FlowLevels.Room). The actor
    /// cs_Quill stands at x = 1024 with a beam from its hand to a battery above, and the bird's
    /// stand-in (SpriteAnimController with one blank frame, its Animator under Cutscene) beside it,
    /// the bird's Refs.replacement. The cutscene (CutsceneLegacy, which stands the bird on the
    /// trigger first) has two triggers: Again at x = -256 (repeatable, facing right) and Once at
    /// x = 256 (facing left); its actions, in order: the stand-in comes on, the bird is hidden,
    /// moved onto the actor, the stand-in goes off and the bird shows again. The exit, at
    /// x = 1472, leads to the hub Forest_0_Grove.
    /// </summary>
    public static class CutsceneLevel
    {
        public const string Name = "Kingdom_Test_Cutscene";

        public static void Register()
        {
            Content.Levels.Add(Name);
            EngineHost.RegisterScene(Name, Build);
            Content.TraceFields.Add(("cutscene", () => Object.FindObjectOfType<CutsceneLegacy>() != null ? CutsceneLegacy.isRunning.ToString() : "-"));
            Content.TraceFields.Add(("bird", () => Shown(MasterController.GetPlayer() != null ? MasterController.GetPlayer().Modules.anim.Renderer : null)));
            Content.TraceFields.Add(("standin", () => Shown(MasterController.GetPlayer() != null ? MasterController.GetPlayer().Refs.replacement?.GetComponent<SpriteRenderer>() : null)));
        }

        /// <summary>Whether a renderer shows: "shown", "hidden", or "-" without one.</summary>
        static string Shown(Renderer renderer)
        {
            if (renderer == null)
                return "-";
            return renderer.enabled && renderer.gameObject.activeInHierarchy ? "shown" : "hidden";
        }

        static void Build()
        {
            FlowLevels.Room();
            Player player = MasterController.GetPlayer();

            GameObject quill = new GameObject("cs_Quill");
            quill.transform.position = new Vector2(1024, 32);
            SpriteRenderer hand = quill.AddComponent<SpriteRenderer>();
            GameObject battery = new GameObject("Battery");
            battery.transform.position = new Vector2(1280, 384);
            GameObject beam = new GameObject("Beam", typeof(SpriteRenderer));
            CutsceneBeam cutsceneBeam = beam.AddComponent<CutsceneBeam>();
            cutsceneBeam.quill = hand;
            cutsceneBeam.battery = battery.transform;
            cutsceneBeam.width = 8;

            GameObject standIn = new GameObject("StandIn", typeof(SpriteRenderer));
            standIn.transform.position = new Vector2(960, 32);
            SpriteAnimController replacement = standIn.AddComponent<SpriteAnimController>();
            StateAnimation stand = new StateAnimation { name = "Stand" };
            stand.frames.Add(new Sprite { name = "Blank" });
            replacement.animList.Add(stand);
            replacement.startingAnimation = "Stand";
            standIn.AddComponent<Cutscene>();
            player.Refs.replacement = replacement;

            GameObject cutscene = new GameObject("Cutscene");
            cutscene.AddComponent<CutsceneLegacy>().movePlayerBeforeStarting = true;
            Trigger(cutscene, "Again", -256, replacement, true, true);
            Trigger(cutscene, "Once", 256, replacement, false, false);
            Content.Child(cutscene, "StandIn").AddComponent<ReplacePlayerWithActorAction>().showPlayer = false;
            Content.Child(cutscene, "HideBird").AddComponent<TogglePlayerVisibilityAction>().showPlayer = false;
            Content.Child(cutscene, "MoveToQuill").AddComponent<MovePlayerToActorAction>();
            Content.Child(cutscene, "StandInOff").AddComponent<ReplacePlayerWithActorAction>().showPlayer = true;
            Content.Child(cutscene, "ShowBird").AddComponent<TogglePlayerVisibilityAction>().showPlayer = true;

            FlowLevels.Door("Exit", "ToGrove", 1472, Hub.Grove);
        }

        /// <summary>A trigger box 64 x 128 standing on the ground at x.</summary>
        static void Trigger(GameObject cutscene, string name, float x, SpriteAnimController replacement, bool repeatable, bool facingRight)
        {
            CutsceneTrigger trigger = Content.Box<CutsceneTrigger>(Content.Child(cutscene, name), x, 64, 64, 128);
            trigger.playerReplacement = replacement;
            trigger.repeatable = repeatable;
            trigger.facingRight = facingRight;
        }
    }
}

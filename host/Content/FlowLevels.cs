using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The two levels of the hub Forest_0_Grove, and what the level flow loads from Resources.
    /// Every scene of the flow is a room with its ground at y = 0 (the bird, 16 x 64, stands at
    /// y = 32) from x = -704 to 1600, a start point at x = -512 and doors whose points are 64 x 128
    /// boxes on the ground.
    /// Forest_1_Canopy: four spirit birds, three along the way and one high out of reach, a totem,
    /// and the exit back to the hub at x = 1280. Forest_2_Roots: one bird and the exit.
    /// Resources: FX/FlowBeam (the entrance beam: BottomBeam with its SubBeam line, and the ring
    /// that QuickScaleAnimator grows) and AddableObjects/TotemCollect (a totem with its sprite).
    /// </summary>
    public static class FlowLevels
    {
        public const string Canopy = "Forest_1_Canopy";
        public const string Roots = "Forest_2_Roots";

        public static readonly Vector2 Start = new Vector2(-512, 0);
        public static readonly Vector2 Exit = new Vector2(1280, 64);

        static readonly Vector2[] Ground = {
            new Vector2(-768, -192), new Vector2(-768, 512), new Vector2(-704, 512), new Vector2(-704, 0),
            new Vector2(1600, 0), new Vector2(1600, 512), new Vector2(1664, 512), new Vector2(1664, -192)
        };

        public static void Register()
        {
            EngineHost.RegisterScene(Canopy, BuildCanopy);
            EngineHost.RegisterScene(Roots, BuildRoots);
            EngineHost.RegisterResource("FX/FlowBeam", BuildFlowBeam);
            EngineHost.RegisterResource("AddableObjects/TotemCollect", () => WithSprite(new GameObject("TotemCollect")).AddComponent<Totem>().gameObject);
        }

        static void BuildCanopy()
        {
            Room();
            GameObject birds = new GameObject("Birds");
            Bird(birds, "Bird1", -256, 48);
            Bird(birds, "Bird2", 0, 48);
            Bird(birds, "Bird3", 256, 48);
            Bird(birds, "Bird4", 768, 448);
            WithSprite(Content.Box<Totem>(new GameObject("Totem"), 512, 32, 32, 64).gameObject);
            Door("Exit", "ToGrove", Exit.x, Hub.Grove);
        }

        static void BuildRoots()
        {
            Room();
            Bird(new GameObject("Birds"), "Bird1", 0, 48);
            Door("Exit", "ToGrove", Exit.x, Hub.Grove);
        }

        /// <summary>
        /// Controller, the ground, the bird with its camera and canvas, and the start point.
        /// </summary>
        public static void Room()
        {
            Content.Geometry(("Ground", Ground));

            PlayerRig.Build(Start + new Vector2(0, 64));

            new GameObject("Start").AddComponent<StartPoint>().transform.position = Start;
        }

        /// <summary>A door (EndDoor) at x on the ground, its point a child leading to a scene.</summary>
        public static EndPoint Door(string door, string point, float x, string scene)
        {
            GameObject go = new GameObject(door);
            go.transform.position = new Vector2(x, 0);
            go.AddComponent<EndDoor>();
            EndPoint end = Content.Box<EndPoint>(Content.Child(go, point), x, 64, 64, 128);
            end.nextLevel = Content.SceneRef(scene);
            return end;
        }

        static void Bird(GameObject parent, string name, float x, float y)
        {
            Content.Box<Collectibird>(Content.Child(parent, name), x, y, 32, 32);
            GameObject sprite = Content.Child(parent, name + "/Sprite");
            sprite.AddComponent<SpriteRenderer>().sharedMaterial = new Material((Shader)null) { name = "SpiritBird" };
            sprite.AddComponent<SpiritBirdAnimator>();
        }

        static GameObject WithSprite(GameObject go)
        {
            Content.Child(go, "Sprite").AddComponent<SpriteRenderer>();
            return go;
        }

        static Object BuildFlowBeam()
        {
            GameObject beam = new GameObject("FlowBeam");
            Content.Child(beam, "BottomBeam/SubBeam").AddComponent<LineRenderer>();
            GameObject ring = Content.Child(beam, "Ring");
            ring.AddComponent<LineRenderer>();
            QuickScaleAnimator scale = ring.AddComponent<QuickScaleAnimator>();
            scale.duration = 0.5f;
            scale.xCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            scale.yCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            beam.AddComponent<FlowBeam>().ring = ring.AddComponent<RingParticle>();
            return beam;
        }
    }
}

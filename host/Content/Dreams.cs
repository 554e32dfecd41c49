using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The five dream scenes, each a story scene (a node of type Null in the level tree) around its
    /// DreamController: the dream's box centred on the origin with the ground along its bottom, the bird standing on it, the colour ramps that
    /// the dreams switch (ColorChanges), the canvas with the FadeLoader's fade image and the dream's
    /// own fader, and the dream's EndPoint, far below the box, leading to the hub Forest_0_Grove.
    /// The trace field dream= shows the dream's stage or counts.
    /// </summary>
    public static class Dreams
    {
        public const string Cage = "Kingdom_Dream_Cage";
        public const string Finale = "Kingdom_Dream_Finale";
        public const string Water = "Water_Dream_Water";
        public const string Forest = "Forest_Dream_Forest";
        public const string Flying = "Flying_Dream_Flying";

        public static readonly string[] Names = { Cage, Forest, Water, Flying, Finale };

        /// <summary>The height of every dream's box, and the width of all but the forest's.</summary>
        const float Height = 768, Width = 1024;

        public static void Register()
        {
            EngineHost.RegisterScene(Cage, BuildCage);
            EngineHost.RegisterScene(Finale, BuildFinale);
            EngineHost.RegisterScene(Water, BuildWater);
            EngineHost.RegisterScene(Forest, BuildForest);
            EngineHost.RegisterScene(Flying, BuildFlying);
            EngineHost.RegisterResource("Dreams/FlyingCopy", () => {
                GameObject copy = new GameObject("FlyingCopy", typeof(SpriteRenderer));
                Content.Child(copy, "Trail").AddComponent<FlowTrail>();
                return copy;
            });
            EngineHost.RegisterResource("Dreams/Tree", () => {
                GameObject tree = new GameObject("Tree", typeof(SpriteRenderer));
                tree.AddComponent<DreamTreeMaterialSerializer>();
                return tree;
            });
            // The thought bubbles find their text and image in Start, before the cage dream's Start
            // sets their colour.
            EngineHost.SetExecutionOrder(typeof(NineSliceTextFitter), -1);
            Content.TraceFields.Add(("dream", Trace));
        }

        /// <summary>What the dream of the active scene keeps: its stage, counts or timer.</summary>
        static string Trace()
        {
            DreamController dream = Object.FindObjectOfType<DreamController>();
            switch (dream)
            {
                case CageDreamController cage:
                    return "stage" + cage.Stage + ",ring" + System.Math.Round((double)Content.GetPrivate(cage, "cageRadius"));
                case WaterDreamController water:
                    int found = (int)Content.GetPrivate(water, "found");
                    return found == 0 ? "spots" + water.transform.Find("AntiTransform").Cast<Transform>().Take(16).Count(t => t.gameObject.activeSelf) : "found" + found;
                case ForestDreamController forest:
                    int overgrown = (int)Content.GetPrivate(forest, "overgrown");
                    return overgrown == 0 ? "trees" + ((System.Collections.IList)Content.GetPrivate(forest, "trees")).Count + ",grown" + Object.FindObjectsOfType<DreamTreeMaterialSerializer>().Count(t => t.Appear >= 1)
                        : "overgrown" + overgrown;
                case FlyingDreamController flying:
                    int falling = (int)Content.GetPrivate(flying, "falling");
                    return falling == 0 ? "caught" + ((System.Collections.IEnumerable)Content.GetPrivate(flying, "copies")).Cast<object>().Count(c => (bool)Content.GetPrivate(c, "stolen")) : "falling" + falling;
                case FinaleDreamController finale:
                    return "phase" + finale.phase;
                default:
                    return "-";
            }
        }

        /// <summary>
        /// The scene around a dream: the level's geometry, the bird at the start on the ground, the
        /// canvas and ColorChanges with three ramps, the dream's box and its EndPoint.
        /// </summary>
        static T Dream<T>(string name, float w = Width) where T : DreamController
        {
            float h = Height;
            Vector2 start = new Vector2(0, -h / 2);
            Content.Geometry(("Ground", new[] {
                new Vector2(-w, -h), new Vector2(-w, -h / 2), new Vector2(w, -h / 2), new Vector2(w, -h)
            }));
            Object.FindObjectOfType<LayerManager>().Gradients.AddRange(new[] { new Gradient(), new Gradient() });
            new GameObject("ColorChanges").AddComponent<ColorChangeManager>();

            PlayerRig.Build(start + new Vector2(0, 32));
            new GameObject("Start").AddComponent<StartPoint>().transform.position = start;
            GameObject canvas = GameObject.Find("Canvas");
            Content.Child(canvas, "DreamFader").AddComponent<Image>().color = new Color(0, 0, 0, 0);

            T dream = Content.Box<T>(new GameObject(name), 0, 0, w, h);
            typeof(T).GetField("fader")?.SetValue(dream, canvas.transform.Find("DreamFader").GetComponent<Image>());
            Content.Box<EndPoint>(new GameObject("DreamEnd"), 0, -4 * h, 32, 32).nextLevel = Content.SceneRef(Hub.Grove);
            return dream;
        }

        static SpriteRenderer Sprite(GameObject parent, string path)
        {
            return Content.Child(parent, path).AddComponent<SpriteRenderer>();
        }

        /// <summary>
        /// The prompts of each peripheral (AntiTransform/Tutorial{KB,GB,PS}), shown by PeripheralToggle
        /// for the peripheral in use, each with the given sprites.
        /// </summary>
        static void Prompts(DreamController dream, params string[] sprites)
        {
            string[] names = { "KB", "GB", "PS" };
            for (int i = 0; i < names.Length; i++)
            {
                GameObject prompt = Content.Child(dream.gameObject, "AntiTransform/Tutorial" + names[i]);
                prompt.AddComponent<PeripheralToggle>().activateOn = (Peripheral)i;
                foreach (string sprite in sprites)
                    Sprite(prompt, sprite);
            }
        }

        /// <summary>
        /// The cage: the bird wakes on the ground; the ring (AntiTransform/CageRing) and the jump
        /// prompts of each peripheral inside the box, three thought bubbles on the canvas, and the
        /// scene's animation of the dream's Stage.
        /// </summary>
        static void BuildCage()
        {
            CageDreamController cage = Dream<CageDreamController>("CageDream");
            Sprite(cage.gameObject, "AntiTransform/CageRing");
            Prompts(cage, "Jump");
            GameObject canvas = GameObject.Find("Canvas");
            cage.texts = new[] { "CouldFly", "Thought2", "Thought3" }.Select(name => {
                GameObject bubble = Content.Child(canvas, name);
                bubble.AddComponent<RectTransform>();
                bubble.AddComponent<Image>();
                GameObject text = Content.Child(bubble, "Text");
                text.AddComponent<RectTransform>();
                text.AddComponent<Text>();
                return bubble.AddComponent<NineSliceTextFitter>();
            }).ToArray();
            cage.setup = Title.Clip("CageSetup");
            cage.trigger1 = Title.Clip("CageTrigger1");
            cage.trigger2 = Title.Clip("CageTrigger2");
            cage.gameObject.AddComponent<StageAnimation>().keys = new[] { 100, 500, 550, 850, 900, 1200, 1250 };
        }

        /// <summary>
        /// The forest: its box wide enough for the nine trees it grows, at least 150 apart; the
        /// trees' prefab and sprites, the sprite of the overgrowth and the trees' colours.
        /// </summary>
        static void BuildForest()
        {
            ForestDreamController forest = Dream<ForestDreamController>("ForestDream", 1920);
            forest.treePrefab = Resources.Load<GameObject>("Dreams/Tree");
            forest.treeSprites = Enumerable.Range(0, 8).Select(i => new UnityEngine.Sprite { name = "Tree" + i }).ToList();
            forest.overgrowSprite = new UnityEngine.Sprite { name = "Overgrowth" };
            forest.gradient = new Gradient();
            forest.setup = Title.Clip("ForestSetup");
            forest.grow1 = Title.Clip("Grow1");
            forest.grow2 = Title.Clip("Grow2");
            forest.finalTrigger = Title.Clip("ForestFinalTrigger");
        }

        /// <summary>
        /// The flying dream: the copies' prefab (a sprite with its flow trail), their flight
        /// animations of 72 headings, and the rubble's sprites.
        /// </summary>
        static void BuildFlying()
        {
            FlyingDreamController flying = Dream<FlyingDreamController>("FlyingDream");
            flying.flyingPrefab = Resources.Load<GameObject>("Dreams/FlyingCopy");
            flying.flyingAnim = Anim<AnimationData>("Fly", 72);
            flying.flyingSlow = Anim<AnimationData>("FlySlow", 72);
            flying.rubbleSprites = Enumerable.Range(0, 3).Select(i => new UnityEngine.Sprite { name = "Rubble" + i }).ToList();
            flying.setup1 = Title.Clip("FlyingSetup1");
            flying.setup2 = Title.Clip("FlyingSetup2");
            flying.layer1 = Title.Clip("Layer1");
            flying.layer2 = Title.Clip("Layer2");
            flying.layer3 = Title.Clip("Layer3");
            flying.kill1 = Title.Clip("Kill1");
            flying.kill2 = Title.Clip("Kill2");
            flying.kill3 = Title.Clip("Kill3");
            flying.kill4 = Title.Clip("Kill4");
            flying.finalTrigger = Title.Clip("FlyingFinalTrigger");
        }

        /// <summary>
        /// The water: the sixteen spots, hidden until touched, first under AntiTransform, each with
        /// its material (DreamTreeMaterialSerializer); the crack and its borders.
        /// </summary>
        static void BuildWater()
        {
            WaterDreamController water = Dream<WaterDreamController>("WaterDream");
            for (int i = 0; i < 16; i++)
            {
                GameObject spot = Content.Child(water.gameObject, "AntiTransform/Spot" + i);
                Sprite(spot, "Sprite");
                spot.AddComponent<DreamTreeMaterialSerializer>();
            }
            water.crack = Crack(water, "Crack");
            water.borders = new[] { Crack(water, "BorderLeft"), Crack(water, "BorderRight") };
            water.crackColor = new Color(0.5f, 0.8f, 1, 1);
            water.setup = Title.Clip("WaterSetup");
            water.knowledge1 = Title.Clip("Knowledge1");
            water.knowledge2 = Title.Clip("Knowledge2");
            water.knowledge3 = Title.Clip("Knowledge3");
            water.finalTrigger = Title.Clip("WaterFinalTrigger");
        }

        static DreamCrackMaterialSerializer Crack(DreamController dream, string name)
        {
            SpriteRenderer sprite = Sprite(dream.gameObject, "AntiTransform/" + name);
            return sprite.gameObject.AddComponent<DreamCrackMaterialSerializer>();
        }

        /// <summary>
        /// The finale: the bird hidden and held; the king and two quills, each quill with its cloak
        /// (CloakPositioner over the quill's own animations); the cage ring with its place for each
        /// phase, the danger ring, and the Down and Up prompts of each peripheral.
        /// </summary>
        static void BuildFinale()
        {
            FinaleDreamController finale = Dream<FinaleDreamController>("FinaleDream");
            GameObject go = finale.gameObject;
            finale.king = Animated<KingDreamKingAnimator>(go, "King", 0, 128, Anim<AnimationData>("Base", 50));
            finale.quills = new[] { -256f, 256f }.Select((x, i) => {
                PlayerAnimation[] anims = { Anim<PlayerAnimation>("Backup", 30), Anim<PlayerAnimation>("Turn", 20), Anim<PlayerAnimation>("Offer", 20) };
                KingDreamQuillAnimator quill = Animated<KingDreamQuillAnimator>(go, "Quill" + i, x, 0, anims);
                quill.gameObject.AddComponent<CloakPositioner>().animations = anims.ToList();
                return quill;
            }).ToArray();
            Sprite(go, "AntiTransform/CageRing");
            finale.rings = new[] { 0, 1, 2, 3 }.Select(i => {
                Transform ring = Content.Child(go, "Rings/Ring" + i).transform;
                ring.position = new Vector3(0, 64 * i, 0);
                return ring;
            }).ToArray();
            finale.dangerRing = Sprite(go, "AntiTransform/DangerRing").transform;
            finale.ringCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 3));
            Prompts(finale, "Down", "Up");
        }

        /// <summary>An animator of the dream on its own sprite, at (x, y), with its animations.</summary>
        static T Animated<T>(GameObject dream, string name, float x, float y, params AnimationData[] anims) where T : RootAnimator
        {
            GameObject go = Content.Child(dream, "AntiTransform/" + name);
            go.transform.position = new Vector3(x, y, 0);
            go.AddComponent<SpriteRenderer>().sharedMaterial = new Material((Shader)null) { name = name };
            T animator = go.AddComponent<T>();
            animator.anims.AddRange(anims);
            return animator;
        }

        /// <summary>Blank placeholder frames (and cloak points, for a PlayerAnimation).</summary>
        static T Anim<T>(string name, int frames) where T : AnimationData, new()
        {
            T anim = new T { name = name };
            for (int i = 0; i < frames; i++)
                anim.frames.Add(new UnityEngine.Sprite { name = name + i });
            if (anim is PlayerAnimation cloaked)
                cloaked.cloakPoint = Enumerable.Repeat(Vector3.zero, frames).ToList();
            return anim;
        }

        /// <summary>
        /// Stands for the cage scene's animation: from the scene's start it writes the dream's Stage,
        /// 1 to 7, at its keys (fixed steps).
        /// </summary>
        public class StageAnimation : MonoBehaviour
        {
            public int[] keys;
            int steps;

            void FixedUpdate()
            {
                steps++;
                GetComponent<CageDreamController>().Stage = keys.Count(k => steps >= k);
            }
        }
    }
}

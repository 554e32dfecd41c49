using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The boss arena King_1_Bossfight: a room from x = -832 to 832 with its floor at y = -320 (the
    /// bird stands at y = -288), the start and the fight's checkpoint at x = -704, the boss hovering
    /// at (0, 96) with its animator, sounds and three hint sprites, and BurnVisuals beside it. Four
    /// FightReceptacles, Receptacle1..4, are circles of radius 112 centred on the floor at x = -528,
    /// -176, 176 and 528, each with its light (ReceptacleAvailableFX), its totem and a SlamPoint
    /// above it; eight FlyPoints; the WindBattery; a camera zone over the room (the boss shrinks it
    /// on a hit) and the ColorChangeManager with the five colour ramps the boss switches between.
    /// The EndPoint, high out of reach, leads to the hub Forest_0_Grove once the boss is beaten. The
    /// floor is laid in stretches (FloorStretches) under a FightDeathZone of kind Ground, which lays a
    /// strip (DeathAssets/DeathAsset) along each stretch and shows it while the stretch is lit.
    /// Resources: Bossfight/ArrowStrike, BeamSweep, ChaseOrb, ClapFX, LobOrb, and AddableObjects/BasicText that
    /// the code loads; Bossfight/GrabParticle and BatteryStream, the prefabs of the lights and the battery.
    /// The trace adds the fight's phase (0..2, 3 for the ending), the boss's health in the phase,
    /// its animation and position, the cloaks in the four receptacles and the floor's lit lines.
    /// </summary>
    public static class BossArena
    {
        public const string Name = "King_1_Bossfight";

        public static readonly float[] Receptacles = { -528, -176, 176, 528 };

        // The walls, over a bottom below the floor's blocks (Floor).
        static readonly Vector2[] Room = {
            new Vector2(-896, -512), new Vector2(-896, 640), new Vector2(-832, 640), new Vector2(-832, -448),
            new Vector2(832, -448), new Vector2(832, 640), new Vector2(896, 640), new Vector2(896, -512)
        };

        // The floor at y = -320 in stretches, each the top of a block of its own, as one outline
        // would merge them into one line: the shelter's, from the left wall to its wall, then a
        // stretch for each receptacle's part of the open floor. A grounded boss lights only the
        // stretch it stands on (FightDeathZone).
        static readonly float[] FloorStretches = { -832, -560, -352, 0, 352, 832 };

        // Over the left of Receptacle1, a roof with a wall hanging from its right end to the floor:
        // cover that the chase orbs, which home only on a bird they can see, fly into. The bird
        // stands in the receptacle's left edge; the lob comes in over its open right part. The gap
        // at the left wall lets the bird out.
        static readonly Vector2[] Shelter = {
            new Vector2(-784, -192), new Vector2(-784, -160), new Vector2(-544, -160), new Vector2(-544, -320),
            new Vector2(-560, -320), new Vector2(-560, -192)
        };

        static readonly Vector2[] FlyPoints = {
            new Vector2(-640, 160), new Vector2(-320, 240), new Vector2(0, 280), new Vector2(320, 240),
            new Vector2(640, 160), new Vector2(-480, -64), new Vector2(0, -32), new Vector2(480, -64)
        };

        // Frames of each BossfightAnimator.Anims animation, in the enum's order: the windups are as
        // long as the animator's windup counts, SlamBig holds at 150 and goes on past 160.
        static readonly int[] Frames = {
            60, 60, 80, 40, 216, 40, 108, 72, 72, 72,   // Idle .. ArrowB
            72, 72, 219, 40, 90, 200, 60, 40, 40, 120   // FlySlow .. Die
        };

        public static void Register()
        {
            Content.Levels.Add(Name);
            EngineHost.RegisterScene(Name, Build);
            EngineHost.RegisterResource("Bossfight/ArrowStrike", () => {
                GameObject arrow = WithAnimator("ArrowStrike");
                Content.Child(arrow, "SubBeam").AddComponent<SpriteRenderer>().sharedMaterial = Material("SubBeam");
                arrow.AddComponent<ArrowStrike>();
                return arrow;
            });
            EngineHost.RegisterResource("Bossfight/BeamSweep", () => {
                GameObject beam = new GameObject("BeamSweep");
                beam.AddComponent<SpriteRenderer>().sharedMaterial = Material("Beam");
                beam.AddComponent<BeamSweep>();
                return beam;
            });
            EngineHost.RegisterResource("Bossfight/ChaseOrb", () => {
                GameObject orb = Sprite("ChaseOrb");
                orb.AddComponent<ChaseOrb>();
                orb.AddComponent<ChaseOrbCollider>();
                return orb;
            });
            EngineHost.RegisterResource("Bossfight/ClapFX", () => WithAnimator("ClapFX"));
            EngineHost.RegisterResource("Bossfight/LobOrb", () => {
                GameObject orb = new GameObject("LobOrb");
                Content.Child(orb, "Glow").AddComponent<SpriteRenderer>().sharedMaterial = Material("LobOrb");
                orb.AddComponent<LobOrb>();
                return orb;
            });
            // The prefabs that the receptacles' lights and the battery clone.
            EngineHost.RegisterResource("Bossfight/GrabParticle", () => {
                GameObject spark = Sprite("GrabParticle");
                spark.AddComponent<GrabParticle>();
                Content.Child(spark, "Spark");
                return spark;
            });
            EngineHost.RegisterResource("Bossfight/BatteryStream", () => Sprite("BatteryStream").AddComponent<OldFlowParticle>().gameObject);
            EngineHost.RegisterResource("AddableObjects/BasicText", () => new GameObject("BasicText", typeof(TextMesh)));
            // The strip that a death zone lays along each of its lines.
            EngineHost.RegisterResource("DeathAssets/DeathAsset", () => {
                GameObject strip = Sprite("DeathAsset");
                strip.AddComponent<VectorAssetKey>();
                return strip;
            });
            Content.TraceFields.Add(("phase", () => Boss == null ? "-" : Boss.phase.ToString()));
            Content.TraceFields.Add(("health", () => Boss == null ? "-" : Boss.health.ToString()));
            Content.TraceFields.Add(("boss", () => Boss == null ? "-" : Boss.animator.CurrentAnim + "(" + Math.Round(Boss.Position.x) + "," + Math.Round(Boss.Position.y) + ")"));
            Content.TraceFields.Add(("recs", () => Boss == null ? "-" : string.Concat(Receptacles.Select((x, i) =>
                GameObject.Find("Receptacles/Receptacle" + (i + 1)).GetComponent<FightReceptacle>().Count))));
            Content.TraceFields.Add(("lit", LitLines));
        }

        /// <summary>The floor zone's lines that are lit (deadly) and all its lines, as "lit/lines".</summary>
        public static string LitLines()
        {
            FightDeathZone zone = UnityEngine.Object.FindObjectOfType<FightDeathZone>();
            if (zone == null || zone.transform.childCount == 0)
                return "-";
            int lit = 0, lines = 0;
            foreach (Vector v in MasterController.GetCollisionVectors())
            {
                if (zone.Contains(v))
                {
                    lines++;
                    if (zone.CheckVector(v))
                        lit++;
                }
            }
            return lit + "/" + lines;
        }

        static BossfightController Boss
        {
            get
            {
                BossfightController boss = UnityEngine.Object.FindObjectOfType<BossfightController>();
                return boss != null && boss.animator != null ? boss : null;
            }
        }

        static void Build()
        {
            Content.Geometry(new[] { ("Room", Room), ("Shelter", Shelter) }.Concat(Floor()).ToArray());
            List<Gradient> ramps = Enumerable.Range(0, 5).Select(i => new Gradient()).ToList();
            Content.SetPrivate(GameObject.Find("LayerManager").GetComponent<LayerManager>(), "gradients", ramps);
            new GameObject("ColorChanges").AddComponent<ColorChangeManager>();

            PlayerRig.Build(new Vector2(-624, -256));
            GameObject canvas = new GameObject("Canvas");
            Image fade = Content.Child(canvas, "Fader").AddComponent<Image>();
            fade.color = Color.black;
            GameObject.Find("Main Camera/FadeLoader").GetComponent<FadeLoader>().fader = fade;
            new GameObject("Start").AddComponent<StartPoint>().transform.position = new Vector2(-624, -320);
            Checkpoint checkpoint = Content.Box<Checkpoint>(new GameObject("FightCheckpoint"), -624, -256, 64, 128);
            checkpoint.spawnPosition = new Coord(0, -32);

            CameraZone zone = Content.Box<CameraZone>(new GameObject("ArenaZone"), 0, 0, 5000, 4000);
            zone.multiplier = Coord.Zero;
            // The floor's zone, whose lines the burn, the arrows and the grounded boss light.
            Content.Box<FightDeathZone>(new GameObject("FloorDeathZone"), 0, -320, 1664, 64).kind = DeathZone.DeathZoneKind.Ground;

            GameObject fight = new GameObject("Bossfight");
            GameObject bossObject = Content.Child(fight, "Boss");
            bossObject.transform.position = new Vector2(0, 96);
            bossObject.layer = 10;
            bossObject.AddComponent<BossfightSoundController>();
            BossfightSoundController sound = bossObject.GetComponent<BossfightSoundController>();
            foreach (string clip in new[] { "lobShoot", "lobWindup", "lobConstant", "clap", "clapWindup", "beam", "burnWindup", "burnDo", "snap", "arrowWindup", "arrowShoot" })
                typeof(BossfightSoundController).GetField(clip).SetValue(sound, Title.Clip(clip, 0.5f));
            GameObject sprite = Content.Child(bossObject, "Sprite");
            sprite.AddComponent<SpriteRenderer>().sharedMaterial = Material("Boss");
            BossfightAnimator animator = sprite.AddComponent<BossfightAnimator>();
            Anims(animator, typeof(BossfightAnimator.Anims), i => Frames[i]);
            animator.BuildDictionary();
            BossfightController boss = bossObject.AddComponent<BossfightController>();
            SpriteRenderer[] hints = Enumerable.Range(1, 3).Select(i => {
                SpriteRenderer hint = Content.Child(fight, "Hint" + i).AddComponent<SpriteRenderer>();
                hint.transform.position = new Vector2(0, 256);
                return hint;
            }).ToArray();
            boss.tut1 = hints[0];
            boss.tut2 = hints[1];
            boss.tut3 = hints[2];
            Content.Child(fight, "BurnVisuals").AddComponent<SpriteRenderer>();

            GameObject receptacles = new GameObject("Receptacles");
            GameObject slams = new GameObject("SlamPoints");
            for (int i = 0; i < Receptacles.Length; i++)
            {
                GameObject go = Content.Child(receptacles, "Receptacle" + (i + 1));
                ReceptacleAvailableFX light = Content.Child(go, "Light").AddComponent<ReceptacleAvailableFX>();
                light.starSprite = new UnityEngine.Sprite { name = "Star" };
                light.glowSprite = new UnityEngine.Sprite { name = "Glow" };
                light.barSprite = new UnityEngine.Sprite { name = "Bar" };
                light.grabParticle = Resources.Load<GameObject>("Bossfight/GrabParticle");
                GameObject totem = Content.Child(go, "Pedestal/Totem");
                totem.AddComponent<SpriteRenderer>().sharedMaterial = Material("Totem");
                TotemAnimator totemAnimator = totem.AddComponent<TotemAnimator>();
                Anims(totemAnimator, typeof(TotemAnimator.Anims), _ => 30);
                totemAnimator.BuildDictionary();
                FightReceptacle receptacle = Content.Box<FightReceptacle>(go, Receptacles[i], -320, 224, 224);
                SlamPoint slam = Content.Box<SlamPoint>(Content.Child(slams, "Slam" + (i + 1)), Receptacles[i], -176, 32, 96);
                slam.nearest = receptacle;
            }
            GameObject flyPoints = new GameObject("FlyPoints");
            for (int i = 0; i < FlyPoints.Length; i++)
                Content.Child(flyPoints, "Fly" + (i + 1)).AddComponent<FlyPoint>().transform.position = FlyPoints[i];

            GameObject battery = new GameObject("WindBattery");
            battery.transform.position = new Vector2(0, 448);
            GameObject mote = Sprite("Mote");
            mote.transform.SetParent(battery.transform, false);
            mote.AddComponent<QuickScaleAnimator>();
            battery.AddComponent<WindBattery>();
            WindBatteryLegacy stream = battery.AddComponent<WindBatteryLegacy>();
            stream.spawn = Resources.Load<GameObject>("Bossfight/BatteryStream");

            GameObject door = new GameObject("Ending");
            door.AddComponent<EndDoor>();
            EndPoint end = Content.Box<EndPoint>(Content.Child(door, "EndingPoint"), 0, 1536, 64, 128);
            end.nextLevel = Content.SceneRef(Hub.Grove);
        }

        /// <summary>The floor's blocks, one per stretch of FloorStretches, from y = -448 up to the floor.</summary>
        static IEnumerable<(string, Vector2[])> Floor()
        {
            return Enumerable.Range(1, FloorStretches.Length - 1).Select(i => ("Floor" + i, new[] {
                new Vector2(FloorStretches[i - 1], -448), new Vector2(FloorStretches[i - 1], -320),
                new Vector2(FloorStretches[i], -320), new Vector2(FloorStretches[i], -448)
            }));
        }

        /// <summary>Blank frames for each animation of an animator's enum.</summary>
        static void Anims(RootAnimator animator, Type anims, Func<int, int> frames)
        {
            UnityEngine.Sprite blank = new UnityEngine.Sprite { name = "Blank" };
            string[] names = Enum.GetNames(anims);
            for (int i = 0; i < names.Length; i++)
            {
                AnimationData anim = new AnimationData { name = names[i] };
                for (int f = 0; f < frames(i); f++)
                    anim.frames.Add(blank);
                animator.anims.Add(anim);
            }
        }

        static GameObject Sprite(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<SpriteRenderer>().sharedMaterial = Material(name);
            return go;
        }

        static GameObject WithAnimator(string name)
        {
            GameObject go = Sprite(name);
            go.AddComponent<Animator>();
            return go;
        }

        static Material Material(string name)
        {
            return new Material((Shader)null) { name = name };
        }
    }
}

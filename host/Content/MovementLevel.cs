using UnityEngine;

namespace Host
{
    /// <summary>
    /// A level for the movement, flight, death and camera jobs. From the left: a wall, the start,
    /// a low ceiling, checkpoint A (priority 0), a pit with a death zone, checkpoint B (priority 1),
    /// and a wall 640 high with a ledge on top, where a camera zone holds the camera on its middle
    /// and the exit door stands. The ground is at y = 0, so the bird (16 x 64) stands at y = 32.
    /// Also registers AddableObjects/Checkpoint, whose sprites and flame every checkpoint takes.
    /// </summary>
    public static class MovementLevel
    {
        public const string Name = "Kingdom_Test_Movement";

        // Solid outlines (Content.Geometry).
        static readonly Vector2[] Ground = {
            new Vector2(-768, -576), new Vector2(-768, 768), new Vector2(-704, 768),   // left wall
            new Vector2(-704, 0), new Vector2(320, 0),                                 // ground to the pit
            new Vector2(320, -512), new Vector2(576, -512), new Vector2(576, 0),       // the pit
            new Vector2(1056, 0),                                                      // ground to the wall
            new Vector2(1056, 640), new Vector2(1600, 640),                            // the wall and its ledge
            new Vector2(1600, 1280), new Vector2(1664, 1280), new Vector2(1664, -576)  // right wall
        };
        static readonly Vector2[] Ceiling = {
            new Vector2(-576, 192), new Vector2(-576, 256), new Vector2(-320, 256), new Vector2(-320, 192)
        };

        public static void Register()
        {
            Content.Levels.Add(Name);
            EngineHost.RegisterScene(Name, Build);
            EngineHost.RegisterResource("AddableObjects/Checkpoint", BuildCheckpoint);
        }

        static Object BuildCheckpoint()
        {
            GameObject go = new GameObject("Checkpoint");
            Checkpoint checkpoint = go.AddComponent<Checkpoint>();
            checkpoint.visualLantern = new Sprite { name = "Lantern" };
            checkpoint.visualClosed = new Sprite { name = "LanternClosed" };
            checkpoint.flamePrefab = new GameObject("Flame", typeof(SpriteRenderer));
            return go;
        }

        static void Build()
        {
            Content.Geometry(("Ground", Ground), ("Ceiling", Ceiling));

            PlayerRig.Build(new Vector2(-512, 64));
            Controls.BuildPrompts();
            new GameObject("Start").AddComponent<StartPoint>().transform.position = new Vector2(-512, 0);

            GameObject checkpoints = new GameObject("Checkpoints");
            AddCheckpoint(checkpoints, "A", -128, 0);
            AddCheckpoint(checkpoints, "B", 768, 1);

            Content.Box<DeathZone>(new GameObject("Pit"), 448, -256, 256, 384);

            GameObject zones = new GameObject("CameraZones");
            CameraZone top = Content.Box<CameraZone>(Content.Child(zones, "Top"), 1328, 960, 544, 640);
            // Every point of the zone maps onto its centre: the camera holds still there.
            top.multiplier = Coord.Zero;
            top.warmupTime = 30;
            top.cooldownTime = 30;

            GameObject door = new GameObject("Exit");
            door.AddComponent<EndDoor>();
            EndPoint exit = Content.Box<EndPoint>(Content.Child(door, "ExitPoint"), 1536, 672, 32, 64);
            exit.nextLevel = Content.SceneRef(TestLevel.Name);
        }

        /// <summary>A checkpoint box 64 x 128 standing on the ground, spawning the bird on it.</summary>
        static void AddCheckpoint(GameObject parent, string name, float x, float priority)
        {
            Checkpoint checkpoint = Content.Box<Checkpoint>(Content.Child(parent, name), x, 64, 64, 128);
            checkpoint.priority = priority;
            checkpoint.spawnPosition = new Coord(0, -32);
        }
    }
}

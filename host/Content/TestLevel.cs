using UnityEngine;

namespace Host
{
    /// <summary>
    /// A level for the geometry job: a closed room around the start at the origin, with flat
    /// ground, a slope rising into the right wall, a wall on each side and a ceiling low enough for
    /// the bird's jump. Inside it the bird (16 x 64) can reach x from -312 to 312 and y from -64
    /// to 64. The exit, which a level needs and which goes on touch, sits inside the left wall.
    /// </summary>
    public static class TestLevel
    {
        public const string Name = "Kingdom_Test_Geometry";

        // Solid outlines (Content.Geometry).
        static readonly Vector2[] Ground = {
            new Vector2(-384, -192), new Vector2(-384, 256), new Vector2(-320, 256),   // left wall
            new Vector2(-320, -96), new Vector2(128, -96),                             // ground
            new Vector2(320, 0),                                                       // slope
            new Vector2(320, 256), new Vector2(384, 256), new Vector2(384, -192)       // right wall
        };
        static readonly Vector2[] Ceiling = {
            new Vector2(-352, 96), new Vector2(-352, 160), new Vector2(352, 160), new Vector2(352, 96)
        };

        public static void Register()
        {
            Content.Levels.Add(Name);
            EngineHost.RegisterScene(Name, Build);
        }

        static void Build()
        {
            Content.Geometry(("Ground", Ground), ("Ceiling", Ceiling));

            PlayerRig.Build(new Vector2(0, -32));
            new GameObject("Start").AddComponent<StartPoint>().transform.position = new Vector2(0, -96);

            GameObject door = new GameObject("Exit");
            door.AddComponent<EndDoor>();
            EndPoint exit = Content.Box<EndPoint>(Content.Child(door, "ExitPoint"), -352, -64, 32, 64);
            exit.nextLevel = Content.SceneRef(MovementLevel.Name);
        }
    }
}

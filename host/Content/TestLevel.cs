using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// A level for the geometry job: a closed room around the player's start at the origin, with
    /// flat ground, a slope rising into the right wall, a wall on each side and a ceiling. Inside it
    /// the player's 16 x 64 body can reach x from -312 to 312 and y from -64 to 128.
    /// </summary>
    public static class TestLevel
    {
        public const string Name = "Kingdom_Test_Geometry";

        // Solid outlines, clockwise (y up), on the 16-unit grid that SaveManager.CheckVectorAlign asks for.
        static readonly Vector2[] Ground = {
            new Vector2(-384, -192), new Vector2(-384, 256), new Vector2(-320, 256),   // left wall
            new Vector2(-320, -96), new Vector2(128, -96),                             // ground
            new Vector2(320, 0),                                                       // slope
            new Vector2(320, 256), new Vector2(384, 256), new Vector2(384, -192)       // right wall
        };
        static readonly Vector2[] Ceiling = {
            new Vector2(-352, 160), new Vector2(-352, 224), new Vector2(352, 224), new Vector2(352, 160)
        };

        public static void Register()
        {
            Content.Levels.Add(Name);
            EngineHost.RegisterScene(Name, Build);
        }

        static void Build()
        {
            new GameObject("Controller").AddComponent<EditorManager>();

            // The main camera carries the FadeLoader that EditorManager.CheckRequiredObjects hands the fade image to.
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Content.Child(camera, "FadeLoader").AddComponent<FadeLoader>();

            GameObject layers = new GameObject("LayerManager");
            layers.AddComponent<LayerManager>();
            GameObject playerLayer = Content.Child(layers, Layer.PLAYER_LAYER);
            Content.Child(playerLayer, "Art");
            Layer layer = playerLayer.AddComponent<Layer>();
            layer.parallaxDepth = Layer.PLAYER_DEPTH;
            layer.vectors = new Vector.VectorManager();
            GameObject polygons = Content.Child(playerLayer, "Polygons");
            AddPolygon(polygons, layer, "Ground", Ground);
            AddPolygon(polygons, layer, "Ceiling", Ceiling);

            new GameObject("Player").AddComponent<GeometryBody>();
        }

        /// <summary>
        /// The body of the geometry job: a Player without its movement, modules or level start, moved
        /// by PhysicsObject's arrow-key test movement (16 units a step; up or down overrides sideways)
        /// and meeting surfaces with PhysicsObject's default hooks.
        /// </summary>
        class GeometryBody : Player
        {
            protected override void OnStart()
            {
                hitbox = new Rectangle(Position, 16, 64);
            }

            protected override void BehaviorUpdate()
            {
                if (UnityEngine.Input.GetKey(KeyCode.LeftArrow))
                    Velocity = new Coord(-16, 0);
                else if (UnityEngine.Input.GetKey(KeyCode.RightArrow))
                    Velocity = new Coord(16, 0);
                if (UnityEngine.Input.GetKey(KeyCode.UpArrow))
                    Velocity = new Coord(0, 16);
                else if (UnityEngine.Input.GetKey(KeyCode.DownArrow))
                    Velocity = new Coord(0, -16);
            }

            protected override void PostPhysicsUpdate()
            {
            }

            // PhysicsObject's defaults, in place of the bird's.
            protected override bool ConserveMomentum(Vector previous, Vector current) => true;

            protected override bool OnOffEdge(double t, double frame) => false;

            protected override void OnLand(Vector previous, Vector current, Coord originalVelocity)
            {
            }

            protected override void PickContact(List<Vector> multi, ref Vector def)
            {
            }
        }

        /// <summary>
        /// A polygon with its collider outline. A level file also holds the layer's collision
        /// vectors, made from the outlines by the level editor; SaveManager.LoadPolygonVectors, the
        /// editor's conversion, makes them here.
        /// </summary>
        static void AddPolygon(GameObject parent, Layer layer, string name, Vector2[] outline)
        {
            GameObject go = Content.Child(parent, name);
            go.tag = Polygon.TAG;
            go.AddComponent<Polygon>().vectors = new List<Vector>();
            go.AddComponent<PolygonCollider2D>().points = outline;
            SaveManager.LoadPolygonVectors(go.transform, layer);
        }
    }
}

using System.Collections.Generic;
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

        // Solid outlines, clockwise (y up), on the 16-unit grid that SaveManager.CheckVectorAlign asks for.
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
            new GameObject("Controller").AddComponent<EditorManager>();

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

            PlayerRig.Build(new Vector2(0, -32));
            new GameObject("Start").AddComponent<StartPoint>().transform.position = new Vector2(0, -96);

            GameObject door = new GameObject("Exit");
            door.AddComponent<EndDoor>();
            GameObject point = Content.Child(door, "ExitPoint");
            point.transform.position = new Vector2(-352, -64);
            point.transform.localScale = new Vector3(32, 64, 1);
            point.AddComponent<EndPoint>().nextLevel = Content.SceneRef(MovementLevel.Name);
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

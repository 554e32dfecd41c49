using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The scenes and Resources assets that the game's scripts load, built in code with only the
    /// objects, components and field values the scripts look up or read. One builder per scene or
    /// asset group, each in its own file.
    /// </summary>
    public static class Content
    {
        /// <summary>The level scenes the host builds; each gets a SceneNode in the management scene.</summary>
        public static readonly List<string> Levels = new List<string>();

        /// <summary>
        /// The fields a job's content adds at the end of the trace line, in the order added: a name
        /// of lowercase letters and the field's text ("-" where it does not apply).
        /// </summary>
        public static readonly List<(string name, Func<string> value)> TraceFields = new List<(string, Func<string>)>();

        public static void Register()
        {
            Levels.Clear();
            TraceFields.Clear();
            TestLevel.Register();
            MovementLevel.Register();
            PlayerRig.Register();
            LevelAssets.Register();
            Hub.Register();
            FlowLevels.Register();
            Title.Register();
            Leaderboards.Register();
            VisualsLevel.Register();
            Persistent.Register();
            CutsceneLevel.Register();
            Ending.Register();
            Controls.Register();
            Dreams.Register();
            BossArena.Register();
            Management.Register();
            Sandbox.Register();
            // The title's version number, the last field of the trace.
            TraceFields.Add(("version", Title.Version));
        }

        /// <summary>
        /// The object at a slash-separated path below a parent, made where missing.
        /// </summary>
        public static GameObject Child(GameObject parent, string path)
        {
            foreach (string name in path.Split('/'))
            {
                Transform found = parent.transform.Find(name);
                if (found == null)
                {
                    GameObject made = new GameObject(name);
                    made.transform.SetParent(parent.transform, false);
                    parent = made;
                }
                else
                    parent = found.gameObject;
            }
            return parent;
        }

        /// <summary>
        /// What every level holds: the root Controller (EditorManager), ColorChanges (the
        /// ColorChangeManager that SceneStart finds by name) and a LayerManager whose
        /// PlayerLayer has the given solid outlines (clockwise, y up, on the 16-unit grid that
        /// SaveManager.CheckVectorAlign asks for) as polygons. A level file also holds the layer's
        /// collision vectors, made from the outlines by the level editor; SaveManager.LoadPolygonVectors,
        /// the editor's conversion, makes them here.
        /// </summary>
        public static void Geometry(params (string name, Vector2[] outline)[] outlines)
        {
            new GameObject("Controller").AddComponent<EditorManager>();
            new GameObject("ColorChanges").AddComponent<ColorChangeManager>();

            GameObject layers = new GameObject("LayerManager");
            layers.AddComponent<LayerManager>();
            GameObject playerLayer = Child(layers, Layer.PLAYER_LAYER);
            Child(playerLayer, "Art");
            Layer layer = playerLayer.AddComponent<Layer>();
            layer.parallaxDepth = Layer.PLAYER_DEPTH;
            layer.vectors = new Vector.VectorManager();
            foreach (var (name, outline) in outlines)
            {
                GameObject go = Child(playerLayer, "Polygons/" + name);
                go.tag = Polygon.TAG;
                go.AddComponent<Polygon>().vectors = new List<Vector>();
                go.AddComponent<PolygonCollider2D>().points = outline;
                SaveManager.LoadPolygonVectors(go.transform, layer);
            }
        }

        /// <summary>A box object: its box is the transform's position and scale.</summary>
        public static T Box<T>(GameObject go, float x, float y, float width, float height) where T : Component
        {
            go.transform.position = new Vector2(x, y);
            go.transform.localScale = new Vector3(width, height, 1);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A SceneReference as a scene file stores it: its name and path fields are private and
        /// filled by deserialisation, so they are set the same way here.
        /// </summary>
        public static SceneReference SceneRef(string name)
        {
            object reference = new SceneReference();
            SetPrivate(reference, "name", name);
            SetPrivate(reference, "path", ScenePath(name));
            return (SceneReference)reference;
        }

        /// <summary>
        /// A private serialised field, set as loading a scene or prefab file sets it; it may be
        /// declared by a base class.
        /// </summary>
        public static void SetPrivate(object target, string field, object value)
        {
            FieldOf(target, field).SetValue(target, value);
        }

        /// <summary>A field's value, public or private, for a trace that shows what the engine would.</summary>
        public static object GetPrivate(object target, string field)
        {
            return FieldOf(target, field).GetValue(target);
        }

        static FieldInfo FieldOf(object target, string field)
        {
            for (Type type = target.GetType(); ; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                    return info;
            }
        }

        public static string ScenePath(string name)
        {
            return "Assets/Scenes/" + name + ".unity";
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// A level for the visual effects. The ground runs from the start (x = -512) past checkpoint C
    /// (colour ramp 1) to the colour change: trigger A at x = 256, a zone up to trigger B at x = 768
    /// that leads to ramp 2, then a pit with a death zone and the exit. The layer manager holds two ramps; beside
    /// the PlayerLayer are the layers Hills (depth 30, with a ring polygon whose hole the mesh leaves
    /// out) and Mountains (depth 60, with scrolling water, a waterfall and the flow layer), each drawn
    /// by its own camera of the ParallaxMover. The ground carries edge decorations; a torch
    /// (AnimatorSimple, looping) and a banner (SpriteAnimController over AnimPlayer, played once) are
    /// animated. Also registers the Resources these need (BasicQuad, the VectorAssets theme and its
    /// templates) and the trace fields of the level.
    /// </summary>
    public static class VisualsLevel
    {
        public const string Name = "Kingdom_Test_Visuals";
        public const float HillsDepth = 30, MountainsDepth = 60;
        const string Theme = "Leaves";

        static readonly Vector2[] Ground = {
            new Vector2(-768, -576), new Vector2(-768, 768), new Vector2(-704, 768),
            new Vector2(-704, 0), new Vector2(1152, 0),                                // ground to the pit
            new Vector2(1152, -512), new Vector2(1408, -512), new Vector2(1408, 0),    // the pit
            new Vector2(1856, 0), new Vector2(1856, 768), new Vector2(1920, 768), new Vector2(1920, -576)
        };
        // The ring on the Hills layer: a square 512 wide with a square hole 256 wide in its middle.
        public static readonly Vector2[] RingOuter = {
            new Vector2(0, 0), new Vector2(0, 512), new Vector2(512, 512), new Vector2(512, 0)
        };
        public static readonly Vector2[] RingHole = {
            new Vector2(128, 128), new Vector2(384, 128), new Vector2(384, 384), new Vector2(128, 384)
        };

        // The two colour ramps: each layer's main colour is the ramp at its first gradient time,
        // its secondary colour at the second.
        public static readonly Color[][] Ramps = {
            new[] { new Color(0.2f, 0.4f, 0.8f), new Color(0.1f, 0.2f, 0.4f) },
            new[] { new Color(0.9f, 0.5f, 0.2f), new Color(0.5f, 0.2f, 0.1f) }
        };

        public static void Register()
        {
            Content.Levels.Add(Name);
            EngineHost.RegisterScene(Name, Build);
            // ParallaxMover shows the layers through this quad when they render below full size.
            EngineHost.RegisterResource("BasicQuad", () => {
                GameObject quad = new GameObject("BasicQuad");
                quad.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "BasicQuad" };
                return quad;
            });
            // The edge decoration theme: its frames are named by the length they cover.
            EngineHost.RegisterResource("VectorAssets/" + Theme, () => {
                GameObject theme = new GameObject(Theme);
                theme.AddComponent<AnimatorSimple>().frames = new[] { "path128", "path64", "path16" }.Select(n => new Sprite { name = n + "_" + Theme }).ToList();
                return theme;
            });
            EngineHost.RegisterResource("blankVectorAsset", () => {
                GameObject asset = new GameObject("blankVectorAsset", typeof(SpriteRenderer), typeof(VectorAssetKey));
                asset.tag = VectorAssets.TAG;
                return asset;
            });
            foreach (string corner in new[] { "blankVectorEdge", "blurVectorEdge" })
                EngineHost.RegisterResource(corner, () => new GameObject(corner, typeof(SpriteRenderer)));

            Content.TraceFields.Add(("ramp", () => Find<LayerManager>("LayerManager", m => m.currentRamp.ToString())));
            Content.TraceFields.Add(("color", () => Find<Layer>("LayerManager/" + Layer.PLAYER_LAYER, l => Rgb(l.Material.GetColor("_MainColor")))));
            Content.TraceFields.Add(("water", () => Find<SpriteRenderer>("Water", r => {
                MaterialPropertyBlock block = new MaterialPropertyBlock();
                r.GetPropertyBlock(block);
                return Program.Number(r.transform.localPosition.x) + ":" + Rgb(block.GetColor("_MainColor"));
            })));
            Content.TraceFields.Add(("layers", Layers));
            Content.TraceFields.Add(("bg", () => Find<ParallaxMover>("Main Camera", p =>
                Program.Number(p.quality) + ":" + UnityEngine.Object.FindObjectsOfType<Camera>().Count(c => c.targetTexture != null))));
            Content.TraceFields.Add(("sprites", () => Find<AnimatorSimple>("Torch", a => "torch" + Content.GetPrivate(a, "framePointer")) + "," +
                Find<AnimPlayer>("Banner", a => "banner" + a.Frame)));
            Content.TraceFields.Add(("mesh", () => Find<MeshFilter>("Ring", f => Program.Number(Area(f.sharedMesh)))));
            Content.TraceFields.Add(("flow", () => Find<FlowShaderProcessor>("FlowLayer", f => f.steps + ":" + (f.field != null ? f.field.width + "x" + f.field.height : "-"))));
        }

        static void Build()
        {
            Content.Geometry(("Ground", Ground));
            GameObject manager = GameObject.Find("LayerManager");
            Content.SetPrivate(manager.GetComponent<LayerManager>(), "gradients", Ramps.Select(Ramp).ToList());
            Layer player = manager.transform.Find(Layer.PLAYER_LAYER).GetComponent<Layer>();
            // The player's layer sorts at depth 0, as SceneStart.SetRenderOrders asks of it.
            Content.SetPrivate(player, "sortingDepth", 0f);
            Colors(player, 0, 1);
            Layer hills = AddLayer(manager, "Hills", HillsDepth, 3, 0.5f);
            Layer mountains = AddLayer(manager, "Mountains", MountainsDepth, 6, 1);

            // The ring, its hole (hidden, as the editor leaves holes) a child polygon of it; the
            // editor saved the mesh that RebuildMesh makes.
            GameObject ring = Polygon(hills.PolygonParent.gameObject, "Ring", RingOuter, hills, false);
            Polygon(ring, "PolygonHole", RingHole, hills, true);
            ring.GetComponent<Polygon>().RebuildMesh();

            // The decorations the editor put along the top of the ground.
            Transform ground = player.PolygonParent.Find("Ground");
            LayerManager.CurrentLayer = player;
            VectorAssets.currentTheme = Theme;
            foreach (Vector v in ground.GetComponent<Polygon>().vectors.Where(v => v.Exists && v.Y1 == 0 && v.Y2 == 0 && v.X1 < v.X2 && v.X1 < 0))
                VectorAssets.AddVectorAssets(ground.gameObject, v);
            VectorAssets.currentTheme = VectorAssets.NO_THEME;

            PlayerRig.Build(new Vector2(-512, 64));
            GameObject.Find("Main Camera").AddComponent<EnableCameraDepthInForward>();
            new GameObject("Start").AddComponent<StartPoint>().transform.position = new Vector2(-512, 0);
            Checkpoint checkpoint = Content.Box<Checkpoint>(Content.Child(new GameObject("Checkpoints"), "C"), -256, 64, 64, 128);
            checkpoint.colorRamp = 1;
            checkpoint.spawnPosition = new Coord(0, -32);
            Content.Box<DeathZone>(new GameObject("Pit"), 1280, -256, 256, 384);
            FlowLevels.Door("Exit", "ExitPoint", 1728, TestLevel.Name);

            GameObject change = Content.Child(GameObject.Find("ColorChanges"), "ToRamp2");
            change.AddComponent<ColorChange>();
            Content.Box<ColorChangeTrigger>(Content.Child(change, "A"), 256, 64, 64, 128).newRamp = 1;
            Content.Box<ColorChangeZone>(Content.Child(change, "Zone"), 512, 64, 512, 128);
            Content.Box<ColorChangeTrigger>(Content.Child(change, "B"), 768, 64, 64, 128).newRamp = 2;

            // Water scrolls along under the Mountains' colour; the waterfall's sheet takes it too.
            GameObject water = Content.Child(mountains.ArtParent.gameObject, "Water");
            water.transform.localPosition = new Vector3(0, -200, 0);
            water.AddComponent<SpriteRenderer>().sharedMaterial = Seeded("Water", ("_speed", 1f));
            QuickWater scroll = water.AddComponent<QuickWater>();
            scroll.shift = new Vector3(128, 0, 0);
            scroll.copyCount = 2;
            scroll.copyShift = new Vector3(128, 0, 0);
            water.AddComponent<WaterMaterialSerializer>().block.speed = 1;
            GameObject fall = Content.Child(mountains.ArtParent.gameObject, "Waterfall");
            fall.transform.localPosition = new Vector3(256, 256, 0);
            WaterfallParticle particle = fall.AddComponent<WaterfallParticle>();
            particle.count = 20;
            particle.range = 16;
            particle.speed = 0.05f;
            particle.layer = mountains;
            GameObject sheet = Content.Child(fall, "Sheet");
            sheet.AddComponent<SpriteRenderer>().sharedMaterial = Seeded("Waterfall", ("_tilexscale", 1f), ("_tileyscale", 4f), ("_tileystretch", 2f), ("_opacity", 0.8f), ("_speed", 1f));
            sheet.AddComponent<WaterfallMaterialSerializer>().block = new WaterfallMaterialSerializer.WaterfallBlock { tilexScale = 1, tileyScale = 4, tileyStretch = 2, opacity = 0.8f, speed = 1 };
            // The other sprites whose shader values their serializers push, under their layers.
            Serialized<WaterEdgeSplashMaterialSerializer>(mountains, "WaterEdge");
            Serialized<WaterfallSplashMaterialSerializer>(mountains, "Waterfall/Splash");
            Serialized<CloudMaterialSerializer>(hills, "Cloud");
            Serialized<GenericFloatMaterialSerializer>(hills, "Mist").block = new GenericFloatMaterialSerializer.Block { ["_opacity"] = 0.5f };
            Serialized<GenericColorMaterialSerializer>(mountains, "Glint").block = new GenericColorMaterialSerializer.Block { ["_MainColor"] = Color.white };
            Serialized<GlowMaterialSerializer>(player, "Glow").transform.position = new Vector2(-384, 96);
            GameObject flow = Content.Child(mountains.ArtParent.gameObject, "FlowLayer");
            flow.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Flow" };
            flow.AddComponent<FlowShaderProcessor>();

            GameObject torch = Content.Child(player.ArtParent.gameObject, "Torch");
            torch.transform.position = new Vector2(-384, 96);
            torch.AddComponent<AnimatorSimple>().frames = Frames("Torch", 4);
            Content.SetPrivate(torch.GetComponent<AnimatorSimple>(), "frameRate", 12);
            GameObject banner = Content.Child(player.ArtParent.gameObject, "Banner");
            banner.transform.position = new Vector2(0, 160);
            Content.Child(banner, "Sprite").AddComponent<SpriteRenderer>();
            banner.AddComponent<AnimPlayer>().framerate = 10;
            StateAnimation wave = new StateAnimation();
            wave.name = "Wave";
            wave.loop = false;
            wave.frames = Frames("Wave", 6);
            SpriteAnimController controller = banner.AddComponent<SpriteAnimController>();
            controller.startingAnimation = "";
            controller.animList.Add(wave);
        }

        /// <summary>A layer of the manager at a parallax depth and sorting depth.</summary>
        static Layer AddLayer(GameObject manager, string name, float depth, float sorting, float gradientTime)
        {
            GameObject go = Content.Child(manager, name);
            Content.Child(go, "Polygons");
            Content.Child(go, "Art");
            Layer layer = go.AddComponent<Layer>();
            layer.parallaxDepth = depth;
            layer.vectors = new Vector.VectorManager();
            Content.SetPrivate(layer, "sortingDepth", sorting);
            Colors(layer, gradientTime, 1);
            return layer;
        }

        /// <summary>The layer's gradient times and its colours on the first ramp there.</summary>
        static void Colors(Layer layer, float main, float secondary)
        {
            layer.gradientTimes = new[] { main, secondary };
            Gradient first = Ramp(Ramps[0]);
            Content.SetPrivate(layer, "main", first.Evaluate(main));
            Content.SetPrivate(layer, "secondary", first.Evaluate(secondary));
        }

        static Gradient Ramp(Color[] colors)
        {
            return new Gradient { colorKeys = new[] { new GradientColorKey(colors[0], 0), new GradientColorKey(colors[1], 1) } };
        }

        /// <summary>A polygon below a parent with its outline, its vectors loaded into the layer; holes are hidden.</summary>
        static GameObject Polygon(GameObject parent, string name, Vector2[] outline, Layer layer, bool hidden)
        {
            GameObject go = Content.Child(parent, name);
            go.tag = global::Polygon.TAG;
            go.AddComponent<Polygon>().vectors = new List<Vector>();
            go.GetComponent<MeshRenderer>().enabled = !hidden;
            go.AddComponent<PolygonCollider2D>().points = outline;
            SaveManager.LoadPolygonVectors(go.transform, layer);
            return go;
        }

        /// <summary>A material whose shader properties start at the given values.</summary>
        static Material Seeded(string name, params (string property, float value)[] values)
        {
            Material material = new Material((Shader)null) { name = name };
            foreach (var (property, value) in values)
                material.SetFloat(property, value);
            material.SetColor("_MainColor", Color.white);
            return material;
        }

        /// <summary>A sprite in the layer's art with a material serializer.</summary>
        static T Serialized<T>(Layer layer, string path) where T : UniqueMaterialHelper
        {
            GameObject go = Content.Child(layer.ArtParent.gameObject, path);
            go.AddComponent<SpriteRenderer>().sharedMaterial = Seeded(go.name, ("_speed", 1f));
            return go.AddComponent<T>();
        }

        static List<Sprite> Frames(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToList();
        }

        /// <summary>The positions of the cameras that draw the layers at depths, as depth:(x,y) joined by "|".</summary>
        static string Layers()
        {
            ParallaxMover mover = UnityEngine.Object.FindObjectOfType<ParallaxMover>();
            if (mover == null || GameObject.Find("LayerManager/Hills") == null)
                return "-";
            var cameras = (List<Camera>)Content.GetPrivate(mover, "multiCameras");
            var depths = (List<float>)Content.GetPrivate(mover, "layerDepths");
            return string.Join("|", cameras.Select((c, i) => Program.Number(depths[i]) + ":(" + Program.Number(c.transform.position.x) + "," + Program.Number(c.transform.position.y) + ")"));
        }

        /// <summary>The value of a component on the object at a path, or "-" where there is none.</summary>
        static string Find<T>(string path, Func<T, string> value) where T : Component
        {
            GameObject go = GameObject.Find(path);
            T component = go != null ? go.GetComponent<T>() : null;
            return component != null ? value(component) : "-";
        }

        /// <summary>The area the triangles of a mesh cover.</summary>
        public static double Area(Mesh mesh)
        {
            double area = 0;
            for (int i = 0; i < mesh.triangles.Length; i += 3)
            {
                Vector3 a = mesh.vertices[mesh.triangles[i]], b = mesh.vertices[mesh.triangles[i + 1]], c = mesh.vertices[mesh.triangles[i + 2]];
                area += Math.Abs((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2;
            }
            return area;
        }

        static string Rgb(Color c)
        {
            return "(" + Program.Number(c.r) + "," + Program.Number(c.g) + "," + Program.Number(c.b) + ")";
        }

    }
}

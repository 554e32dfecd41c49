using System.Collections.Generic;
using UnityEngine;
using Point = SceneNode.StringVector2Pair;

namespace Host
{
    /// <summary>
    /// The management scene, loaded additively beside every level (LevelManager.LoadManagement), or
    /// first to start the game the way the title does: then PlayerPip.Start moves on to the saved hub
    /// or the first node. Its root objects are found by component: LevelManager, PlayerPip,
    /// SceneChanger with an AudioListener, and the camera with ManagementCamera.
    /// LevelManager's nodes carry the level data a scene file holds, in the tree that
    /// LevelManager.Refresh makes of it: the hub Forest_0_Grove first, with its levels and the hub
    /// Forest_3_Summit (which asks for one completed level) below it; then one bare node per test level,
    /// and the credits' and the dreams' nodes, of no type.
    /// </summary>
    public static class Management
    {
        public const string Name = "GameManagement";

        public static void Register()
        {
            EngineHost.RegisterScene(Name, Build);
            // The save the game plays (PlayerPip's active save).
            Content.TraceFields.Add(("save", () => {
                PlayerPip pip = Object.FindObjectOfType<PlayerPip>();
                return pip != null && pip.ActiveSave != null ? pip.ActiveSave.SaveName : "-";
            }));
        }

        static void Build()
        {
            GameObject levels = new GameObject("LevelManager");
            levels.AddComponent<LevelManager>();

            Point start = new Point("Start", FlowLevels.Start);
            Point toCanopy = new Point("ToCanopy", new Vector2(Hub.Doors[0], 64));
            Point toRoots = new Point("ToRoots", new Vector2(Hub.Doors[1], 64));
            Point toSummit = new Point("ToSummit", new Vector2(Hub.Doors[2], 64));
            Point levelExit = new Point("ToGrove", FlowLevels.Exit);
            Point summitExit = new Point("ToGrove", new Vector2(0, 64));

            SceneNode grove = Node(levels, Hub.Grove, SceneNode.LevelType.Hub, 0, 0, 0,
                new[] { start, toCanopy, toRoots, toSummit },
                (toCanopy, FlowLevels.Canopy, start), (toRoots, FlowLevels.Roots, start), (toSummit, Hub.Summit, summitExit));
            SceneNode canopy = Node(grove.gameObject, FlowLevels.Canopy, SceneNode.LevelType.Level, 4, 1, 0,
                new[] { start, levelExit }, (levelExit, Hub.Grove, toCanopy));
            SceneNode roots = Node(grove.gameObject, FlowLevels.Roots, SceneNode.LevelType.Level, 1, 0, 0,
                new[] { start, levelExit }, (levelExit, Hub.Grove, toRoots));
            // The levels' score tables (any% and 100%) on the leaderboard service.
            (canopy.levelData.tableIDAnyPercent, canopy.levelData.tableID100Percent) = (1, 2);
            (roots.levelData.tableIDAnyPercent, roots.levelData.tableID100Percent) = (3, 4);
            Node(grove.gameObject, Hub.Summit, SceneNode.LevelType.Hub, 0, 0, 1,
                new[] { start, summitExit }, (summitExit, Hub.Grove, toSummit));

            foreach (string level in Content.Levels)
                Node(levels, level, SceneNode.LevelType.Level, 0, 0, 0, new Point[0]);
            Node(levels, Ending.Credits, SceneNode.LevelType.Null, 0, 0, 0, new Point[0]);
            // The dreams are story scenes: they leave without results.
            foreach (string dream in Dreams.Names)
                Node(levels, dream, SceneNode.LevelType.Null, 0, 0, 0, new Point[0]);

            new GameObject("PlayerPip").AddComponent<PlayerPip>();

            GameObject changer = new GameObject("SceneChanger");
            changer.AddComponent<AudioListener>();
            changer.AddComponent<SceneChanger>();

            GameObject camera = new GameObject("ManagementCamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<ManagementCamera>();
        }

        /// <summary>
        /// A node: its scene, type, counts, the totems a hub asks for, its entrances (start points
        /// first, then end points by position) and its exits (end point, scene, arrival there).
        /// </summary>
        static SceneNode Node(GameObject parent, string scene, SceneNode.LevelType type, int birds, int totems, int totemQuota,
            Point[] entrances, params (Point exit, string scene, Point arrival)[] exits)
        {
            var endPoints = new SceneNode.EndPointDictionary();
            foreach (var e in exits)
                endPoints.Add(e.exit, new SceneNode.EndPointDestination { scene = Content.SceneRef(e.scene), destination = e.arrival });
            SceneNode node = Content.Child(parent, scene).AddComponent<SceneNode>();
            node.scene = Content.SceneRef(scene);
            node.levelData = new SceneNode.LevelData {
                type = type,
                collectibirds = birds,
                totems = totems,
                totemQuota = totemQuota,
                endPoints = endPoints,
                entrances = new List<Point>(entrances),
                hasValue = exits.Length > 0
            };
            return node;
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The management scene, loaded additively beside every level (LevelManager.LoadManagement). Its
    /// root objects are found by component: LevelManager (one SceneNode child per level, child 0 the
    /// first), PlayerPip, SceneChanger with an AudioListener, and the camera with ManagementCamera.
    /// </summary>
    static class Management
    {
        public const string Name = "GameManagement";

        public static void Register()
        {
            EngineHost.RegisterScene(Name, Build);
        }

        static void Build()
        {
            GameObject levels = new GameObject("LevelManager");
            levels.AddComponent<LevelManager>();
            foreach (string level in Content.Levels)
            {
                SceneNode node = Content.Child(levels, level).AddComponent<SceneNode>();
                node.scene = Content.SceneRef(level);
                node.levelData = new SceneNode.LevelData {
                    type = SceneNode.LevelType.Level,
                    endPoints = new SceneNode.EndPointDictionary(),
                    entrances = new List<SceneNode.StringVector2Pair>()
                };
            }

            new GameObject("PlayerPip").AddComponent<PlayerPip>();

            GameObject changer = new GameObject("SceneChanger");
            changer.AddComponent<AudioListener>();
            changer.AddComponent<SceneChanger>();

            GameObject camera = new GameObject("ManagementCamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<ManagementCamera>();
        }
    }
}

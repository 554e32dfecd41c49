using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValviRio.KingsBird.UI;

namespace Host
{
    /// <summary>
    /// Resources/DontDestroyOnLoadObjects: the persistent objects that DDObjectChecker.CheckDDOL
    /// clones once. GameManagementLoader (read off the template itself) names the management scene;
    /// MenuInputManager sits on the root, the EventSystem with MenuInputModuleUpdater and DDCanvas
    /// below it. DDCanvas holds PauseMenuSettings and the option controls that UserSettings finds by
    /// path under DDCanvas/PauseMenu/Menu/Options.
    /// </summary>
    static class Persistent
    {
        public static void Register()
        {
            EngineHost.RegisterResource("DontDestroyOnLoadObjects", Build);
        }

        static Object Build()
        {
            GameObject root = new GameObject("DontDestroyOnLoadObjects");
            root.AddComponent<GameManagementLoader>().gameManagement = Content.SceneRef(Management.Name);
            root.AddComponent<MenuInputManager>();

            GameObject events = Content.Child(root, "EventSystem");
            events.AddComponent<EventSystem>();
            events.AddComponent<MenuInputModuleUpdater>();

            GameObject canvas = Content.Child(root, "DDCanvas");
            Content.Child(canvas, "Overlay");
            GameObject pause = Content.Child(canvas, "PauseMenu");
            pause.AddComponent<PauseMenuSettings>();

            GameObject options = Content.Child(pause, "Menu/Options");
            Control<Toggle>(options, "VideoGroup/Options/Bloom");
            Control<Toggle>(options, "VideoGroup/Options/FullScreen");
            // Its values are the screen resolutions, filled in by PauseMenuSettings.Awake.
            Control<UISelectorString>(options, "VideoGroup/Options/Resolution");
            Control<Toggle>(options, "VideoGroup/Options/V-Sync");
            Control<Slider>(options, "VideoGroup/Options/SimulatedEffectsQuality");
            Control<Toggle>(options, "VideoGroup/Options/SimulatedEffectsAutoAdjustment");
            // Selected by index: background quality 2 - BackgroundQuality, frame skipping 3 - FrameSkipping.
            Control<UISelectorString>(options, "VideoGroup/Options/BackgroundQuality").ValuesToUse = new[] { "High", "Medium", "Low" };
            Control<UISelectorString>(options, "VideoGroup/Options/FrameSkipping").ValuesToUse = new[] { "3", "2", "1", "0" };
            Control<Slider>(options, "AudioGroup/Options/MusicVolume");
            Control<Slider>(options, "AudioGroup/Options/SoundEffectsVolume");
            Control<Toggle>(options, "GameplayGroup/Options/ShowHUD");
            Control<Toggle>(options, "GameplayGroup/Options/DisableCheckpoints");
            Control<Toggle>(options, "AssistModeGroup/Options/AssistOn");
            foreach (string assist in new[] { "Limitless", "Lossless", "Invulnerable", "ResumeCheckpoints", "OfferSkips", "GenerousCollisions" })
                Control<Toggle>(options, "AssistModeGroup/Options/Assists/" + assist);
            Control<UISelectorInt>(options, "AssistModeGroup/Options/Assists/ExtraHits");
            Control<Slider>(options, "AssistModeGroup/Options/Assists/GameSpeed");
            return root;
        }

        static T Control<T>(GameObject options, string path) where T : Component
        {
            return Content.Child(options, path).AddComponent<T>();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValviRio.KingsBird.UI;

namespace Host
{
    /// <summary>
    /// Resources/DontDestroyOnLoadObjects: the persistent objects that DDObjectChecker.CheckDDOL
    /// clones once. GameManagementLoader (read off the template itself) names the management scene;
    /// MenuInputManager and SoundEffects (the named sounds) sit on the root, the EventSystem with
    /// MenuInputModuleUpdater and DDCanvas below it. DDCanvas/PauseMenu holds PauseMenu and PauseMenuSettings, the HUD, the level info of
    /// the pause menu, and the menu: the main page (its Options button), the options with the save
    /// slots first (rows cloned from the SaveSlot prefab, the last row starts a new game) and the
    /// option controls that UserSettings finds by path, the controls group, and the yes/no dialog.
    /// TimerScript sits on the root, its Scores texts in DDCanvas; PauseMenuMusicCompression on the pause
    /// menu ducks the music through the mixer (Title.Mixer).
    /// DDCanvas_LevelInfoPanel holds the doors' info panel (LevelInfoPanel) and the Leaderboard that
    /// the panel updates.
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
            // The sounds the game plays by name, as placeholder clips.
            SoundEffects sounds = root.AddComponent<SoundEffects>();
            sounds.soundsName = new List<string> { "LevelEnter", "FootStep1", "FootStep2", "FootSlide", "LevelMusic" };
            sounds.sounds = sounds.soundsName.Select(name => Title.Clip(name, name == "LevelMusic" ? 60 : 1)).ToList();

            GameObject events = Content.Child(root, "EventSystem");
            events.AddComponent<EventSystem>();
            events.AddComponent<MenuInputModuleUpdater>();

            GameObject canvas = Content.Child(root, "DDCanvas");
            Content.Child(canvas, "Overlay");
            // The run timer's texts (best, previous, this run), shown on the thanks screen.
            TimerScript timer = root.AddComponent<TimerScript>();
            timer.scores = new[] { "Best", "Previous", "Current" }.Select(text => Content.Child(canvas, "Scores/" + text).AddComponent<Text>()).ToArray();
            GameObject pause = Content.Child(canvas, "PauseMenu");
            pause.AddComponent<PauseMenuSettings>();
            PauseMenu menu = pause.AddComponent<PauseMenu>();
            PauseMenuMusicCompression compression = pause.AddComponent<PauseMenuMusicCompression>();
            Content.SetPrivate(compression, "audioMixer", Title.Mixer);
            Content.SetPrivate(compression, "thresholdIncrementSpeed", 60f);
            Content.SetPrivate(menu, "musicCompression", compression);

            foreach (string text in new[] { "Time", "Score", "Totems" })
                Content.Child(pause, "HUD/HUDInfoDisplay/" + text).AddComponent<Text>();
            GameObject info = Content.Child(pause, "LevelInfoContainer");
            menu.levelInfoContainer = info.transform;
            foreach (string text in new[] { "InfoDisplay/Time", "InfoDisplay/Score", "LevelName", "Totems" })
                Content.Child(info, text).AddComponent<Text>();
            menu.totemCounter = Content.Child(info, "Totems");
            menu.overlay = Content.Child(pause, "Overlay");

            GameObject pages = Content.Child(pause, "Menu");
            menu.selectionController = pages.AddComponent<UIMenu>();
            menu.mainMenu = Content.Child(pages, "Main");
            menu.mainMenu.AddComponent<FlagCategorizer>();
            Item<Button>(menu.mainMenu, "Options", 0, 0).onClick.AddPersistentListener(menu, "SwitchToOptions");

            GameObject options = Content.Child(pages, "Options");
            menu.optionsMenu = options;
            GameObject saves = Content.Child(options, "SavesGroup/Options");
            saves.AddComponent<UISavesController>().savePrefab = SaveSlot();
            Item<Button>(saves, "NewGame", 0, -300).onClick.AddPersistentListener(menu, "ResetSave");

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
            BuildControls(Content.Child(options, "ControlsGroup"));

            GameObject dialog = Content.Child(pages, "Confirm");
            ConfirmationMenu confirm = menu.confirm = dialog.AddComponent<ConfirmationMenu>();
            Content.SetPrivate(confirm, "HeaderText", Content.Child(dialog, "Header").AddComponent<Text>());
            Content.SetPrivate(confirm, "QuestionText", Content.Child(dialog, "Question").AddComponent<Text>());
            confirm.YesBtn = Item<Button>(dialog, "Yes", 0, 0);
            confirm.NoBtn = Item<Button>(dialog, "No", 200, 0);
            ((Button)confirm.YesBtn).onClick.AddPersistentListener(confirm, "Confirm", true);
            ((Button)confirm.NoBtn).onClick.AddPersistentListener(confirm, "Confirm", false);

            BuildLevelInfoPanel(Content.Child(root, "DDCanvas_LevelInfoPanel"));
            return root;
        }

        /// <summary>
        /// The controls group of the options, below the save slots: a header that opens its options,
        /// closed at first (their rows read the game's InputManager, which the title has not made
        /// yet), and in them the scheme selector, then a rebind row per key and per axis (a Toggle
        /// whose change starts the rebind, and its binding's name in the Text "Key"), under the
        /// ControlsMenu that the rows hand on to.
        /// </summary>
        static void BuildControls(GameObject group)
        {
            GameObject rows = Content.Child(group, "Options");
            Item<Button>(group, "Controls", 0, -400).onClick.AddPersistentListener(rows, "SetActive", true);
            ControlsMenu controls = rows.AddComponent<ControlsMenu>();
            controls.schemeSelector = Item<UISelectorString>(rows, "Scheme", 0, -500);
            float y = -500;
            foreach (InputManager.Key key in System.Enum.GetValues(typeof(InputManager.Key)))
                Rebinder<UIRebinder>(rows, key.ToString(), y -= 100).key = key;
            foreach (InputManager.Axis axis in System.Enum.GetValues(typeof(InputManager.Axis)))
                Rebinder<UIAxisRebinder>(rows, "Axis" + axis, y -= 100).axis = axis;
            rows.SetActive(false);
        }

        static T Rebinder<T>(GameObject group, string name, float y) where T : Component
        {
            Toggle row = Item<Toggle>(group, name, 0, y);
            Content.Child(row.gameObject, "Key").AddComponent<Text>();
            T rebinder = row.gameObject.AddComponent<T>();
            row.onValueChanged.AddPersistentListener(rebinder, "StartRebind");
            return rebinder;
        }

        /// <summary>
        /// The doors' info panel (inactive until a door shows it) with its texts and the button hints
        /// of each peripheral, and the Leaderboard beside it, hidden under a CanvasGroup.
        /// </summary>
        static void BuildLevelInfoPanel(GameObject canvas)
        {
            canvas.AddComponent<CanvasGroup>();
            GameObject panel = Content.Child(canvas, "LevelInfoPanel");
            foreach (string text in new[] { "InfoDisplay/Time", "InfoDisplay/Score", "InfoDisplay/Requirements", "LevelName" })
                Content.Child(panel, "LevelInfoContainer/" + text).AddComponent<Text>();
            LevelInfoPanel info = panel.AddComponent<LevelInfoPanel>();
            info.panelImage = Content.Child(panel, "Background").AddComponent<Image>();
            info.highscorePanels = new GameObject[0];
            info.keyboardButtons = Buttons(panel, "Keyboard");
            info.xboxButtons = Buttons(panel, "XBox");
            info.ps4Buttons = Buttons(panel, "PS4");

            BuildLeaderboard(Content.Child(canvas, "Leaderboard"));
        }

        /// <summary>
        /// The Leaderboard: the level's name, the loading markers, the any% and 100% board-type
        /// objects (any% showing), and the rows (LeaderboardEntryUI: Position, Name, Time and a
        /// Button that queues the row's replay), ten in Top10 and the five around the player's own
        /// score in Close5 beside them. The rows move up and down only; left and right switch the
        /// board. The host runs the game with its online boards, which the Leaderboard key opens
        /// beside the doors' info panel; the game's default local replay mode keeps them shut.
        /// </summary>
        static void BuildLeaderboard(GameObject board)
        {
            LeaderBoard.localReplayMode = false;
            board.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 600);
            LeaderBoard leaderboard = board.AddComponent<LeaderBoard>();
            leaderboard.levelName = Content.Child(board, "LevelName").AddComponent<Text>();
            leaderboard.loadingTop10 = Content.Child(board, "LoadingTop10");
            leaderboard.loadingClose5 = Content.Child(board, "LoadingClose5");
            leaderboard.boardTypeAny = Content.Child(board, "BoardTypeAny");
            leaderboard.boardType100 = Content.Child(board, "BoardType100");
            leaderboard.boardType100.SetActive(false);
            leaderboard.top10 = Enumerable.Range(1, 10).Select(i => Row(board, "Top10/Row" + i, 0, -30 * i)).ToList();
            leaderboard.close5 = Enumerable.Range(1, 5).Select(i => Row(board, "Close5/Row" + i, 400, -30 * i)).ToList();
        }

        static LeaderboardEntryUI Row(GameObject board, string path, float x, float y)
        {
            GameObject row = Content.Child(board, path);
            RectTransform rect = row.AddComponent<RectTransform>();
            rect.localPosition = new Vector3(x, y, 0);
            rect.sizeDelta = new Vector2(360, 24);
            // Before the Button, so that its move handler runs first and can stop the Button's own move.
            LeaderboardEntryUI entry = row.AddComponent<LeaderboardEntryUI>();
            row.AddComponent<Button>().navigation = new Navigation { mode = Navigation.Mode.Vertical };
            entry.position = Content.Child(row, "Position").AddComponent<Text>();
            entry.playerName = Content.Child(row, "Name").AddComponent<Text>();
            entry.time = Content.Child(row, "Time").AddComponent<Text>();
            return entry;
        }

        static GameObject Buttons(GameObject panel, string peripheral)
        {
            GameObject buttons = Content.Child(panel, peripheral);
            Content.Child(buttons, "Enter/text");
            Content.Child(buttons, "Enter/replay");
            Content.Child(buttons, "Leaderboard/Panel").AddComponent<RectTransform>();
            return buttons;
        }

        /// <summary>
        /// The prefab of a save-slot row (UISaveFileElement: Name, Load, Delete), an asset apart
        /// from the persistent objects.
        /// </summary>
        static GameObject SaveSlot()
        {
            GameObject slot = new GameObject("SaveSlot");
            slot.AddComponent<RectTransform>();
            slot.AddComponent<UISaveFileElement>();
            Content.Child(slot, "Name").AddComponent<Text>();
            Item<Button>(slot, "Load", 0, 0);
            Item<Button>(slot, "Delete", 200, 0);
            return slot;
        }

        /// <summary>A menu item with its rectangle at a local position (navigation goes by positions).</summary>
        static T Item<T>(GameObject parent, string name, float x, float y) where T : Component
        {
            GameObject go = Content.Child(parent, name);
            go.AddComponent<RectTransform>().localPosition = new Vector3(x, y, 0);
            return go.AddComponent<T>();
        }

        static T Control<T>(GameObject options, string path) where T : Component
        {
            return Content.Child(options, path).AddComponent<T>();
        }
    }
}

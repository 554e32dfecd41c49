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
            // The page of the pause menu that shows, the texts of the menu (level info, options,
            // dialog), the language and the longest frame step that frame skipping allows.
            Content.TraceFields.Add(("menu", () => PauseMenu.IsPaused && PauseMenu.instance != null ? Page(PauseMenu.instance) : "-"));
            Content.TraceFields.Add(("texts", () => PauseMenu.IsPaused && PauseMenu.instance != null ? Texts(PauseMenu.instance) : "-"));
            Content.TraceFields.Add(("lang", () => LocalizationManager.curLanguage.ToString()));
            Content.TraceFields.Add(("maxstep", () => Time.maximumDeltaTime.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)));
        }

        static string Page(PauseMenu menu)
        {
            Transform page = menu.selectionController.transform.Cast<Transform>().FirstOrDefault(t => t.gameObject.activeSelf);
            return page != null ? page.name : "-";
        }

        static string Texts(PauseMenu menu)
        {
            string[] texts = menu.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
            return texts.Length > 0 ? string.Join("|", texts) : "-";
        }

        static Object Build()
        {
            GameObject root = new GameObject("DontDestroyOnLoadObjects");
            root.AddComponent<GameManagementLoader>().gameManagement = Content.SceneRef(Management.Name);
            root.AddComponent<MenuInputManager>();
            LocalizationManager texts = root.AddComponent<LocalizationManager>();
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
            PauseMenuSettings settings = pause.AddComponent<PauseMenuSettings>();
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
            // The highlight frame that follows the selected item.
            menu.selectionController.highlightPrefabs = new[] { Content.Child(pause, "Highlight").AddComponent<RectTransform>() };
            menu.mainMenu = Content.Child(pages, "Main");
            MainPage(menu);

            GameObject options = Content.Child(pages, "Options");
            menu.optionsMenu = options;
            GameObject saves = Content.Child(options, "SavesGroup/Options");
            saves.AddComponent<UISavesController>().savePrefab = SaveSlot();
            Item<Button>(saves, "NewGame", 0, -300).onClick.AddPersistentListener(menu, "ResetSave");

            OptionControls(options, settings, menu, texts);
            BuildControls(Content.Child(options, "ControlsGroup"), options.transform.Find("ResetProgress").localPosition.y - 100);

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
        /// The controls group of the options, last, its header at y (down from the reset of the
        /// progress): the header opens its options, closed at first (their rows read the game's
        /// InputManager, which the title has not made yet), and in them the scheme selector, then a
        /// rebind row per key and per axis (a Toggle whose change starts the rebind, and its
        /// binding's name in the Text "Key"), under the ControlsMenu that the rows hand on to.
        /// </summary>
        static void BuildControls(GameObject group, float y)
        {
            GameObject rows = Content.Child(group, "Options");
            Item<Button>(group, "Controls", 0, y).onClick.AddPersistentListener(rows, "SetActive", true);
            ControlsMenu controls = rows.AddComponent<ControlsMenu>();
            controls.schemeSelector = Item<UISelectorString>(rows, "Scheme", 0, y -= 100);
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

        /// <summary>
        /// The main page's buttons, top down, each shown in the categories (kinds of scene) where
        /// FlagCategorizer lets it show: resume everywhere; restart from the checkpoint, restart
        /// the level, skip it and return to the hub in a level (restart and return also in a
        /// replay); the title from a hub or the story; options and quit everywhere.
        /// </summary>
        static void MainPage(PauseMenu menu)
        {
            const FlagCategorizer.Categories all = FlagCategorizer.Categories.ALL;
            const FlagCategorizer.Categories level = FlagCategorizer.Categories.Level;
            const FlagCategorizer.Categories replay = FlagCategorizer.Categories.Replay;
            const FlagCategorizer.Categories hub = FlagCategorizer.Categories.Hub;
            const FlagCategorizer.Categories story = FlagCategorizer.Categories.Story;
            var buttons = new (string name, string action, FlagCategorizer.Categories categories)[] {
                ("Resume", "ToggleMenu", all),
                ("RestartFromCheckpoint", "RestartFromCheckpoint", level),
                ("RestartLevel", "RestartLevel", level | replay),
                ("SkipLevel", "SkipLevel", level),
                ("ReturnToHub", "ReturnToHub", level | replay),
                ("Options", "SwitchToOptions", all),
                ("ReturnToGDCMenu", "ReturnToGDCMenu", hub | story | FlagCategorizer.Categories.Demo),
                ("Quit", "CloseGame", all),
            };
            var rows = new List<GameObject>();
            for (int i = 0; i < buttons.Length; i++)
            {
                Button button = Item<Button>(menu.mainMenu, buttons[i].name, 0, -100 * i);
                button.onClick.AddPersistentListener(menu, buttons[i].action);
                rows.Add(button.gameObject);
            }
            // The category of each row, as the scene file stores the dictionary.
            var categories = menu.mainMenu.AddComponent<FlagCategorizer>().m_categories;
            Content.SetPrivate(categories, "keys", rows.ToArray());
            Content.SetPrivate(categories, "values", buttons.Select(b => b.categories).ToArray());
        }

        /// <summary>
        /// The options page below the save slots: Back (up from the slots) and, down from New Game,
        /// the language, frame skipping, HUD and checkpoint rows, then the other video, audio and
        /// assist controls at the paths UserSettings reads, and the reset of the game's progress.
        /// Each control drives its PauseMenuSettings setter; the description of the selected row
        /// shows below them.
        /// </summary>
        static void OptionControls(GameObject options, PauseMenuSettings settings, PauseMenu menu, LocalizationManager texts)
        {
            Button back = Item<Button>(options, "Back", 0, 100);
            back.onClick.AddPersistentListener(menu, "BackToMenu", options);
            // The page's scroll bar, right of Back (Left returns there); the highlight hides while it is selected.
            Scrollbar scroll = Item<Scrollbar>(options, "Scrollbar", 400, 100);
            scroll.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = back };
            scroll.gameObject.AddComponent<ValviRio.KingsBird.UI.Interfaces.ScrollBarOnMenuActions>();
            float y = -300;

            // The gameplay rows line up on the language's value and a fixed bar for the toggles.
            Content.Child(options, "GameplayGroup/Options").AddComponent<RectTransform>().gameObject.AddComponent<VerticalLayoutGroupWithContentAlignment>();
            UISelectorLanguage language = Item<UISelectorLanguage>(options, "GameplayGroup/Options/Language", 0, y -= 100);
            Text value = Content.Child(language.gameObject, "Value").AddComponent<Text>();
            Content.SetPrivate(language, "m_Text", value);
            Content.SetPrivate(language.gameObject.AddComponent<AlignComponent>(), "component", value.gameObject.AddComponent<RectTransform>());
            language.OnLanguageChanged.AddPersistentListener(texts, "SetLanguage");

            // Selected by index: background quality 2 - BackgroundQuality, frame skipping 3 - FrameSkipping.
            Selector(options, "VideoGroup/Options/FrameSkipping", y -= 100, "3", "2", "1", "0").OnIndexChanged.AddPersistentListener(settings, "set_FrameSkippingIndex");
            // The HUD shows at first, so its toggle starts on.
            Toggle hud = Item<Toggle>(options, "GameplayGroup/Options/ShowHUD", 0, y -= 100);
            hud.isOn = true;
            hud.onValueChanged.AddPersistentListener(settings, "set_ShowHUD");
            Toggle checkpoints = Item<Toggle>(options, "GameplayGroup/Options/DisableCheckpoints", 0, y -= 100);
            checkpoints.onValueChanged.AddPersistentListener(settings, "set_DisableCheckpoints");
            hud.gameObject.AddComponent<AlignmentBar>();
            checkpoints.gameObject.AddComponent<AlignmentBar>();

            // These start on, as the screen and the camera's bloom do: the default settings change nothing.
            foreach (var (toggle, setter) in new[] { ("Bloom", "Bloom"), ("FullScreen", "Fullscreen"), ("V-Sync", "VSync"), ("SimulatedEffectsAutoAdjustment", "SimulatedEffectsAutoAdjustment") })
            {
                Toggle on = Item<Toggle>(options, "VideoGroup/Options/" + toggle, 0, y -= 100);
                on.isOn = true;
                on.onValueChanged.AddPersistentListener(settings, "set_" + setter);
            }
            // Its values are the screen resolutions, filled in by PauseMenuSettings.Awake.
            Selector(options, "VideoGroup/Options/Resolution", y -= 100).OnIndexChanged.AddPersistentListener(settings, "set_SelectResolutionIndex");
            Selector(options, "VideoGroup/Options/BackgroundQuality", y -= 100, "High", "Medium", "Low").OnIndexChanged.AddPersistentListener(settings, "set_BackgroundQualityIndex");
            Slider quality = Item<Slider>(options, "VideoGroup/Options/SimulatedEffectsQuality", 0, y -= 100);
            quality.minValue = 2;
            quality.maxValue = 8;
            quality.wholeNumbers = true;
            quality.value = 2;
            quality.onValueChanged.AddPersistentListener(settings, "set_SimulatedEffectsQuality");
            quality.onValueChanged.AddPersistentListener(Content.Child(quality.gameObject, "Value").AddComponent<SliderToTextEventReciver>(), "SetValue");
            foreach (string volume in new[] { "MusicVolume", "SoundEffectsVolume" })
                Item<Slider>(options, "AudioGroup/Options/" + volume, 0, y -= 100).onValueChanged.AddPersistentListener(settings, "set_" + volume);
            Content.Child(options, "AudioGroup/Options/MusicVolume").AddComponent<NoMusicOptionDisabler>();

            // Assist mode: its assists show faded while it is off, and Down from it skips them.
            AssistModeController assistMode = settings.gameObject.AddComponent<AssistModeController>();
            Toggle assist = Item<Toggle>(options, "AssistModeGroup/Options/AssistOn", 0, y -= 100);
            assist.onValueChanged.AddPersistentListener(assistMode, "SetAssistOn");
            GameObject assists = Content.Child(options, "AssistModeGroup/Options/Assists");
            ChangeAlphaOnBool fade = assists.AddComponent<ChangeAlphaOnBool>();
            Content.SetPrivate(fade, "Group", assists.AddComponent<CanvasGroup>());
            Content.SetPrivate(fade, "On", 1f);
            Content.SetPrivate(fade, "Off", 0.5f);
            assist.onValueChanged.AddPersistentListener(fade, "OnChanged");
            var rows = new List<Selectable>();
            foreach (var (toggle, setter) in new[] { ("Limitless", "SetLimitlessCloak"), ("Lossless", "SetLosslessCloak"), ("Invulnerable", "SetInvulnerable"),
                ("ResumeCheckpoints", "SetResumeCheckpoints"), ("OfferSkips", "SetAllowCheckpointSkips"), ("GenerousCollisions", "SetGenerousCollisions") })
            {
                Toggle row = Item<Toggle>(assists, toggle, 0, y -= 100);
                row.onValueChanged.AddPersistentListener(assistMode, setter);
                rows.Add(row);
            }
            UISelectorInt hits = Item<UISelectorInt>(assists, "ExtraHits", 0, y -= 100);
            hits.OnChangedEvent.AddPersistentListener(assistMode, "SetExtraHits");
            Slider speed = Item<Slider>(assists, "GameSpeed", 0, y -= 100);
            speed.minValue = 0.5f;
            speed.maxValue = 1.25f;
            speed.value = 1;
            speed.onValueChanged.AddPersistentListener(assistMode, "SetGameSpeed");
            rows.Add(hits);
            rows.Add(speed);
            Button reset = Item<Button>(options, "ResetProgress", 0, y -= 100);
            reset.onClick.AddPersistentListener(menu, "RestartGameStartConfirmation");
            assist.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = options.transform.Find("AudioGroup/Options/SoundEffectsVolume").GetComponent<Slider>(), selectOnDown = reset };
            ToggleExplicitNavigation skip = assist.gameObject.AddComponent<ToggleExplicitNavigation>();
            skip.offSelectable = reset;
            skip.onSelectable = rows[0];
            assist.onValueChanged.AddPersistentListener(skip, "ToggleNavigationDown");

            foreach (Selectable row in options.GetComponentsInChildren<Selectable>(true))
                row.gameObject.AddComponent<SelectOnHover>();

            OptionDescriptionController descriptions = options.AddComponent<OptionDescriptionController>();
            descriptions.descriptionText = Content.Child(options, "Description/Text").AddComponent<Text>();
            descriptions.descriptionTitles = new List<string> { "Language", "FrameSkipping", "ShowHUD", "DisableCheckpoints" };
            descriptions.descriptionTexts = new List<string> {
                "The language of the game's texts.",
                "Frames the game may skip to keep its speed when drawing falls behind.",
                "Shows the time, spirit birds and totems while you play.",
                "Deaths send you back to the start of the level."
            };
        }

        /// <summary>A string selector with the text that shows its value, and its values if given.</summary>
        static UISelectorString Selector(GameObject options, string path, float y, params string[] values)
        {
            UISelectorString selector = Item<UISelectorString>(options, path, 0, y);
            if (values.Length > 0)
                selector.ValuesToUse = values;
            Content.SetPrivate(selector, "m_Text", Content.Child(selector.gameObject, "Value").AddComponent<Text>());
            return selector;
        }
    }
}

/*
 * Runs the in-game pause menu and the HUD beneath it. Update refreshes the HUD counters every
 * frame and, in gameplay scenes, toggles pausing on the Pause and Cancel inputs. Each pause change
 * here goes through SetPaused, which sets the static IsPaused flag that LevelInfoPanel reads,
 * along with the cursor, gameplay pause, UI input module and music compression. Menu buttons call
 * the public methods, which swap between the main, options and confirmation panels; actions that
 * leave the menu unpause first, then start a fade, restart or level transition.
 */
using ValviRio.KingsBird.UI;
using ValviRio.KingsBird.UI.Interfaces;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    #region UI Components

    [Header("UI Components")]
    public GameObject mainMenu;

    public GameObject optionsMenu;
    public GameObject overlay;
    public Transform levelInfoContainer;

    public ConfirmationMenu confirm;
    public GameObject totemCounter;
    #endregion UI Components

    #region UI Controllers

    [Space]
    [Header("UI Controllers")]
    public UIMenu selectionController;

    #endregion UI Controllers

    #region UI Elements

    [Space]
    [Header("UI Elements")]
    public UISelectorString ResolutionSelector;

    [SerializeField]
    PauseMenuMusicCompression musicCompression;

    #endregion UI Elements

    #region UI Strings

    [Space]
    [Header("UI Strings")]
    [SerializeField]
    string ResetString = "Are you sure you want to reset your current progress?";

    [SerializeField]
    string QuitString = "Are you sure you want to Quit? You will lose all unsaved progress.";

    #endregion UI Strings

    #region UI Settings

    [Space]
    [Header("UI Settings")]
    public string menuSceneName;

    #endregion UI Settings

    /// <summary>
    /// Static, so the paused state outlives this instance across scene loads; Start reapplies it to
    /// the new menu.
    /// </summary>
    public static bool IsPaused = false;

    /// <summary>
    /// Set in Awake; LevelInfoPanel calls ToggleMenu through it.
    /// </summary>
    public static PauseMenu instance;

    /// <summary>
    /// When true, SetupLevelInfo never shows the level info container.
    /// </summary>
    public static readonly bool DEMOBUILD = false;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        SetPaused(IsPaused);
    }

    void Update()
    {
        GameObject hud = transform.Find("HUD").gameObject;

        // The HUD shows only outside the pause menu, with a player that is not ending, unlocked
        // input and a level node. transform.Find also finds the inactive HUD, so it can be
        // switched back on here.
        hud.SetActive(!IsPaused && MasterController.GetPlayer() && !MasterController.GetPlayer().ending && !MasterController.GetInput().Locked
            && PlayerPip.Instance.currentNode.IsLevel);
        if (hud.activeInHierarchy)
        {
            hud = hud.transform.Find("HUDInfoDisplay").gameObject;

            GameObject time = hud.transform.Find("Time").gameObject;
            GameObject score = hud.transform.Find("Score").gameObject;
            GameObject totems = hud.transform.Find("Totems").gameObject;

            int totalBirds = PlayerPip.Instance.currentNode.NumberOfCollectibirds;
            int collectedBirds = Collectibird.Total;

            score.SetActive(totalBirds > 0 || collectedBirds > 0);
            // Shows collected/total, so 3 of 5 reads 3/5; with no birds in the level but 2
            // collected it shows just 2, and with neither the score is hidden.
            score.GetComponentInChildren<UnityEngine.UI.Text>().text = string.Format("{0}{1}", collectedBirds, totalBirds > 0 ? "/" + totalBirds : string.Empty);

            var player = MasterController.GetPlayer();

            time.GetComponentInChildren<UnityEngine.UI.Text>().text = player.TimeInLevel.ToString();

            var manager = MasterController.GetObjects();

            var totalTotems = manager.ObjectCount<Totem>();

            // With no totems in the level the counter is hidden; otherwise each collected one is
            // counted, so 2 of 4 gives 2/4.
            if (totalTotems == 0)
            {
                totems.SetActive(false);
            }
            else
            {
                totems.SetActive(true);
                int collectedTotems = 0;
                foreach (Totem t in manager.GetObjects<Totem>())
                {
                    if (t.collected) collectedTotems++;
                }
                totems.GetComponentInChildren<UnityEngine.UI.Text>().text = collectedTotems + "/" + totalTotems;
            }

        }

        UnityEngine.SceneManagement.Scene activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();

        // Pause input is only handled when both managers exist and the active scene differs from
        // the one holding LevelManager.
        if (LayerManager.Manager != null && LevelManager.Instance != null &&
            activeScene != LevelManager.Instance.gameObject.scene)
        {
            // Cancel only closes the menu; it never opens it.
            if (IsPaused && BackButtonsPressed())
            {
                SetPaused(!IsPaused);
            }

            var player = MasterController.GetPlayer();

            // Opening needs a visible player and unlocked input, but while paused the Pause key
            // can always close the menu.
            if ((!player.Hidden && (!MasterController.GetInput().Locked)) || IsPaused)
                if (MenuInputManager.Instance.IsPressedRecent(MenuInputManager.Key.Pause) && MenuInputManager.Instance.Catch(MenuInputManager.Key.Pause, true))
                {
                    SetPaused(!IsPaused);
                }
        }
    }

    /// <summary>
    /// Applies a pause state. Static flags, cursor visibility and the UI input module all follow
    /// val, then the panels are reset; on pause, the first selectable is focused and the menu
    /// category and level info are set.
    /// </summary>
    void SetPaused(bool val = false)
    {
        Cursor.visible = val;
        IsPaused = val;
        GameplayObject.paused = val;
        MenuInputModuleUpdater.Enabled = val;

        if (val)
        {
            mainMenu.SetActive(true);
            overlay.SetActive(true);
            optionsMenu.SetActive(false);
            confirm.gameObject.SetActive(false);

            // Hides the player's assist meshes while the menu is open.
            MasterController.GetPlayer().assistState.ShowMesh = false;
            MasterController.GetPlayer().assistState.ShowPromptMesh = false;
        }

        // Switches every direct child, HUD included, so on unpause the whole menu is hidden until
        // Update turns the HUD back on.
        ToggleChildren(val);
        if (val)
        {
            // Passing false skips inactive selectables, so focus goes to the first active one in
            // the main menu.
            GetComponentInChildren<UIMenu>().SetSelection(mainMenu.GetComponentInChildren<UnityEngine.UI.Selectable>(false).gameObject);

            // Picks which set of menu buttons applies: story, hub, level or replay. Other level
            // types leave the category as it was.
            switch (PlayerPip.Instance.currentNode.levelData.type)
            {
                case SceneNode.LevelType.Null:
                    mainMenu.GetComponent<FlagCategorizer>().SelectCategory(FlagCategorizer.Categories.Story);
                    break;

                case SceneNode.LevelType.Hub:
                    mainMenu.GetComponent<FlagCategorizer>().SelectCategory(FlagCategorizer.Categories.Hub);
                    break;

                case SceneNode.LevelType.Level:
                    if (MasterController.GetInput().IsReplay)
                    {
                        mainMenu.GetComponent<FlagCategorizer>().SelectCategory(FlagCategorizer.Categories.Replay);
                    }
                    else
                    {
                        mainMenu.GetComponent<FlagCategorizer>().SelectCategory(FlagCategorizer.Categories.Level);
                    }
                    break;
            }

            SetupLevelInfo();
        }

        // Optional; without it the music is left as it is.
        if (musicCompression != null)
        {
            musicCompression.SetPaused(val);
        }
    }

    void ToggleChildren(bool show)
    {
        foreach (Transform t in transform)
        {
            t.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Fills the pause screen's level summary with the same figures as the HUD. This happens only
    /// for levels, outside a demo build and before the end-of-level screen. Otherwise the container
    /// is hidden, and so is the LevelInfoPanel unless the end-of-level screen is active.
    /// </summary>
    void SetupLevelInfo()
    {
        var node = LevelManager.CurrentSceneNode;

        // Falls back to a child lookup when the field was not assigned.
        if (levelInfoContainer == null)
        {
            levelInfoContainer = transform.Find("LevelInfoContainer");
        }

        if (node.IsLevel && !DEMOBUILD && EndPoint.endOfLevelEndPoint == null)
        {
            levelInfoContainer.gameObject.SetActive(true);
            GameObject infoDisplay = levelInfoContainer.Find("InfoDisplay").gameObject;
            GameObject time = infoDisplay.transform.Find("Time").gameObject;
            GameObject score = infoDisplay.transform.Find("Score").gameObject;

            LocalizationManager.Singleton.SetText(levelInfoContainer.Find("LevelName").GetComponent<UnityEngine.UI.Text>(), node.LevelName);
            int totalBirds = node.NumberOfCollectibirds;
            int collectedBirds = Collectibird.Total;

            score.SetActive(totalBirds > 0 || collectedBirds > 0);
            score.GetComponentInChildren<UnityEngine.UI.Text>().text = string.Format("{0}{1}", collectedBirds, totalBirds > 0 ? "/" + totalBirds : string.Empty);

            var player = MasterController.GetPlayer();

            time.GetComponentInChildren<UnityEngine.UI.Text>().text = player.TimeInLevel.ToString();

            var manager = MasterController.GetObjects();

            var totalTotems = manager.ObjectCount<Totem>();

            if (totalTotems == 0)
            {
                totemCounter.SetActive(false);
            }
            else
            {
                totemCounter.SetActive(true);
                int collectedTotems = 0;
                foreach (Totem t in manager.GetObjects<Totem>())
                {
                    if (t.collected) collectedTotems++;
                }
                totemCounter.GetComponentInChildren<UnityEngine.UI.Text>().text = collectedTotems + "/" + totalTotems;
            }
        }
        else
        {
            levelInfoContainer.gameObject.SetActive(false);
            if (LevelInfoPanel.Singleton != null && EndPoint.endOfLevelEndPoint == null)
            {
                LevelInfoPanel.Singleton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True only when Cancel was pressed recently and Catch also returns true; Catch is skipped
    /// otherwise.
    /// </summary>
    bool BackButtonsPressed()
    {
        if (MenuInputManager.Instance.IsPressedRecent(MenuInputManager.Key.Cancel) && MenuInputManager.Instance.Catch(MenuInputManager.Key.Cancel, true))
        {
            return true;
        }
        return false;
    }

    public void ToggleMenu()
    {
        SetPaused(!IsPaused);
    }

    /// <summary>
    /// The options panel replaces the main menu, level summary and overlay; BackToMenu restores
    /// them.
    /// </summary>
    public void SwitchToOptions()
    {
        mainMenu.SetActive(false);
        levelInfoContainer.gameObject.SetActive(false);
        overlay.SetActive(false);
        optionsMenu.SetActive(true);
    }

    public void BackToMenu(GameObject from)
    {
        from.SetActive(false);

        // The level summary is restored only on level nodes, since SetupLevelInfo hides it
        // elsewhere.
        if (PlayerPip.Instance.currentNode.IsLevel)
        {
            levelInfoContainer.gameObject.SetActive(true);
        }
        mainMenu.SetActive(true);
        overlay.SetActive(true);
    }

    public void ResetSave()
    {
        PlayerPip.Instance.ResetSave();
    }

    /// <summary>
    /// Unpauses, then marks the Reset input as forced through the input manager.
    /// </summary>
    public void RestartFromCheckpoint()
    {
        SetPaused(false);
        MasterController.GetInput().SetForcible(InputManager.Key.Reset, true);
    }

    public void RestartLevel()
    {
        // Runs when the confirmation closes, with tf true for yes; either way the main menu is
        // shown again.
        UnityAction<bool> restartLevel = (bool tf) =>
        {
            if (tf)
            {
                SetPaused(false);

                //reset the level to the beginning
                var pip = PlayerPip.Instance;
                // The default of this tuple type is null, so no saved checkpoint remains.
                pip.GetPlayerLevelData().savedCheckpoint = default(Tuple<string, Tuple<float, float>>);
                pip.ExitOutOfLevel(MasterController.GetPlayer());
                MasterController.GetPlayer().LockPlayer();
                FadeLoader.fl.FadeForRestart();
            }
            mainMenu.SetActive(true);
        };

        mainMenu.SetActive(false);
        confirm.gameObject.SetActive(true);
        confirm.Setup("Restart Level", "Are you sure you want to restart this level from the beginning and lose your current progress?", true, restartLevel);
        // Focus goes to Yes so a controller can answer the prompt at once.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(confirm.YesBtn.gameObject);
    }

    public void ReturnToHub()
    {
        SetPaused(false);
        AudioPool.StopAllSounds();
        var pip = PlayerPip.Instance;
        pip.ExitOutOfLevel(MasterController.GetPlayer());
        MasterController.GetPlayer().LockPlayer();


        // The fade targets the scene named by the first item of the saved resume point.
        var resume = pip.data.savedResume;
        FadeLoader.fl.FadeForLevelTransition(true, resume.Item1, false);
    }

    /// <summary>
    /// Shared exit path: unpause, silence audio, leave the level and lock the player before the
    /// fade runs action.
    /// </summary>
    public void CloseAndFadeAction(EventHandler<EventArgs> action)
    {
        SetPaused(false);
        AudioPool.StopAllSounds();
        var pip = PlayerPip.Instance;
        pip.ExitOutOfLevel(MasterController.GetPlayer());
        MasterController.GetPlayer().LockPlayer();

        FadeLoader.fl.FadeForAnyAction(action);
    }

    public void ConfirmationScreenAction(string name, string message, EventHandler<EventArgs> action)
    {
        optionsMenu.SetActive(false);
        confirm.gameObject.SetActive(true);
        // Yes leaves the menu through a fade; No returns to options.
        confirm.Setup(name, message, true, delegate (bool tf)
        {
            if (tf)
            {
                this.CloseAndFadeAction(action);
            }
            else
            {
                optionsMenu.SetActive(true);
            }
        });
    }

    public void ConfirmationScreenFadelessAction(string name, string message, EventHandler<EventArgs> action)
    {
        optionsMenu.SetActive(false);
        confirm.gameObject.SetActive(true);
        // Yes runs action at once with this menu as sender and without closing the menu; options
        // are shown again either way.
        confirm.Setup(name, message, true, delegate (bool tf)
        {
            if (tf)
            {
                action(this, new EventArgs());
            }
            optionsMenu.SetActive(true);
        });
    }

    public void CloseGame()
    {
        mainMenu.SetActive(false);
        confirm.gameObject.SetActive(true);
        confirm.Setup("Quit Game", QuitString, true, delegate (bool tf)
        {
            if (tf)
            {
                Application.Quit();
            }
            mainMenu.SetActive(true);
        }
        );
    }

    public void ReturnToGDCMenu()
    {
        // Jump is caught before unpausing, then a fade goes to a fixed menu scene.
        MasterController.GetInput().Catch(InputManager.Key.Jump, true);
        SetPaused(false);
        AudioPool.StopAllSounds();
        FadeLoader.fl.FadeForLevelTransition(true, "GDCMenu", false);
    }

    public void RestartGameStartConfirmation()
    {
        optionsMenu.SetActive(false);
        confirm.gameObject.SetActive(true);
        // Yes wipes progress through ResetSave(true) after unpausing and silencing audio; No
        // returns to options.
        confirm.Setup("Reset Game Progress", ResetString, true, delegate (bool tf)
        {
            if (tf)
            {
                MasterController.GetInput().Catch(InputManager.Key.Jump, true);
                SetPaused(false);

                AudioPool.StopAllSounds();
                PlayerPip.Instance.ResetSave(true);
            }
            else
            {
                optionsMenu.SetActive(true);
            }
        });
    }

    public void SkipLevel()
    {
        SetPaused(false);
        AudioPool.StopAllSounds();

        // FindObjectsOfType returns only active totems, so inactive ones stay uncollected.
        foreach (var totem in GameObject.FindObjectsOfType<Totem>())
        {
            totem.Collect();
        }

        // Defaults to any end point, including inactive ones; in a hub, the end point of the hub
        // exit door is preferred when one exists.
        EndPoint endPoint = Utils.FindObjectOfTypeIncludingInactive<EndPoint>();
        if (PlayerPip.Instance.currentNode.levelData.type == SceneNode.LevelType.Hub)
        {
            var hubExit = Utils.FindObjectsOfTypeIncludingInactive<EndDoor>().FirstOrDefault(x => x.type == EndDoor.DoorType.HubExit);
            if (hubExit != null)
            {
                endPoint = hubExit.EndPoint;
            }
        }

        // The run is marked invalid before the player is moved and the level advanced.
        PlayerPip.Instance.InvalidateSubmission();
        // For end points without an instant transition, the player is first teleported onto the
        // end point.
        if (!endPoint.instantTransition)
        {
            MasterController.GetPlayer().Teleport(endPoint.transform.position, new Coord());
        }
        endPoint.GoToNext(-1, false);
    }
}

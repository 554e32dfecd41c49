/*
 * Drives the end-of-level info panel. It hides itself on Awake and registers as the shared
 * instance reached through Singleton, and panels caches each prompt set's leaderboard panel.
 * UpdateButtons shows the prompt set for the current display peripheral and swaps its Enter label
 * between normal and replay. While an end-of-level end point exists, Update reads Confirm and
 * Pause directly when the game is not paused, and hands menu navigation back to the UI module
 * while the pause menu is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelInfoPanel : MonoBehaviour
{
    /// <summary>
    /// Cached instance; Awake overwrites it, so the panel that woke most recently becomes the
    /// singleton.
    /// </summary>
    static LevelInfoPanel singleton;

    public GameObject keyboardButtons;
    public GameObject xboxButtons;
    public GameObject ps4Buttons;

    public GameObject[] highscorePanels;

    public UnityEngine.UI.Image panelImage;
    public Sprite noBackgroundSprite, backgroundSprite;

    [HideInInspector]
    public RectTransform[] panels;

    public static LevelInfoPanel Singleton
    {
        get
        {
            // Lazy lookup by object name, cached on success; it returns null when nothing is
            // found, and GameObject.Find skips inactive objects, so it only finds the panel while
            // it is active.
            if (singleton == null)
            {
                GameObject levelInfoPanel = GameObject.Find("LevelInfoPanel");
                if (levelInfoPanel != null)
                {
                    singleton = levelInfoPanel.GetComponent<LevelInfoPanel>();
                }
            }
            return singleton;
        }
        set
        {
            singleton = value;
        }
    }

    public void TogglePanelBackground(bool show)
    {
        panelImage.sprite = show ? backgroundSprite : noBackgroundSprite;
    }

    public void UpdateButtons(bool replay = false)
    {
        Action<GameObject, GameObject> selectButton = (target, selection) =>
        {
            if (target == selection)
            {
                target.SetActive(true);
            }
            else
            {
                target.SetActive(false);
            }
        };

        Action<GameObject> selectPeripheralButtons = (selection) =>
        {
            selectButton(keyboardButtons, selection);
            selectButton(xboxButtons, selection);
            selectButton(ps4Buttons, selection);
        };
        GameObject shownButtons = null;

        InputManager input = MasterController.GetInput();
        switch (input.DisplayPeripheral)
        {
            case Peripheral.Keyboard:
                {
                    shownButtons = keyboardButtons;
                }
                break;
            case Peripheral.XBox:
                {
                    shownButtons = xboxButtons;
                }
                break;
            case Peripheral.PS4:
                {
                    shownButtons = ps4Buttons;
                }
                break;
        }
        selectPeripheralButtons(shownButtons);

        // When replay is true, Enter/replay shows and Enter/text hides; when false, the reverse,
        // so exactly one label is visible.
        if (replay)
        {
            shownButtons.transform.Find("Enter/text").gameObject.SetActive(false);
            shownButtons.transform.Find("Enter/replay").gameObject.SetActive(true);
        }
        else
        {
            shownButtons.transform.Find("Enter/text").gameObject.SetActive(true);
            shownButtons.transform.Find("Enter/replay").gameObject.SetActive(false);
        }
    }

    public void ToggleHighscoreVisibility(bool show)
    {
        foreach (GameObject highscorePanel in highscorePanels)
        {
            highscorePanel.SetActive(show);
        }
    }

    void Awake()
    {
        if (singleton != null && singleton != this)
        {
            Debug.LogWarning("LevelInfoPanel singleton already found: " + singleton.name + ", new singleton: " + this.name);
        }

        singleton = this;
        // The panel starts hidden, so Update does nothing until the object is activated again.
        gameObject.SetActive(false);

        GameObject[] peripheralButtons = new GameObject[] { keyboardButtons, ps4Buttons, xboxButtons };

        List<RectTransform> tmpPanels = new List<RectTransform>();
        foreach (GameObject p in peripheralButtons)
        {
            tmpPanels.Add(p.transform.Find("Leaderboard/Panel").GetComponent<RectTransform>());
        }
        panels = tmpPanels.ToArray();
    }

    void Update()
    {
        // Input here is handled only while an end-of-level end point is set.
        if (EndPoint.endOfLevelEndPoint != null)
        {
            if (!PauseMenu.IsPaused)
            {
                // When not paused, menu input is unlocked but the UI input module is switched off,
                // so Confirm and Pause are read directly here instead of driving UI navigation.
                // Because of the short-circuit, Catch runs only after IsPressedRecent succeeds.
                MenuInputManager.Instance.Locked = false;
                MenuInputModuleUpdater.Enabled = false;
                if (MenuInputManager.Instance.IsPressedRecent(MenuInputManager.Key.Confirm) && MenuInputManager.Instance.Catch(MenuInputManager.Key.Confirm, true))
                {
                    EndPoint.LevelInfoAction();
                }

                if (MenuInputManager.Instance.IsPressedRecent(MenuInputManager.Key.Pause) && MenuInputManager.Instance.Catch(MenuInputManager.Key.Pause, true))
                {
                    PauseMenu.instance.ToggleMenu();
                }
            }
            else
            {
                // When paused, the module is re-enabled so the pause menu can be navigated,
                // matching what PauseMenu.SetPaused sets.
                MenuInputManager.Instance.Locked = false;
                MenuInputModuleUpdater.Enabled = true;
            }
        }
    }

}

/*
 * Each test runs the host program in this process through Start, with a scene, the title keys
 * script, a frame count and its own temporary data folder, then works on the live pause menu and
 * bird through static accessors and HostRunner.Frames. Dispose closes the menu if a test left it
 * paused, so the next test in the "Engine" collection starts unpaused, and then deletes the data
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the pause menu and the options rest on, in the host's game run in this process: each
/// test starts the host at a scene with a fresh data folder and plays 60 frames.
/// </summary>
[Collection("Engine")]
public class PauseMenuRuleTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder and no run reads
    /// another's saved data.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "pause-rules-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // ToggleMenu flips the menu, so it is called only while paused; calling it otherwise would
        // open a closed menu.
        if (PauseMenu.IsPaused)
            PauseMenu.instance.ToggleMenu();
        Directory.Delete(data, true);
    }

    void Start(string scene)
    {
        // A return of 0 counts as a clean start, and Main has already played its frames, so the
        // scene is loaded and running when the test goes on.
        Assert.Equal(0, Host.Program.Main(new[] { scene, HostRunner.Keys("title.keys"), "--frames", "160", "--data", data }));
    }

    static GameObject Find(string path) => GameObject.Find("DDCanvas/PauseMenu/Menu/" + path);

    static Player Bird => MasterController.GetPlayer();

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WithCheckpointsDisabledInTheOptionsTheBirdKeepsNone(bool disabled)
    {
        Start(Host.MovementLevel.Name);
        Find("Options/GameplayGroup/Options/DisableCheckpoints").GetComponent<Toggle>().isOn = disabled;

        // Run right through checkpoint A.
        EngineHost.SetHeldKeys(new[] { KeyCode.RightArrow });
        HostRunner.Frames(90);
        EngineHost.SetHeldKeys(new KeyCode[0]);
        HostRunner.Frames(5);

        Assert.True(Bird.Position.x > -128);
        // The expected checkpoint is null when the option is on and "A" when it is off.
        Assert.Equal(disabled ? null : "A", Bird.Checkpoint != null ? Bird.Checkpoint.name : null);
    }

    [Fact]
    public void NoClosesTheDialogBackToTheMainPageAndALaterAnswerDoesNothing()
    {
        Start(Host.FlowLevels.Canopy);
        PauseMenu menu = PauseMenu.instance;
        menu.ToggleMenu();
        HostRunner.Frames(2);
        Coord position = Bird.Position;

        // RestartLevel only opens the confirmation dialog and hides the main page; the level is
        // not restarted yet.
        menu.RestartLevel();
        Assert.True(menu.confirm.gameObject.activeSelf);
        Assert.False(menu.mainMenu.activeSelf);
        Assert.Equal("Restart Level", menu.confirm.ConfirmationText);

        // Answering no closes the dialog, shows the main page again and clears the dialog text.
        menu.confirm.Confirm(false);
        Assert.False(menu.confirm.gameObject.activeSelf);
        Assert.True(menu.mainMenu.activeSelf);
        Assert.Equal("", menu.confirm.ConfirmationText);
        // A yes after the dialog has closed must not restart anything: 30 frames later the game is
        // still paused, the bird has not moved and the scene is the same.
        menu.confirm.Confirm(true);
        HostRunner.Frames(30);

        Assert.True(PauseMenu.IsPaused);
        Assert.True(GameplayObject.paused);
        Assert.Equal(position, Bird.Position);
        Assert.Equal(Host.FlowLevels.Canopy, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WithItsRowsHiddenAndNothingSelectedTheMenuRunsOnAndSelectsTheFirstRowOnceTheyShow()
    {
        Start(Host.FlowLevels.Canopy);
        PauseMenu.instance.ToggleMenu();
        HostRunner.Frames(2);
        var errors = new List<string>();
        Action<string, string> sink = (kind, message) => { if (kind == "Error") errors.Add(message); };
        // The sink is removed before the asserts, so no later test adds to this list.
        EngineHost.LogSink += sink;

        PauseMenu.instance.mainMenu.SetActive(false);
        EventSystem.current.SetSelectedGameObject(null);
        HostRunner.Frames(2);
        PauseMenu.instance.mainMenu.SetActive(true);
        HostRunner.Frames(2);
        EngineHost.LogSink -= sink;

        Assert.Empty(errors);
        Assert.Equal("Resume", EventSystem.current.currentSelectedGameObject.name);
    }

    [Theory]
    [InlineData(Host.Management.Name, false, "Resume,Options,ReturnToGDCMenu,Quit")]   // the hub Forest_0_Grove
    [InlineData(Host.FlowLevels.Canopy, false, "Resume,RestartFromCheckpoint,RestartLevel,SkipLevel,ReturnToHub,Options,Quit")]
    [InlineData(Host.FlowLevels.Canopy, true, "Resume,RestartLevel,ReturnToHub,Options,Quit")]
    public void ThePausedMainPageShowsTheRowsOfTheKindOfScene(string scene, bool replay, string rows)
    {
        Start(scene);
        if (replay)
            MasterController.GetInput().LoadReplayBuffers(new ReplayData(0));
        PauseMenu.instance.ToggleMenu();
        HostRunner.Frames(2);

        GameObject main = PauseMenu.instance.mainMenu;
        Assert.Equal(rows, string.Join(",", main.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
        // Down from Resume goes to the next row shown.
        Assert.Equal(rows.Split(',')[1], main.transform.Find("Resume").GetComponent<Selectable>().FindSelectableOnDown().name);
    }
}

using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using ValviRio.KingsBird.Save;
using Xunit;

/// <summary>
/// The rules of the level flow, in the host's game run in this process: started from the
/// title with a new save, into the hub Forest_0_Grove, where the bird stands 160 frames on.
/// </summary>
[Collection("Engine")]
public class LevelFlowRuleTests : IClassFixture<LevelFlowRuleTests.Game>
{
    public class Game : HostRunner.Started
    {
        public Game() : base(Host.Management.Name)
        {
        }
    }

    readonly Game game;

    public LevelFlowRuleTests(Game game)
    {
        this.game = game;
    }

    static EndDoor Door(string name)
    {
        return GameObject.Find(name).GetComponent<EndDoor>();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HubDoorOpensOnceTheSaveHoldsTheTargetHubsQuotaOfCompletedLevels(bool canopyCompleted)
    {
        // The Summit asks for one completed level; level doors have no requirement.
        PlayerPip.Instance.data.perLevelData[Host.Content.SceneRef(Host.FlowLevels.Canopy)].completed = canopyCompleted;
        EndDoor.CheckAll();

        Assert.Equal(EndDoor.DoorType.SubHub, Door("SummitDoor").type);
        Assert.Equal(canopyCompleted, Door("SummitDoor").ExitCondition);
        Assert.Equal(EndDoor.DoorType.LevelEntrance, Door("CanopyDoor").type);
        Assert.True(Door("CanopyDoor").ExitCondition);

        if (!canopyCompleted)
        {
            // Interact at the locked door shows it locked and leaves the bird in the hub.
            MasterController.GetPlayer().Teleport(new Coord(Host.Hub.Doors[2], 32), Coord.Zero);
            HostRunner.Frames(5);
            EngineHost.SetHeldKeys(new[] { KeyCode.C });
            HostRunner.Frames(2);
            EngineHost.SetHeldKeys(new KeyCode[0]);
            HostRunner.Frames(60);
            Assert.Equal(Host.Hub.Grove, SceneManager.GetActiveScene().name);
            Assert.Null(EndPoint.endOfLevelEndPoint);
            Assert.Equal("-LOCKED-", LevelInfoPanel.Singleton.transform.Find("LevelInfoContainer/LevelName").GetComponent<UnityEngine.UI.Text>().text);
        }
    }

    [Theory]
    [InlineData(Host.FlowLevels.Canopy, Host.Hub.Grove)]    // a Forest level with one exit, to its hub
    [InlineData(Host.Hub.Summit, Host.Hub.Grove)]           // the hub whose only door leads back
    [InlineData(Host.Hub.Grove, "LevelManager")]
    [InlineData(Host.MovementLevel.Name, "LevelManager")]   // another kingdom is left as it is
    public void RefreshNestsForestLevelsAndSubHubsUnderTheHubTheyLeadTo(string node, string parent)
    {
        LevelManager manager = LevelManager.Instance;
        foreach (SceneNode n in manager.GetNodes.ToArray())
            n.transform.SetParent(manager.transform);

        LevelManager.RefreshScene();

        SceneNode found = manager.GetNodes.Single(n => n.name == node);
        Assert.Equal(parent, found.transform.parent.name);
    }

    [Fact]
    public void ASceneChangeAskedTwiceBeforeTheUnloadLoadsTheSceneOnce()
    {
        SceneChanger.Instance.ChangeScene(Host.Hub.Grove);
        SceneChanger.Instance.ChangeScene(Host.Hub.Grove);
        HostRunner.Frames(60);

        int groves = 0;
        for (int i = 0; i < SceneManager.sceneCount; i++)
            if (SceneManager.GetSceneAt(i).name == Host.Hub.Grove)
                groves++;
        Assert.Equal(1, groves);
        Assert.Equal(Host.Hub.Grove, SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(4, 4, true)]
    [InlineData(6, 5, false)]
    public void AtMostFiveSlotsAreListedAndWithFiveTheNewGameRowGoes(int files, int rows, bool newGame)
    {
        foreach (string file in Directory.GetFiles(game.Data, "*.sav"))
            File.Delete(file);
        for (int i = 0; i < files; i++)
            new PlayerPip.PlayerDat { SaveName = "Save_" + i, PlayerData = new PlayerPip.PlayerData() }.SaveWithBinaryFormatter("Save_" + i + ".sav");

        Assert.Equal(rows, PlayerPip.PlayerDat.Saves().Count());

        // The save menu is rebuilt on every save; rows that go leave at the end of the frame, so the
        // new-game row settles at the next save.
        PlayerPip.Instance.Save();
        HostRunner.Frames(1);
        PlayerPip.Instance.Save();
        Transform menu = GameObject.Find("DDCanvas/PauseMenu/Menu/Options/SavesGroup/Options").transform;
        Assert.Equal(rows, menu.GetComponentsInChildren<UISaveFileElement>(true).Length);
        Assert.Equal(newGame, menu.Find("NewGame").gameObject.activeSelf);
    }
}

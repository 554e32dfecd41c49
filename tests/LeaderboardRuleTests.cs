using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using ValviRio.KingsBird.UI;
using Xunit;

/// <summary>
/// The rules of the leaderboards and replays, in the host's game run in this process: started from
/// the management scene with a new save, the bird walks into Forest_2_Roots (score tables 3 and 4),
/// where the tests finish the level, fill its tables and open its board.
/// </summary>
[Collection("Engine")]
public class LeaderboardRuleTests : IClassFixture<LeaderboardRuleTests.Game>
{
    public class Game : HostRunner.Started
    {
        public Game() : base(Host.Management.Name)
        {
            MasterController.GetPlayer().Teleport(new Coord(Host.Hub.Doors[1], 32), Coord.Zero);
            HostRunner.Frames(5);
            EngineHost.SetHeldKeys(new[] { KeyCode.C });
            HostRunner.Frames(2);
            EngineHost.SetHeldKeys(new KeyCode[0]);
            HostRunner.Frames(120);
            Assert.Equal(Host.FlowLevels.Roots, SceneManager.GetActiveScene().name);
        }
    }

    const int AnyTable = 3;

    readonly Game game;

    public LeaderboardRuleTests(Game game)
    {
        this.game = game;
    }

    static SceneNode Roots => PlayerPip.Instance.currentNode;

    // The boards that Tables fills: both (paging asks both), unless a test leaves one empty.
    int[] boards = { AnyTable, AnyTable + 1 };

    /// <summary>
    /// Empties the tables and adds scores of these values to the boards, the player's own (by its
    /// leaderboard ID) first.
    /// </summary>
    void Tables(int own, params int[] others)
    {
        File.Delete(Path.Combine(game.Data, "GameJoltScores.json"));
        foreach (int table in boards)
        {
            if (own > 0)
                GameJolt.API.Scores.Add(own, Utils.FormatFrameTime(own), ScoreManager.GetLeaderboardID(), table, "own~~1", x => { });
            foreach (int value in others)
                GameJolt.API.Scores.Add(value, Utils.FormatFrameTime(value), "other", table, "other~~1", x => { });
        }
        HostRunner.Frames(2);
    }

    /// <summary>The board opened on the level (any%), once its answers are in.</summary>
    static LeaderBoard Open()
    {
        LeaderBoard board = LeaderBoard.Singleton;
        LeaderBoard.UpdateLevel(Roots);
        board.ToggleVisible(false);
        board.ToggleVisible(true);
        HostRunner.Frames(6);
        return board;
    }

    static string Rows(List<LeaderboardEntryUI> rows)
    {
        return string.Join(" ", rows.Where(r => r.Entry.HasValue).Select(r => r.Entry.Value.rank + ":" + r.Entry.Value.value));
    }

    [Theory]
    [InlineData(new[] { 20, 30, 40, 50, 60, 70 }, "1:10 2:20 3:30 4:40 5:50")]   // best: own and the four below
    [InlineData(new[] { 1, 2, 3, 4, 5, 6 }, "4:4 5:5 6:6 7:10")]                  // last: the above query holds own too
    [InlineData(new[] { 5, 20, 30, 40, 50 }, "1:5 2:10 3:20 4:30 5:40")]          // one above: it, own, three below
    [InlineData(new int[0], "1:10")]
    public void Close5ShowsTheScoresAroundTheOwnBestRankedOnFromTheFirst(int[] others, string close5)
    {
        Tables(10, others);
        LeaderBoard board = Open();

        Assert.Equal(close5, Rows(board.close5));
        Assert.False(board.loadingClose5.activeSelf);
        Assert.False(board.loadingTop10.activeSelf);
    }

    [Fact]
    public void WithoutAnOwnScoreClose5IsEmpty()
    {
        Tables(0, 20, 30);
        Assert.Equal("", Rows(Open().close5));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]   // the full-completion board has no scores: only the any% board pages
    public void PagingGoesTenRowsOnFromTheLastOrFirstRowAndPastTheLastRowKeepsIt(bool full)
    {
        if (!full)
            boards = new[] { AnyTable };
        Tables(10, Enumerable.Range(2, 11).Select(i => i * 10).ToArray());
        LeaderBoard board = Open();
        Assert.Equal(string.Join(" ", Enumerable.Range(1, 10).Select(i => i + ":" + i * 10)), Rows(board.top10));

        board.LoadLeaderboardPage(board.top10[9].Entry.Value, true);
        HostRunner.Frames(3);
        Assert.Equal("10:100 11:110 12:120", Rows(board.top10));

        board.LoadLeaderboardPage(board.top10[2].Entry.Value, true);
        HostRunner.Frames(3);
        Assert.Equal("12:120", Rows(board.top10));

        // Up from a row ranked past 10 loads the ten above it, the row itself last.
        board.LoadLeaderboardPage(board.top10[0].Entry.Value, false);
        HostRunner.Frames(3);
        Assert.Equal(string.Join(" ", Enumerable.Range(3, 10).Select(i => i + ":" + i * 10)), Rows(board.top10));
    }

    /// <summary>Starts the level again (as PlayerPip does on arrival), finishes it in this many frames and reads the tables.</summary>
    static LeaderboardEntry[] Finish(int frames, Action before)
    {
        Player player = MasterController.GetPlayer();
        PlayerPip.Instance.StartLevel(player);
        before();
        player.framesInLevel = frames;
        PlayerPip.Instance.FinishLevel(player);
        LeaderboardEntry[] scores = null;
        ScoreManager.LoadScoresBelow(AnyTable, 0, 10, x => scores = x);
        HostRunner.Frames(2);
        return scores;
    }

    [Fact]
    public void AFinishIsSubmittedOnlyWithAssistModeOffOutsideAReplayAndWithoutASkip()
    {
        Tables(0);
        PauseMenuSettings settings = GameObject.Find("DDCanvas").GetComponentInChildren<PauseMenuSettings>();
        settings.settings.AssistMode.AssistOn = true;
        Assert.Empty(Finish(500, () => { }));
        settings.settings.AssistMode.AssistOn = false;
        Assert.Empty(Finish(501, () => PlayerPip.Instance.InvalidateSubmission()));

        LeaderboardEntry clean = Assert.Single(Finish(502, () => { }));
        // The extra data carries the name, the version and the run's input, which parses back to
        // the same buffers.
        Assert.Equal(Environment.UserName, clean.playerName);
        Assert.Equal("381273", clean.version);
        ReplayData recorded = new ReplayData();
        MasterController.GetInput().SetBuffers(ref recorded.buttonBuffers, ref recorded.axisBuffers);
        ReplayData parsed = new ReplayData();
        parsed.StringToBuffer(clean.replay);
        Assert.Equal(recorded.BuffersToString(), parsed.BuffersToString());

        PlayerPip.Instance.QueueReplay(clean.replay, clean.version);
        Assert.Single(Finish(503, () => { }));
        Assert.True(MasterController.GetInput().IsReplay);
    }

    [Fact]
    public void AReplayWithoutButtonInputsParsesBack()
    {
        ReplayData recorded = new ReplayData(0);
        recorded.axisBuffers[0] = new Dictionary<uint, int> { { 0, 0 }, { 5, 1 } };
        ReplayData parsed = new ReplayData();
        parsed.StringToBuffer(recorded.BuffersToString());
        Assert.Empty(parsed.buttonBuffers);
        Assert.Equal(recorded.axisBuffers, parsed.axisBuffers);
    }
}

/// <summary>
/// The developer's replay files, in the host's game run in this process, started in
/// Forest_2_Roots: the level's input written by BaseInputManager.SaveReplay and read back by
/// ReplayController.LoadReplay, which then starts the level again.
/// </summary>
[Collection("Engine")]
public class ReplayFileRuleTests
{
    [Fact]
    public void SaveReplayWritesTheFileThatLoadReplayReads()
    {
        string data = Path.Combine(Path.GetTempPath(), "replay-file-" + Guid.NewGuid().ToString("N"));
        Assert.Equal(0, Host.Program.Main(new[] { Host.FlowLevels.Roots, HostRunner.Keys("title.keys"), "--frames", "160", "--data", data }));
        Directory.Delete(data, true);
        Scene level = SceneManager.GetActiveScene();
        new GameObject("LevelDataManager").AddComponent<LevelDataManager>().levelData.ID = (uint)level.buildIndex;
        InputManager input = MasterController.GetInput();
        input.SaveReplay();
        ReplayData saved = new ReplayData();
        input.SetBuffers(ref saved.buttonBuffers, ref saved.axisBuffers);

        ReplayController.LoadReplay(level.name, MasterController.GetPlayer().framesInLevel);

        Assert.True(ReplayController.IsReplay);
        Assert.Equal((uint)level.buildIndex, ReplayController.CurrentReplay.levelID);
        Assert.Equal(saved.BuffersToString(), ReplayController.CurrentReplay.BuffersToString());
        ReplayController.NoLongerReplay();
        Directory.Delete("Assets", true);
    }
}

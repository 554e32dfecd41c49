using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Leaderboards and replays through the host, three runs with one data folder as the README shows:
/// host/keys/leaderboard.keys finishes Forest_2_Roots once, slowly; leaderboard-again.keys finishes it
/// faster and then nine more times; leaderboard-board.keys opens the board at the level's door, pages
/// down, switches board and back, and chooses the first run's row, whose replay plays.
/// </summary>
public class LeaderboardJobTests : IClassFixture<LeaderboardJobTests.Runs>
{
    public class Runs : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "board-" + Guid.NewGuid().ToString("N"));
        public readonly List<HostRunner.Trace> First, Again, Board;

        public Runs()
        {
            First = Run("leaderboard.keys");
            Again = Run("leaderboard-again.keys");
            Board = Run("leaderboard-board.keys");
        }

        List<HostRunner.Trace> Run(string keys)
        {
            List<string> lines = HostRunner.RunIn(data, Host.Management.Name, HostRunner.Keys(keys), "--trace", "1");
            Assert.DoesNotContain(lines, l => l.StartsWith("Error"));
            return HostRunner.Traces(lines);
        }

        public void Dispose()
        {
            Directory.Delete(data, true);
        }
    }

    readonly Runs runs;

    public LeaderboardJobTests(Runs runs)
    {
        this.runs = runs;
    }

    /// <summary>The first trace of the level's results (the panel shows the time and birds), in a run from a frame on.</summary>
    static HostRunner.Trace Finish(List<HostRunner.Trace> traces, int from = 0)
    {
        return traces.First(t => t.frame >= from && t.scene == Host.FlowLevels.Roots && t.fields["panel"] != "-");
    }

    static string Time(HostRunner.Trace finish) => finish.fields["panel"].Split('|')[0];

    [Fact]
    public void FinishedTimesAreSubmittedAndTheBoardShowsThemInOrderWithRanks()
    {
        string slow = Time(Finish(runs.First)), fast = Time(Finish(runs.Again));
        Assert.True(string.CompareOrdinal(fast, slow) < 0);

        // Opened, the board shows "any:-" until the service answers a frame later.
        string[] opened = runs.Board.First(t => t.fields["board"].Contains('#')).fields["board"].Split(':', 2);
        Assert.Equal("any", opened[0]);
        string[][] rows = opened[1].Split(';').Select(r => r.Split(',')).ToArray();
        Assert.Equal(Enumerable.Range(1, 10).Select(i => "#" + i), rows.Select(r => r[0]));
        Assert.Equal(fast, rows[0][2]);
        Assert.Equal(rows.Select(r => r[2]).OrderBy(t => t, StringComparer.Ordinal), rows.Select(r => r[2]));
        Assert.Equal(Environment.UserName, rows[0][1]);

        // Down past the tenth row: the page from the tenth time on ends with the first run's, 11th.
        string[] boards = runs.Board.Select(t => t.fields["board"]).Where(b => b != "-").Distinct().ToArray();
        Assert.Contains("any:#10," + Environment.UserName + "," + rows[9][2] + ";#11," + Environment.UserName + "," + slow, boards);
        Assert.Contains(boards, b => b.StartsWith("100:#10,"));
    }

    [Fact]
    public void TheChosenRowsReplayRunsTheSameInputsToTheSameFinish()
    {
        HostRunner.Trace original = Finish(runs.First);
        int start = runs.Board.First(t => t.fields["replay"] == "True").frame;
        HostRunner.Trace replayed = Finish(runs.Board, start);

        Assert.Equal(original.fields["frames"], replayed.fields["frames"]);
        Assert.Equal(Time(original), Time(replayed));
        Assert.Equal((original.x, original.y), (replayed.x, replayed.y));
        Assert.Equal("True", replayed.fields["replay"]);
    }
}

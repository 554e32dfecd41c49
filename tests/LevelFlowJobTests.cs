using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ValviRio.KingsBird.Save;
using Xunit;

/// <summary>
/// The level flow through the host, started from the title into the level tree's first scene as the
/// README shows: host/keys/flow.keys leaves the hub Forest_0_Grove through the door of Forest_1_Canopy, collects
/// three of its four spirit birds and its totem, finishes it, comes back to the hub at that door and
/// goes on into the hub Forest_3_Summit; host/keys/flow-saves.keys then starts again in that hub with
/// the same data folder and uses the save slots of the pause menu.
/// </summary>
public class LevelFlowJobTests : IClassFixture<LevelFlowJobTests.FlowRun>
{
    /// <summary>The flow run, once for the class, with its data folder (and the save test's copy).</summary>
    public class FlowRun : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "flow-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Lines;

        public FlowRun()
        {
            Lines = HostRunner.RunIn(Data, Host.Management.Name, HostRunner.Keys("flow.keys"), "--trace", "1");
        }

        public void Dispose()
        {
            foreach (string dir in new[] { Data, Data + "-saves" })
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
        }
    }

    readonly FlowRun flow;

    public LevelFlowJobTests(FlowRun flow)
    {
        this.flow = flow;
    }

    /// <summary>The traces with the bird.</summary>
    static List<HostRunner.Trace> Traces(IEnumerable<string> lines)
    {
        return HostRunner.Traces(lines).Where(t => t.hasPlayer).ToList();
    }

    static double Fade(HostRunner.Trace t)
    {
        return t.fields["fade"] == "-" ? double.NaN : double.Parse(t.fields["fade"], CultureInfo.InvariantCulture);
    }

    static string Panel(HostRunner.Trace t)
    {
        return t.fields["panel"];
    }

    /// <summary>The stretches of traces in one scene, in order.</summary>
    static List<List<HostRunner.Trace>> Visits(List<HostRunner.Trace> traces)
    {
        var visits = new List<List<HostRunner.Trace>>();
        foreach (HostRunner.Trace t in traces)
        {
            if (visits.Count == 0 || visits.Last()[0].scene != t.scene)
                visits.Add(new List<HostRunner.Trace>());
            visits.Last().Add(t);
        }
        return visits;
    }

    static PlayerPip.PlayerDat ReadSave(string data, string name)
    {
        Assert.True(ISaveExtentions.LoadWithBinaryFormatterAbsolute(Path.Combine(data, name + ".sav"), out PlayerPip.PlayerDat save));
        return save;
    }

    static PlayerPip.LevelData Level(PlayerPip.PlayerDat save, string scene)
    {
        return save.PlayerData.perLevelData[Host.Content.SceneRef(scene)];
    }

    [Fact]
    public void BirdLeavesTheHubThroughADoorFinishesTheLevelAndComesBackToThatDoorWithTheFade()
    {
        List<List<HostRunner.Trace>> visits = Visits(Traces(flow.Lines));

        Assert.Equal(new[] { Host.Hub.Grove, Host.FlowLevels.Canopy, Host.Hub.Grove, Host.Hub.Summit }, visits.Select(v => v[0].scene));
        // Each scene fades in from black; the bird appears at the start point, then at the doors it
        // came through.
        foreach (List<HostRunner.Trace> visit in visits)
        {
            Assert.True(Fade(visit[0]) > 0.5, visit[0].scene + " starts dark");
            Assert.Contains(visit, t => Fade(t) == 0);
        }
        Assert.Equal(-512, visits[0][0].x);
        Assert.Equal(-512, visits[1][0].x);
        Assert.Equal(-128, visits[2][0].x);
        Assert.Equal(0, visits[3][0].x);
        Assert.Contains(visits[2], t => t.x == -128 && t.y == 32);
        // Each way out fades to black before the next scene comes.
        foreach (List<HostRunner.Trace> visit in visits.Take(3))
            Assert.True(Fade(visit.Last()) >= 0.9, visit[0].scene + " fades out");

        Assert.Contains("Log: Leave Grove through ToCanopy for Forest_1_Canopy", flow.Lines);
        Assert.Contains("Log: Leave Canopy through ToGrove for Forest_0_Grove", flow.Lines);
        Assert.Contains("Log: Leave Grove through ToSummit for Forest_3_Summit", flow.Lines);
        Assert.DoesNotContain(flow.Lines, l => l.StartsWith("Error: NotImplementedException"));
        // The level's exit stops for its results until Confirm.
        List<HostRunner.Trace> results = visits[1].Where(t => Panel(t).EndsWith("|Canopy")).ToList();
        Assert.True(results.Count > 60);
    }

    [Fact]
    public void CollectedBirdsAndTheTotemCountOnTheHudAndTheBestBirdCountIsSaved()
    {
        List<List<HostRunner.Trace>> visits = Visits(Traces(flow.Lines));
        List<string> huds = visits[1].Select(t => t.hud).Where(h => h != "-").Select(h => h.Substring(h.IndexOf('|'))).Distinct().ToList();

        Assert.Equal(new[] { "|0/4|0/1", "|1/4|0/1", "|2/4|0/1", "|3/4|0/1", "|3/4|1/1" }, huds);
        Assert.Equal(3, flow.Lines.Count(l => l.StartsWith("Log: Spirit bird collected")));
        Assert.Contains("Log: Totem collected: Totem", flow.Lines);
        // The results (time and birds), then the same on the hub door's panel as the level's saved
        // best, where the first visit showed none.
        string results = visits[1].Select(Panel).Last(p => p != "-");
        Assert.Matches(@"^\d\d:\d\d:\d\d\d\|3/4\|Canopy$", results);
        Assert.Contains(visits[0], t => Panel(t) == "--:--.---|0/4|Canopy");
        Assert.Contains(visits[2], t => Panel(t) == results);

        PlayerPip.LevelData canopy = Level(ReadSave(flow.Data, "Save_0"), Host.FlowLevels.Canopy);
        Assert.True(canopy.completed);
        Assert.Equal(3, canopy.collectibirds);
        Assert.True(canopy.completionTime > 0);
    }

    [Fact]
    public void ProgressIsReadBackOnTheNextStartAndSlotsAreMadeLoadedAndDeleted()
    {
        PlayerPip.PlayerDat saved = ReadSave(flow.Data, "Save_0");
        Assert.Equal(Host.Hub.Summit, saved.PlayerData.savedResume.Item1.Name);

        string data = flow.Data + "-saves";
        Directory.CreateDirectory(data);
        foreach (string file in Directory.GetFiles(flow.Data))
            File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
        List<string> lines = HostRunner.RunIn(data, Host.Hub.Summit, HostRunner.Keys("flow-saves.keys"), "--trace", "1");
        List<List<HostRunner.Trace>> visits = Visits(Traces(lines));

        // The hub; the new game's first hub, where the Summit door is locked again; the loaded
        // slot's hub.
        Assert.Equal(new[] { Host.Hub.Summit, Host.Hub.Grove, Host.Hub.Summit }, visits.Select(v => v[0].scene));
        Assert.Equal(1, lines.Count(l => l == "Log: Door locked: SummitDoor (SubHub to Summit)"));
        Assert.Contains(visits[1], t => Panel(t) == "-LOCKED-");
        // The new game's slot was deleted at the end; the first one kept its progress.
        Assert.False(File.Exists(Path.Combine(data, "Save_1.sav")));
        Assert.True(Level(ReadSave(data, "Save_0"), Host.FlowLevels.Canopy).completed);
        Assert.Contains(lines, l => l.Contains("sel=Delete"));
    }
}

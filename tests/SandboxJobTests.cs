using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The helper, debug and test components in the host's Sandbox, as the README shows:
/// host/keys/sandbox.keys twice with one data folder, the level not yet completed in the first run
/// and completed in the second.
/// </summary>
public class SandboxJobTests : IClassFixture<SandboxJobTests.Runs>
{
    public class Runs : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "sandbox-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> First, Second;
        public readonly string[] LogAfterFirst;

        public Runs()
        {
            First = HostRunner.RunIn(Data, Host.Sandbox.Name, HostRunner.Keys("sandbox.keys"), "--trace", "1");
            LogAfterFirst = File.ReadAllLines(Path.Combine(Data, "playerLog.txt"));
            Second = HostRunner.RunIn(Data, Host.Sandbox.Name, HostRunner.Keys("sandbox.keys"), "--trace", "1");
        }

        public void Dispose()
        {
            Directory.Delete(Data, true);
        }
    }

    readonly Runs runs;

    public SandboxJobTests(Runs runs)
    {
        this.runs = runs;
    }

    static List<HostRunner.Trace> Sandbox(List<string> lines)
    {
        return HostRunner.Traces(lines).Where(t => t.scene == Host.Sandbox.Name && t.hasPlayer).ToList();
    }

    /// <summary>A field's values (or a part of them) in order, the same value once in a row.</summary>
    static List<string> Changes(List<HostRunner.Trace> traces, string field, Func<string, string> part = null)
    {
        var values = new List<string>();
        foreach (string v in traces.Select(t => part != null ? part(t.fields[field]) : t.fields[field]))
            if (values.Count == 0 || values.Last() != v)
                values.Add(v);
        return values;
    }

    [Fact]
    public void SandboxRunsItsComponentsAndGoesOnToTheHub()
    {
        List<HostRunner.Trace> traces = Sandbox(runs.First);
        HostRunner.Trace last = traces.Last();

        Assert.DoesNotContain(runs.First, l => l.StartsWith("Error:") || l.Contains("Exception"));
        Assert.Contains(HostRunner.Traces(runs.First), t => t.scene == Host.Hub.Grove);
        // The level's start teleports the bird (OnEnableEventInvoker) and asks for Red's button.
        Assert.Equal(-384, traces[0].x);
        Assert.Equal(new[] { "---||", "X||" }, Changes(traces, "binds"));
        // The Cube turns at 60 degrees a second, stops on Space and turns again; the Mover went
        // left 4 units (10 a second for 0.4 s of play time) and 4 along z with Ctrl.
        Assert.Equal(new[] { "on", "off", "on" }, Changes(traces, "cube", c => c.Split(':')[1]));
        Assert.Contains(traces, t => t.fields["mover"] == "(-4,0,4)");
        Assert.Equal("0.5", last.fields["oblique"]);
        Assert.Equal("gone", last.fields["padhud"]);
        Assert.Matches(@"^\d+\.\d\d;\d$", last.fields["fps"]);
        // LockPosition and LockScale set the object once and leave; the lone helpers set their
        // flags, the cleared children keep none; the prefab is named as the prefab; the level data.
        Assert.Equal("(64,32,5)x2:0;HideInHierarchy;NotEditable;None,None;Marker;16", last.fields["helpers"]);
        Assert.Equal(new[] { "Warning: 0", "Warning: 1", "Warning: 2" }, runs.First.Where(l => l.StartsWith("Warning:")));
        Assert.Contains("Log: remade", runs.First);
        // LogText: the finish appended to playerLog.txt, and again in the second run.
        Assert.Equal(new[] { "Finished Level Sandbox", "Got a 100% clear on Level Sandbox" }, runs.LogAfterFirst);
        Assert.Equal(2, File.ReadAllLines(Path.Combine(runs.Data, "playerLog.txt")).Count(l => l == "Finished Level Sandbox"));
    }

    [Fact]
    public void DampenerSlowsAndFloatsTheBirdUntilTheLevelIsCompleted()
    {
        List<HostRunner.Trace> first = Sandbox(runs.First), second = Sandbox(runs.Second);
        Func<List<HostRunner.Trace>, double> topSpeedInBox = traces =>
            traces.Where(t => t.grounded == "True" && Math.Abs(t.x) < 240 && t.frame > 400).Max(t => t.vx);
        Func<List<HostRunner.Trace>, double> jumpTop = traces => traces.Where(t => t.frame > 440 && t.frame < 560).Max(t => t.y);

        Assert.Equal(7.84, topSpeedInBox(first), 3);
        Assert.True(jumpTop(first) > 340);
        // Completed: no teleport, no dampener.
        Assert.Equal(-512, second[0].x);
        Assert.Equal(8, topSpeedInBox(second), 3);
        Assert.True(jumpTop(second) < 220);
    }

    [Fact]
    public void ControllerRebindTintsByTheBoundButtons()
    {
        // First run: X is Red's, so B tints nothing; then Y green, A blue, X red. Second run: the
        // defaults B red, Y green, A blue.
        Assert.Equal(new[] { "(0,0,0)", "(0.5,0,0)", "(0,0.5,0)", "(0,0,0.5)", "(0.5,0,0)" }, Changes(Sandbox(runs.First), "tint"));
        Assert.Equal(new[] { "(0,0,0)", "(0.5,0,0)", "(0,0.5,0)", "(0,0,0.5)" }, Changes(Sandbox(runs.Second), "tint"));
    }
}

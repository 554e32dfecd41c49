using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The steps that the host's editor mode prints for an event script on the geometry level: each
/// event with the tool and the count of selected vectors after it, and the current layer's vectors
/// as "(x,y) (x,y) Kind[ point][ selected]".
/// </summary>
public static class EditorRun
{
    public class Step
    {
        public string text, tool;
        public int selected;
        public List<string> vectors = new List<string>();
    }

    static readonly Regex EventLine = new Regex(@"^event (.*) tool=(.*) selected=(\d+)$");

    public static List<Step> Run(string eventsFile)
    {
        List<string> lines = HostRunner.Run(Host.TestLevel.Name, eventsFile, "--editor");
        // Only the level's first frame logs an error (LevelInfoDisplay.Awake, the game's own path).
        Assert.True(lines.Count(l => l.StartsWith("Error:")) <= 1, string.Join("\n", lines.Where(l => l.StartsWith("Error:"))));
        var steps = new List<Step>();
        foreach (string line in lines)
        {
            Match m = EventLine.Match(line);
            if (m.Success)
                steps.Add(new Step { text = m.Groups[1].Value, tool = m.Groups[2].Value, selected = int.Parse(m.Groups[3].Value) });
            else if (line.StartsWith("  vector ") && steps.Count > 0)
                steps[steps.Count - 1].vectors.Add(line.Substring("  vector ".Length));
        }
        Assert.Equal("start", steps[0].text);
        return steps;
    }

    /// <summary>Runs the given event lines from a script of their own.</summary>
    public static List<Step> RunEvents(params string[] events)
    {
        string file = Path.Combine(Path.GetTempPath(), "editor-" + Guid.NewGuid().ToString("N") + ".events");
        File.WriteAllLines(file, events);
        try
        {
            return Run(file);
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>The vectors after the step that comes `later` steps after the first with this text, less the level's own.</summary>
    public static List<string> Drawn(List<Step> steps, string text, int later = 0)
    {
        return steps[steps.FindIndex(s => s.text == text) + later].vectors.Except(steps[0].vectors).ToList();
    }
}

/// <summary>
/// The editing job through host/keys/editor.events: a closed shape with free adds, a snapped step
/// out of its wall, two roof slopes selected and copied, one copy cut to a new place and the other
/// deleted with a right click.
/// </summary>
public class LevelEditorJobTests
{
    [Fact]
    public void VectorToolsDrawSnapCopyCutAndDelete()
    {
        var steps = EditorRun.Run(HostRunner.Keys("editor.events"));

        // The bottom's two halves merge; the peak gets a corner filler; the loop closes and ends the tool.
        Assert.Contains("(640,0) (576,0) Ceiling", EditorRun.Drawn(steps, "down 0 576 0"));
        string[] shape = {
            "(512,0) (512,128) Right", "(512,128) (576,192) Ground", "(576,192) (640,128) Ground",
            "(576,192) (576,192) Ground point", "(640,128) (640,0) Left", "(640,0) (512,0) Ceiling"
        };
        Assert.Equal(shape, EditorRun.Drawn(steps, "down 0 515 3"));
        Assert.Equal("No tool", steps.Find(s => s.text == "down 0 515 3").tool);

        // S splits the right wall at (640,64), leaving a grid step open below it for the new step.
        Assert.Equal(new[] { "(640,128) (640,64) Left", "(640,48) (640,0) Left" }, EditorRun.Drawn(steps, "keydown S 645 70", 1).Skip(4).Take(2));
        List<string> snapped = EditorRun.Drawn(steps, "down 0 640 48");
        Assert.DoesNotContain("(640,128) (640,0) Left", snapped);
        Assert.Equal(new[] { "(640,64) (704,64) Ground", "(704,64) (704,48) Left", "(704,48) (640,48) Ceiling" }, snapped.Skip(7));

        // D and two drags select both slopes; C and a click paste them 192 to the right, joined.
        Assert.Equal(2, steps.Find(s => s.text == "drag 0 608 160").selected);
        List<string> copied = EditorRun.Drawn(steps, "keydown C 800 160", 1);
        Assert.Contains("(512,128) (576,192) Ground selected", copied);
        Assert.Equal(new[] { "(704,128) (768,192) Ground", "(768,192) (832,128) Ground", "(768,192) (768,192) Ground point" }, copied.Skip(10));

        // B's rectangle selects the left copy alone; X moves it up by 128 and takes its filler with it.
        Assert.Equal(1, steps.Find(s => s.text == "drag 0 740 170").selected);
        List<string> cut = EditorRun.Drawn(steps, "keydown X 736 288", 1);
        Assert.Equal(new[] { "(768,192) (832,128) Ground", "(704,256) (768,320) Ground" }, cut.Skip(10));

        // The right click deletes the right copy.
        Assert.Equal(cut.Where(v => v != "(768,192) (832,128) Ground"), EditorRun.Drawn(steps, "down 1 800 160"));
    }
}

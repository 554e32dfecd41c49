using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using Xunit;

/// <summary>
/// The visual effects through the host: host/keys/visuals.keys runs the bird in Kingdom_Test_Visuals
/// through the colour change into the pit, and back to checkpoint C.
/// </summary>
public class VisualEffectsJobTests : IClassFixture<VisualEffectsJobTests.VisualsRun>
{
    public class VisualsRun
    {
        public readonly List<HostRunner.Trace> Traces;

        public VisualsRun()
        {
            Traces = HostRunner.Traces(HostRunner.Run(VisualsLevel.Name, HostRunner.Keys("visuals.keys"), "--trace", "1"))
                .Where(t => t.hasPlayer).ToList();
        }
    }

    readonly List<HostRunner.Trace> traces;

    public VisualEffectsJobTests(VisualsRun run)
    {
        traces = run.Traces;
    }

    static double[] Numbers(string text)
    {
        return text.Trim('(', ')').Split(',').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
    }

    static void AssertColor(UnityEngine.Color expected, string text)
    {
        double[] c = Numbers(text);
        Assert.Equal(expected.r, c[0], 0.002);
        Assert.Equal(expected.g, c[1], 0.002);
        Assert.Equal(expected.b, c[2], 0.002);
    }

    [Fact]
    public void PassingTheTriggerPairMovesTheRampAndTheCheckpointRestoresIt()
    {
        int death = traces.FindIndex(t => t.killed == "True");
        Assert.True(death > 0);
        List<HostRunner.Trace> before = traces.Take(death).ToList();

        HostRunner.Trace start = before.First(t => t.x < 0);
        Assert.Equal("1", start.fields["ramp"]);
        AssertColor(VisualsLevel.Ramps[0][0], start.fields["color"]);

        // Between the triggers the main colour follows the bird's way from ramp 1 to ramp 2.
        double[] reds = before.Where(t => t.x > 320 && t.x < 700).Select(t => Numbers(t.fields["color"])[0]).ToArray();
        Assert.True(reds.Length > 10);
        Assert.All(reds.Zip(reds.Skip(1)), p => Assert.True(p.Second >= p.First));
        Assert.True(reds.First() > 0.2 && reds.Last() < 0.9 && reds.Distinct().Count() > 10);

        HostRunner.Trace past = before.Last(t => t.x > 900 && t.y > 0);
        Assert.Equal("2", past.fields["ramp"]);
        AssertColor(VisualsLevel.Ramps[1][0], past.fields["color"]);
        // The water takes its layer's main colour (Mountains: the ramp at its end).
        AssertColor(VisualsLevel.Ramps[1][1], past.fields["water"].Split(':')[1]);

        HostRunner.Trace back = traces.Skip(death).First(t => t.killed == "False");
        HostRunner.Trace end = traces.Last();
        Assert.Equal(("C", -256.0), (back.fields["checkpoint"], back.x));
        Assert.Equal("1", end.fields["ramp"]);
        AssertColor(VisualsLevel.Ramps[0][0], end.fields["color"]);
        AssertColor(VisualsLevel.Ramps[0][1], end.fields["water"].Split(':')[1]);
        // The respawn wiped the flow layer, which simulates on from there.
        int steps(HostRunner.Trace t) => int.Parse(t.fields["flow"].Split(':')[0]);
        Assert.True(steps(back) < 10 && steps(traces[death]) > 300);
        Assert.Equal(steps(back) + traces.Count - 1 - traces.IndexOf(back), steps(end));
    }

    [Fact]
    public void LayersFollowTheCameraByTheirDepthsShareAndTheBackgroundQualitySetsTheirTargets()
    {
        // The ParallaxMover of the level: orthoStart 10, orthoBack 110.
        foreach (HostRunner.Trace t in traces)
        {
            double cam = HostRunner.Pair(t.fields["cam"]).x;
            foreach (string layer in t.fields["layers"].Split('|'))
            {
                double depth = double.Parse(layer.Split(':')[0], CultureInfo.InvariantCulture);
                Assert.Equal(cam * (1 - (depth - 10) / 100), HostRunner.Pair(layer.Split(':')[1]).x, 0.01);
            }
        }
        Assert.Equal("0,30,60", string.Join(",", traces[0].fields["layers"].Split('|').Select(l => l.Split(':')[0])));
        Assert.True(HostRunner.Pair(traces.Last(t => t.killed == "True").fields["cam"]).x > 1000);

        // High quality draws the three layer cameras to the screen; medium and low into a texture
        // at a half and an eighth of the size.
        Assert.All(traces, t => Assert.Equal("1:0", t.fields["bg"]));
        foreach (var (setting, shown) in new[] { (1, "2:3"), (2, "8:3") })
        {
            string data = Path.Combine(Path.GetTempPath(), "visuals-" + Guid.NewGuid().ToString("N"));
            try
            {
                HostRunner.SaveSettings(data, settings => { settings.BackgroundQuality = setting; return settings; });
                HostRunner.Trace t = HostRunner.Traces(HostRunner.RunIn(data, VisualsLevel.Name, HostRunner.Keys("title.keys"), "--frames", "100", "--trace", "100")).Single();
                Assert.Equal(shown, t.fields["bg"]);
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }

    [Fact]
    public void APolygonWithAHoleTriangulatesToAMeshCoveringItsArea()
    {
        // The ring: 512 x 512 less its 256 x 256 hole.
        Assert.All(traces, t => Assert.Equal((512 * 512 - 256 * 256).ToString(), t.fields["mesh"]));
    }

    [Fact]
    public void SpriteAnimatorsAdvanceAtTheirRatesAndLoopOrStopAsSet()
    {
        string[] torch = traces.Select(t => t.fields["sprites"].Split(',')[0]).ToArray();
        string[] banner = traces.Select(t => t.fields["sprites"].Split(',')[1]).ToArray();
        // The torch (12 frames a second of game time, at 0.8 of the clock) steps every 7 frames
        // through its 4 frames and starts over; the banner (10 a second, not looping) steps through
        // its 6 frames once and stays on the last.
        List<int> changes = Enumerable.Range(1, torch.Length - 1).Where(i => torch[i] != torch[i - 1]).ToList();
        Assert.All(changes.Zip(changes.Skip(1)), p => Assert.Equal(7, p.Second - p.First));
        Assert.All(changes, i => Assert.Equal((int.Parse(torch[i - 1].Substring(5)) + 1) % 4, int.Parse(torch[i].Substring(5))));
        Assert.Contains("torch0", torch.Skip(changes[4]));
        Assert.Equal(new[] { "banner1", "banner2", "banner3", "banner4", "banner5" }, banner.Distinct());
        Assert.True(Array.IndexOf(banner, "banner5") < 60);
    }
}

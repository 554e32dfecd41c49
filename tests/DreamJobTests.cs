using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Each dream through the host, started from the title and played by its keys script
/// (host/keys/dream-*.keys) to its end: the trace field dream= shows its stages or counts going by, in order, and then the next scene, the
/// hub Forest_0_Grove, loads through the dream's EndPoint.
/// </summary>
public class DreamJobTests
{
    /// <summary>The dream's traced values, each once, in the order they first show.</summary>
    static List<string> Stages(List<HostRunner.Trace> traces)
    {
        return traces.Select(t => t.fields["dream"]).Where(d => d != "-").Distinct().ToList();
    }

    [Theory]
    // The thoughts at stages 1, 3 and 5, the ring from stage 7 shrinking from 2500 down to 1.
    [InlineData(Host.Dreams.Cage, "dream-cage.keys", "Cage", new[] { @"^stage0,ring2500$", @"^stage1,ring2500$", @"^stage6,ring2500$", @"^stage7,ring24\d\d$", @"^stage7,ring1$" })]
    // Trees spring up and grow, nine of them fully; the overgrowth then runs 600 steps.
    [InlineData(Host.Dreams.Forest, "dream-forest.keys", "Forest", new[] { "^trees0,grown0$", "^trees[3-9],grown0$", "^trees\\d+,grown[1-8]$", "^overgrown1$", "^overgrown600$" })]
    // The spots found one by one; with all sixteen the count of steps runs on to the end.
    [InlineData(Host.Dreams.Water, "dream-water.keys", "Water", new[] { "^spots0$", "^spots8$", "^spots15$", "^found1$", "^found240$", "^found7\\d\\d$" })]
    // The four copies caught one by one; then the fall runs 800 steps.
    [InlineData(Host.Dreams.Flying, "dream-flying.keys", "Flying", new[] { "^caught0$", "^caught1$", "^caught2$", "^caught3$", "^caught4$", "^falling800$" })]
    // Down, Up, Down move the finale on, phase by phase; phase 3 leaves.
    [InlineData(Host.Dreams.Finale, "dream-finale.keys", "Finale", new[] { "^phase0$", "^phase1$", "^phase2$", "^phase3$", "^phase4$" })]
    public void DreamPlaysToItsEndAndTheNextSceneLoads(string scene, string keys, string shortName, string[] stages)
    {
        List<string> lines = HostRunner.Run(scene, HostRunner.Keys(keys), "--trace", "1");
        List<HostRunner.Trace> traces = HostRunner.Traces(lines);
        List<string> seen = Stages(traces);

        // Each expected stage shows, after the one before it.
        int at = -1;
        foreach (string stage in stages)
        {
            int next = seen.FindIndex(at + 1, s => System.Text.RegularExpressions.Regex.IsMatch(s, stage));
            Assert.True(next > at, stage + " after " + (at < 0 ? "the start" : seen[at]) + " in " + string.Join(" ", seen));
            at = next;
        }
        Assert.Contains("Log: Leave " + shortName + " through DreamEnd for " + Host.Hub.Grove, lines);
        Assert.Equal(Host.Hub.Grove, traces.Last().scene);
        // The title, then the dream.
        Assert.Equal(new[] { Host.Title.Menu, Host.Management.Name, scene }, traces.Select(t => t.scene).Distinct().Take(3));
        // Once the dream has started, no errors.
        Assert.DoesNotContain(lines.SkipWhile(l => !l.StartsWith("trace")), l => l.StartsWith("Error:"));
    }
}

using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The boss fight's jobs through the host's arena King_1_Bossfight and its keys scripts
/// (host/keys/boss.keys, boss-death.keys). The trace's phase, health, boss and recs fields are the
/// fight's phase, the boss's health in it, the boss's animation and position, and the cloaks in the
/// four receptacles.
/// </summary>
public class BossJobTests
{
    static List<HostRunner.Trace> Run(string keys)
    {
        var lines = HostRunner.Run(Host.BossArena.Name, HostRunner.Keys(keys), "--trace", "5");
        var traces = HostRunner.Traces(lines).Where(t => t.fields.ContainsKey("phase") && t.fields["phase"] != "-").ToList();
        Assert.NotEmpty(traces);
        return traces;
    }

    static int Health(HostRunner.Trace t) => int.Parse(t.fields["health"]);

    [Fact]
    public void TheFightIsPlayedThroughItsThreePhasesToTheNextScene()
    {
        var lines = HostRunner.Run(Host.BossArena.Name, HostRunner.Keys("boss.keys"), "--trace", "10");
        var all = HostRunner.Traces(lines);
        var traces = all.Where(t => t.fields.ContainsKey("phase") && t.fields["phase"] != "-").ToList();

        // The flight toward the receptacle's centre puts the cloak in: 1 becomes 2.
        Assert.Contains(traces, t => t.fields["recs"] == "2111");
        // Four hits a phase, in order, with no step back: a death in phase 2 would refill its health.
        var steps = new List<(string, int)>();
        foreach (var t in traces)
            if (steps.Count == 0 || steps[^1] != (t.fields["phase"], Health(t)))
                steps.Add((t.fields["phase"], Health(t)));
        Assert.Equal(new[] { ("0", 4), ("0", 3), ("0", 2), ("0", 1), ("1", 4), ("1", 3), ("1", 2), ("1", 1),
            ("2", 4), ("2", 3), ("2", 2), ("2", 1), ("2", 0), ("3", 0), ("3", -1) }, steps);
        // Turned lobs hit the boss in phases 0 and 1; in phase 2 the cloaks hit it on its slams.
        foreach (var step in steps.Skip(1).Take(8))
            Assert.StartsWith("Hit(", traces.First(t => (t.fields["phase"], Health(t)) == step).fields["boss"]);
        Assert.DoesNotContain(traces, t => t.fields["phase"] == "2" && t.killed == "True");
        // The final hit: the boss dies where it slammed, on Receptacle1, and the next scene loads.
        Assert.StartsWith("Die(-528,", traces.First(t => t.fields["phase"] == "3").fields["boss"]);
        Assert.Equal("Forest_0_Grove", all[^1].scene);
    }

    [Fact]
    public void DeathRestartsAtTheFightsCheckpointWithTheBossReset()
    {
        var traces = Run("boss-death.keys");

        int death = traces.FindIndex(t => t.killed == "True");
        int back = traces.FindIndex(death, t => t.killed == "False");
        Assert.True(death > 0 && back > death);
        Assert.Equal((-624, -288), (traces[back].x, traces[back].y));
        // The rotation starts again from its first attack, the lob, with the boss at its start.
        int lob = traces.FindIndex(back, t => t.fields["boss"].StartsWith("LobA"));
        Assert.True(lob > back);
        Assert.Equal("LobA(0,96)", traces[lob].fields["boss"]);
        Assert.Equal("4", traces[lob].fields["health"]);
    }
}

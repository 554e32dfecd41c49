using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The boss fight's jobs through the host's arena King_1_Bossfight and its keys scripts
/// (host/keys/boss.keys, boss-death.keys, boss-burn.keys). The trace's phase, health, boss, recs and
/// lit fields are the fight's phase, the boss's health in it, the boss's animation and position, the
/// cloaks in the four receptacles, and the floor zone's lit lines of all its lines.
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
        // The burns (phase 0, health 2 and 1) and the arrows that strike the floor in phase 1 light
        // all its lines, while the bird keeps off it.
        var lit = traces.Where(t => !t.fields["lit"].StartsWith("0/")).ToList();
        Assert.Contains(lit, t => (t.fields["phase"], Health(t)) == ("0", 2) && t.fields["boss"].StartsWith("Burn"));
        Assert.Contains(lit, t => (t.fields["phase"], Health(t)) == ("0", 1) && t.fields["boss"].StartsWith("Burn"));
        Assert.Contains(lit, t => t.fields["phase"] == "1");
        Assert.All(lit, t => Assert.Equal(("5/5", "False"), (t.fields["lit"], t.killed)));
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

    [Fact]
    public void TheBurnKillsTheBirdOnTheLitFloorAndItComesBackWithTheZoneOut()
    {
        var traces = Run("boss-burn.keys");

        int death = traces.FindIndex(t => t.killed == "True");
        Assert.True(death > 0);
        Assert.Equal(("0", 2, "5/5"), (traces[death].fields["phase"], Health(traces[death]), traces[death].fields["lit"]));
        Assert.StartsWith("Burn", traces[death].fields["boss"]);
        int back = traces.FindIndex(death, t => t.killed == "False");
        Assert.True(back > death);
        Assert.Equal((-624, -288), (traces[back].x, traces[back].y));
        Assert.Equal(("0/5", "Idle(0,96)", 2), (traces[back].fields["lit"], traces[back].fields["boss"], Health(traces[back])));
        // The rotation starts again from the burn's windup.
        Assert.Contains(traces.Skip(back), t => t.fields["boss"] == "BurnA(0,96)");
    }
}

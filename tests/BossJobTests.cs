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
    public void CloaksPutInReceptacle1TurnTheLobsBackAndEachHitCounts()
    {
        var traces = Run("boss.keys");

        // The flight toward the receptacle's centre puts the cloak in: 1 becomes 2.
        Assert.Contains(traces, t => t.fields["recs"] == "2111");
        // Each turned lob spends a cloak and takes one health: 4, 3, 2, 1 in the first phase; the
        // fourth hit begins the second at 4, and a lob turned in the second takes it to 3. From
        // health 1 on the bird dodges the arrow and hides from the orbs: no death there.
        var steps = traces.Select(t => (t.fields["phase"], Health(t))).Distinct().ToList();
        Assert.Equal(new[] { ("0", 4), ("0", 3), ("0", 2), ("0", 1), ("1", 4), ("1", 3) }, steps);
        Assert.DoesNotContain(traces, t => (t.fields["phase"] != "0" || Health(t) == 1) && t.killed == "True");
        foreach (var step in steps.Skip(1))
            Assert.StartsWith("Hit(", traces.First(t => (t.fields["phase"], Health(t)) == step).fields["boss"]);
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

using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The bird's jobs through the host's movement level and its keys scripts (host/keys/movement.keys,
/// death.keys): running and jumping, climbing a wall by wall-jumps, cloak flight, death and respawn
/// at the checkpoint lit last, and the camera following it into a camera zone. The ground is at
/// y = 0, so the bird stands at y = 32; the wall rises at x = 1056 to a ledge at y = 640.
/// </summary>
public class PlayerJobTests
{
    const double Eps = 1e-3;

    static List<HostRunner.Trace> Run(string keys)
    {
        var traces = HostRunner.Traces(HostRunner.Run(Host.MovementLevel.Name, HostRunner.Keys(keys), "--trace", "1"));
        Assert.NotEmpty(traces);
        return traces.Where(t => t.hasPlayer).ToList();
    }

    static bool On(HostRunner.Trace t, string surface) => t.grounded == "True" && t.fields["surface"] == surface;

    [Fact]
    public void BirdJumpsAndLandsAndClimbsAWallByWallJumps()
    {
        var traces = Run("movement.keys");

        // The jump in place: off the ground going up, onto the low ceiling for a while, and back down.
        int start = traces.FindIndex(t => On(t, "Ground"));
        int takeOff = traces.FindIndex(start, t => t.grounded == "False" && t.vy > 0);
        int landing = traces.FindIndex(takeOff, t => On(t, "Ground"));
        Assert.True(start >= 0 && takeOff > start && landing > takeOff);
        Assert.InRange(traces.Skip(takeOff).Take(landing - takeOff).Max(t => t.y), 150, 200);
        Assert.Equal(32, traces[landing].y, Eps);
        Assert.Contains(traces.Skip(takeOff).Take(landing - takeOff), t => On(t, "Ceiling"));

        // Clinging to the wall at rest, each time higher, with wall-jumps between; then up on the ledge.
        var clings = traces.Where(t => On(t, "Right") && t.vx == 0 && t.vy == 0).Select(t => t.y).Distinct().ToList();
        Assert.True(clings.Count >= 4, string.Join(", ", clings));
        for (int i = 1; i < clings.Count; i++)
            Assert.True(clings[i] > clings[i - 1] + 100, string.Join(", ", clings));
        Assert.Contains(traces, t => t.grounded == "False" && t.vx < 0 && t.vy > 0 && t.x < 1048);
        Assert.True(On(traces.Last(), "Ground") && Math.Abs(traces.Last().y - 672) < Eps && traces.Last().x > 1056);

        // The dash along the ground on the way.
        Assert.Contains(traces, t => On(t, "Ground") && t.vx == 20 && t.fields["anim"] == "DashG");
    }

    [Fact]
    public void CloakCarriesTheBirdUpAndOverThePit()
    {
        var traces = Run("movement.keys");

        var flight = traces.SkipWhile(t => t.fields["cloaking"] != "True").TakeWhile(t => t.fields["cloaking"] == "True").ToList();
        Assert.NotEmpty(flight);
        Assert.All(flight, t => Assert.Equal("False", t.grounded));
        Assert.All(flight.Skip(20), t => Assert.InRange(Math.Sqrt(t.vx * t.vx + t.vy * t.vy), 12, 14.5));
        Assert.True(flight.Last().y - flight.First().y > 100);
        Assert.True(flight.First().x < 320 && flight.Last().x > 320);

        // It comes down past the pit, alive.
        var after = traces.Skip(traces.IndexOf(flight.Last()) + 1).First(t => t.grounded == "True");
        Assert.True(after.x > 576 && after.y == 32 && after.killed == "False");
    }

    [Fact]
    public void BirdDyingInThePitComesBackAtTheCheckpointLitLast()
    {
        var traces = Run("death.keys");

        // Each death: killed for a while, then back alive at the checkpoint's spawn, the camera with it.
        var respawns = new List<HostRunner.Trace>();
        for (int i = 1; i < traces.Count; i++)
            if (traces[i - 1].killed == "True" && traces[i].killed == "False")
                respawns.Add(traces[i]);
        Assert.Equal(2, respawns.Count);
        Assert.True(traces.First(t => t.killed == "True").y < 0);

        Assert.Equal("A", respawns[0].fields["checkpoint"]);
        Assert.Equal((-128.0, 32.0), (respawns[0].x, respawns[0].y));
        Assert.Equal("B", respawns[1].fields["checkpoint"]);
        Assert.Equal((768.0, 32.0), (respawns[1].x, respawns[1].y));
        Assert.All(respawns, t => Assert.Equal((t.x, t.y), HostRunner.Pair(t.fields["cam"])));

        // Between the deaths it went back through checkpoint A, which B had closed.
        int second = traces.IndexOf(respawns[0]);
        Assert.Contains(traces.Skip(second), t => t.fields["checkpoint"] == "B" && t.x > -160 && t.x < -96 && t.y < 128);
    }

    [Fact]
    public void CameraFollowsTheBirdAndTheZoneOnTheLedgeHoldsIt()
    {
        var traces = Run("movement.keys");

        // Running along the ground the camera stays near the bird.
        var running = traces.Where(t => On(t, "Ground") && t.x > -400 && t.x < 200).ToList();
        Assert.NotEmpty(running);
        Assert.All(running, t => Assert.InRange(HostRunner.Pair(t.fields["cam"]).x - t.x, -150, 150));

        // In the zone (x 1056..1600, y 640..1280) it moves off the bird onto the zone's centre.
        var end = traces.Last();
        var cam = HostRunner.Pair(end.fields["cam"]);
        Assert.True(end.y > 640 && end.x < 1300);
        Assert.InRange(cam.x, 1290, 1340);
        Assert.InRange(cam.y, 920, 970);
    }
}

using System;
using System.Linq;
using Xunit;

/// <summary>
/// The geometry job through the host's level and host/keys/geometry.keys: the bird comes to rest
/// on the ground, under the ceiling and against the walls of the room, runs along the slope, and
/// never passes through a surface. The bird (16 x 64) stands on the ground at y = -64.
/// </summary>
public class LevelGeometryJobTests
{
    const double Eps = 1e-3;

    // The lowest centre height the bird can have at x: on the ground, or with its lower right
    // corner on the slope from (128,-96) up to the wall at (320,0).
    static double Floor(double x) => Math.Max(-64, -64 + (x - 120) / 2);

    static bool Resting(HostRunner.Trace t, string surface) =>
        t.grounded == "True" && t.fields["surface"] == surface && t.vx == 0 && t.vy == 0;

    [Fact]
    public void BirdRestsAgainstGroundWallsAndCeilingAndRunsAlongTheSlope()
    {
        var lines = HostRunner.Run(Host.TestLevel.Name, HostRunner.Keys("geometry.keys"), "--trace", "1");
        // Only the level's first frame logs an error (LevelInfoDisplay.Awake, the game's own path).
        Assert.True(lines.Count(l => l.StartsWith("Error:")) <= 1, string.Join("\n", lines.Where(l => l.StartsWith("Error:"))));
        var traces = HostRunner.Traces(lines).Where(t => t.hasPlayer).ToList();
        Assert.NotEmpty(traces);
        foreach (var t in traces)
        {
            Assert.InRange(t.x, -312 - Eps, 312 + Eps);
            Assert.InRange(t.y, Floor(t.x) - Eps, 64 + Eps);
        }

        Assert.Contains(traces, t => Resting(t, "Ground") && Math.Abs(t.y + 64) < Eps);
        Assert.Contains(traces, t => Resting(t, "Ceiling") && Math.Abs(t.y - 64) < Eps);
        Assert.Contains(traces, t => Resting(t, "Right") && Math.Abs(t.x - 312) < Eps);
        Assert.Contains(traces, t => Resting(t, "Left") && Math.Abs(t.x + 312) < Eps);
        Assert.Contains(traces, t => t.grounded == "True" && t.x > 130 && t.x < 300 && Math.Abs(t.y - Floor(t.x)) < Eps && t.vx > 0 && t.vy > 0);
    }
}

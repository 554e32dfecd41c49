using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The geometry job through the host's level: the arrow keys move the body (PhysicsObject's default
/// movement) and the collision code stops it against the ground, the walls and the ceiling of the
/// room, and carries it up the slope, never through a surface.
/// </summary>
public class LevelGeometryJobTests
{
    const double Eps = 1e-3;

    // Each stretch of frames: the keys held and where the body rests at its end (null: not checked).
    static readonly (int frames, string keys, double? x, double? y)[] Moves = {
        (10, "", null, null),
        (20, "DownArrow", 0, -64),        // onto the ground
        (60, "RightArrow", 312, null),    // along the ground, up the slope, against the wall
        (40, "UpArrow", 312, 128),        // up the wall, against the ceiling
        (80, "LeftArrow", -312, 128),     // along the ceiling, against the left wall
        (40, "DownArrow", -312, -64),     // down the left wall onto the ground
        (9, "RightArrow", null, null),
        (30, "UpArrow", null, 128),       // against the ceiling in the open
    };

    // The lowest centre height the body can have at x: on the ground, or with its lower right
    // corner on the slope from (128,-96) up to the wall at (320,0).
    static double Floor(double x) => Math.Max(-64, -64 + (x - 120) / 2);

    [Fact]
    public void BodyRestsAgainstGroundWallsAndCeilingAndNeverPassesThrough()
    {
        string script = Path.GetTempFileName();
        File.WriteAllLines(script, Moves.Select(m => m.frames + " " + m.keys));
        var traces = HostRunner.Traces(HostRunner.Run(Host.TestLevel.Name, script, "--trace", "1"));
        File.Delete(script);

        var played = traces.Where(t => t.hasPlayer).ToList();
        Assert.NotEmpty(played);
        foreach (var t in played)
        {
            Assert.InRange(t.x, -312 - Eps, 312 + Eps);
            Assert.InRange(t.y, Floor(t.x) - Eps, 128 + Eps);
        }

        int end = 0;
        foreach (var move in Moves)
        {
            end += move.frames;
            var t = traces.Single(r => r.frame == end);
            if (move.x.HasValue || move.y.HasValue)
            {
                Assert.True(t.vx == 0 && t.vy == 0, $"frame {end}: still moving ({t.vx},{t.vy}) at ({t.x},{t.y})");
                Assert.Equal("True", t.grounded);
            }
            if (move.x.HasValue)
                Assert.Equal(move.x.Value, t.x, Eps);
            if (move.y.HasValue)
                Assert.Equal(move.y.Value, t.y, Eps);
        }
        // The last move stopped in the open, away from both walls.
        Assert.InRange(traces.Single(r => r.frame == end).x, -300, 300);

        // On the way right the body climbs the slope, resting on it and moving along it.
        Assert.Contains(played, t => t.x > 130 && t.x < 300 && Math.Abs(t.y - Floor(t.x)) < Eps && t.vx > 0 && t.vy > 0);
    }
}

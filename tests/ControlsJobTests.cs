using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The controls through the host, in Kingdom_Test_Movement as the README shows: rebinding Jump in
/// the pause menu (host/keys/rebind.keys, rebind-escape.keys), choosing a control scheme
/// (scheme.keys), and a gamepad plugged, swapped and played with (gamepad-prompts.keys,
/// gamepad.keys). A second start with the same data folder reads Controls.dat back.
/// </summary>
public class ControlsJobTests
{
    static List<HostRunner.Trace> Run(string data, string keys)
    {
        return HostRunner.Traces(HostRunner.RunIn(data, Host.MovementLevel.Name, HostRunner.Keys(keys), "--trace", "1")).Where(t => t.hasPlayer).ToList();
    }

    /// <summary>The last trace of a new start with the data folder, from the title into the level.</summary>
    static HostRunner.Trace Restart(string data)
    {
        return HostRunner.Traces(HostRunner.RunIn(data, Host.MovementLevel.Name, HostRunner.Keys("title.keys"), "--trace", "10")).Last();
    }

    /// <summary>The values a field takes in turn, repeats dropped.</summary>
    static List<string> Changes(IEnumerable<HostRunner.Trace> traces, string field)
    {
        var values = new List<string>();
        foreach (HostRunner.Trace t in traces)
            if (values.Count == 0 || values.Last() != t.fields[field])
                values.Add(t.fields[field]);
        return values;
    }

    static void InFreshData(Action<string> job)
    {
        string data = Path.Combine(Path.GetTempPath(), "controls-" + Guid.NewGuid().ToString("N"));
        try
        {
            job(data);
        }
        finally
        {
            if (Directory.Exists(data))
                Directory.Delete(data, true);
        }
    }

    [Fact]
    public void JumpReboundToAJumpsWithANotZAndStaysSoAfterARestart()
    {
        InFreshData(data =>
        {
            List<HostRunner.Trace> traces = Run(data, "rebind.keys");
            Assert.Equal(new[] { "Z", "A" }, Changes(traces, "jump"));
            int rebound = traces.FindIndex(t => t.fields["jump"] == "A");
            Assert.Equal("True", traces[rebound].paused);
            Assert.Equal("custom", traces[rebound].fields["scheme"]);

            // Back in the game, A jumps the bird up to the ceiling; once down, Z leaves it standing.
            List<HostRunner.Trace> played = traces.Skip(rebound).SkipWhile(t => t.paused == "True").ToList();
            int peak = played.FindIndex(t => t.y > 150);
            Assert.True(peak >= 0);
            List<HostRunner.Trace> landed = played.Skip(peak).SkipWhile(t => t.y > 32).ToList();
            Assert.True(landed.Count > 60);
            Assert.All(landed, t => Assert.Equal(32, t.y, 3));

            Assert.True(File.Exists(Path.Combine(data, "Controls.dat")));
            HostRunner.Trace again = Restart(data);
            Assert.Equal("A", again.fields["jump"]);
            Assert.Equal("custom", again.fields["scheme"]);
        });

        // Escape is refused: Jump is left unbound, the pause menu stays open, and Z jumps no more.
        InFreshData(data =>
        {
            List<HostRunner.Trace> traces = Run(data, "rebind-escape.keys");
            Assert.Equal(new[] { "Z", "-" }, Changes(traces, "jump"));
            int refused = traces.FindIndex(t => t.fields["jump"] == "-");
            Assert.All(traces.Skip(refused).Take(15), t => Assert.Equal("True", t.paused));
            Assert.Equal("False", traces.Last().paused);
            Assert.All(traces.Skip(refused), t => Assert.Equal(32, t.y, 3));
        });
    }

    [Fact]
    public void ToggledKeyboardSchemeKeepsTheCloakOnBetweenTapsAndStaysChosenAfterARestart()
    {
        InFreshData(data =>
        {
            List<HostRunner.Trace> traces = Run(data, "scheme.keys");
            // Left three times from "keyboard: default", each step in force at once.
            Assert.Equal(new[] { "keyboard: default", "custom", "gamepad: toggles", "keyboard: toggles" }, Changes(traces, "scheme"));

            // A tap of 3 frames on X turns the cloak on for the flight; the next tap turns it off.
            Assert.Equal(new[] { "False", "True", "False" }, Changes(traces, "cloaking"));
            Assert.InRange(traces.Count(t => t.fields["cloaking"] == "True"), 30, 36);
            Assert.True(traces.Max(t => t.y) > 150);

            Assert.Equal("keyboard: toggles", Restart(data).fields["scheme"]);
        });
    }

    [Fact]
    public void PluggedGamepadsSwitchControlsAndPromptsAndTheXboxPadPlays()
    {
        InFreshData(data =>
        {
            List<HostRunner.Trace> traces = Run(data, "gamepad-prompts.keys");
            Assert.Equal(new[] { "Keyboard", "XBox", "PS4", "Keyboard" }, Changes(traces, "device"));
            Assert.Equal(new[] { "Keyboard", "Xbox", "OtherController", "Keyboard" }, Changes(traces, "prompts"));
            // The pad's Jump button under its own name: A on Xbox, X (the cross) on PS4.
            Assert.Equal(new[] { "Z", "A", "X", "Z" }, Changes(traces, "jump"));
        });

        InFreshData(data =>
        {
            List<HostRunner.Trace> traces = Run(data, "gamepad.keys");
            Assert.All(traces, t => Assert.Equal("XBox", t.fields["device"]));
            Assert.Contains(traces, t => t.grounded == "True" && t.vx == 8);
            Assert.True(traces.Max(t => t.y) > 150);
            Assert.Contains(traces, t => t.fields["cloaking"] == "True");
            Assert.True(traces.Last().x > 0);
        });
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

/// <summary>
/// The cutscene, the ending choice, the credits and the thanks screen through the host, with the
/// keys scripts the README shows.
/// </summary>
public class EndingJobTests
{
    static readonly string[] Actions = { "StandIn", "HideBird", "MoveToQuill", "StandInOff", "ShowBird" };

    [Fact]
    public void TriggerStartsTheCutsceneWhoseActionsRunInOrderAndGiveTheBirdBackOnceUnlessRepeatable()
    {
        List<string> lines = HostRunner.Run(Host.CutsceneLevel.Name, HostRunner.Keys("cutscene.keys"), "--trace", "1");
        List<string> log = lines.Where(l => l.StartsWith("Log: Cutscene")).ToList();

        // Again, Once, then Again once more: Once let the bird pass the second time.
        Assert.Equal(new[] { "Again", "Once", "Again" }, log.Where(l => l.Contains(" started by ")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)));
        List<string> expected = Actions.Select(a => "Log: Cutscene action " + a + " done after 0.00 s").Append("Log: Cutscene Cutscene ended").ToList();
        for (int i = 0; i < 3; i++)
            Assert.Equal(expected, log.Skip(i * 7 + 1).Take(6));
        Assert.DoesNotContain(lines, l => l.StartsWith("Error: NotImplementedException"));

        List<HostRunner.Trace> traces = HostRunner.Traces(lines);
        List<HostRunner.Trace> running = traces.Where(t => t.fields["cutscene"] == "True").ToList();
        // The bird stands on each trigger when its cutscene starts, hidden while the stand-in plays,
        // and is moved onto the actor.
        Assert.Equal(new[] { -256.0, 256, -256 }, running.Where((t, i) => i == 0 || running[i - 1].frame != t.frame - 1).Select(t => t.x));
        Assert.Contains(running, t => t.fields["bird"] == "hidden" && t.fields["standin"] == "shown");
        Assert.Contains(running, t => t.x == 1024 && t.y == 33);
        // Afterwards the bird shows, the stand-in does not, and the bird runs again from the actor.
        HostRunner.Trace after = traces.First(t => t.frame == running.Last().frame + 1);
        Assert.Equal(("False", "shown", "hidden"), (after.fields["cutscene"], after.fields["bird"], after.fields["standin"]));
        Assert.True(traces.Where(t => t.frame > running[running.Count / 2].frame && t.fields["cutscene"] == "False").Min(t => t.x) < 900);
    }

    [Theory]
    [InlineData("ending-peace.keys", "ENDING_CHOICE_PEACE", "Completed+,Default")]
    [InlineData("ending-freedom.keys", "ENDING_CHOICE_FREEDOM", "Default,Completed+")]
    public void HoldingInteractOnASideChoosesItsEndingItsAchievementAndMovesOnToTheCredits(string keys, string achievement, string emblems)
    {
        List<string> lines = HostRunner.Run(Host.Ending.Name, HostRunner.Keys(keys), "--trace", "1");
        List<HostRunner.Trace> traces = HostRunner.Traces(lines);

        Assert.Equal(new[] { "Log: Achievement: " + achievement }, lines.Where(l => l.StartsWith("Log: Achievement: ")));
        Assert.Contains("Log: Leave Ending through ToCredits for Credits", lines);
        Assert.Equal(Host.Ending.Credits, traces.Last().scene);
        // The chosen side's emblem completes and bursts while Interact is held; before, it was ready.
        List<string> shown = traces.Where(t => t.scene == Host.Ending.Name).Select(t => t.fields["emblems"]).Distinct().ToList();
        Assert.Contains("Special,Special", shown);
        Assert.Contains(emblems, shown);
        Assert.Contains(emblems.Replace("Completed+", "Ready").Replace("Default", "Special"), shown);
        Assert.Equal(achievement.EndsWith("PEACE"), lines.Contains("Log: Setting player start"));
        Assert.DoesNotContain(lines, l => l.StartsWith("Error: NotImplementedException"));
    }

    /// <summary>The frames the thanks screen showed until the title came back, with the run's lines.</summary>
    static (int frames, List<string> lines) Thanks(string keys)
    {
        List<string> lines = HostRunner.Run(Host.Ending.Credits, HostRunner.Keys(keys), "--trace", "1");
        List<HostRunner.Trace> traces = HostRunner.Traces(lines);
        int thanks = traces.FindIndex(t => t.scene == Host.Title.Thanks);
        int menu = traces.FindIndex(Math.Max(thanks, 0), t => t.scene == Host.Title.Menu);
        Assert.True(thanks > 0 && menu > thanks);
        Assert.DoesNotContain(lines, l => l.StartsWith("Error: "));
        return (traces[menu].frame - traces[thanks].frame, lines);
    }

    [Fact]
    public void DownScrollsTheCreditsOnToBackWhereConfirmSkipsToTheThanksScreenWhichReturnsToTheMenuAfterTenSeconds()
    {
        (int frames, List<string> lines) = Thanks("credits.keys");

        // Down steps the selected scrollbar from its top to its bottom a tenth at a time, then moves on to Back.
        List<HostRunner.Trace> credits = HostRunner.Traces(lines).Where(t => t.scene == Host.Ending.Credits).ToList();
        Assert.Equal(Enumerable.Range(0, 11).Select(i => ((10 - i) / 10.0).ToString(CultureInfo.InvariantCulture)), credits.Select(t => t.fields["scroll"]).Distinct());
        Assert.Equal(new[] { "Scrollbar", "Back" }, credits.Select(t => t.sel).Distinct());
        Assert.All(credits.SkipWhile(t => t.sel != "Back"), t => Assert.Equal("0", t.fields["scroll"]));
        Assert.Contains("Log: Leave Credits through ToThanks for ThanksForPlaying", lines);
        // Ten seconds of game time at the time scale 0.8, 60 frames a second, then the fade.
        Assert.InRange(frames, 750, 800);
    }

    [Fact]
    public void KeyOnTheThanksScreenReturnsToTheMenu()
    {
        Assert.InRange(Thanks("thanks.keys").frames, 180, 240);
    }
}

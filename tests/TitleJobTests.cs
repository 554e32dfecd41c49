using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The title and the run through the host: host/keys/title.keys starts the game from GDCMenu,
/// video.keys waits for the attract video and stops it with a key, levelselect.keys picks a level
/// with F9, and timer.keys times a run of Kingdom_Test_Run from the title to ThanksForPlaying with
/// its music, a pause that ducks it, and the thanks screen's fade-out.
/// </summary>
public class TitleJobTests : IClassFixture<TitleJobTests.TimedRun>
{
    /// <summary>The timed run, once for the class, with its data folder.</summary>
    public class TimedRun : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "timer-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Lines;

        public TimedRun()
        {
            Lines = HostRunner.RunIn(Data, Host.Title.Run, HostRunner.Keys("timer.keys"), "--trace", "1");
        }

        public void Dispose()
        {
            Directory.Delete(Data, true);
        }
    }

    readonly TimedRun run;

    public TitleJobTests(TimedRun run)
    {
        this.run = run;
    }

    /// <summary>The volume of a channel in a trace's audio field; NaN where it does not play.</summary>
    static double Volume(HostRunner.Trace t, string channel)
    {
        string entry = t.fields["audio"].Split('|').FirstOrDefault(a => a.StartsWith(channel + ":"));
        return entry == null ? double.NaN : double.Parse(entry.Substring(entry.IndexOf('@') + 1), CultureInfo.InvariantCulture);
    }

    [Fact]
    public void AKeyOnTheTitleStartsTheLevelTreesFirstScene()
    {
        List<string> lines = HostRunner.Run(Host.Title.Menu, HostRunner.Keys("title.keys"), "--trace", "1");
        List<HostRunner.Trace> traces = HostRunner.Traces(lines);

        // The title waits with its music and its version number (Application.version) until the key
        // (frame 31), then fades out into the hub.
        Assert.All(traces.Take(30), t => Assert.Equal(("GDCMenu", "1.0"), (t.scene, t.fields["version"])));
        Assert.Equal(1, Volume(traces[29], "MenuMusic"));
        Assert.Equal(Host.Hub.Grove, traces.Last().scene);
        Assert.Equal(-512, traces.Last().x);
        Assert.DoesNotContain(lines, l => l.StartsWith("Error"));
    }

    [Fact]
    public void TheAttractVideoFadesInAfterTheIdleTimeAndAKeyStopsIt()
    {
        List<HostRunner.Trace> traces = HostRunner.Traces(HostRunner.Run(Host.Title.Menu, HostRunner.Keys("video.keys"), "--trace", "1"));
        string[] video(HostRunner.Trace t) => t.fields["video"].Split(':');
        double alpha(HostRunner.Trace t) => double.Parse(video(t)[2], CultureInfo.InvariantCulture);

        // 600 fixed steps of 0.02 at the time scale 0.8: 900 frames.
        int first = traces.FindIndex(t => video(t)[0] == "playing" && alpha(t) > 0);
        Assert.InRange(traces[first].frame, 895, 905);
        // While it fades in, the menu music fades out as much.
        Assert.All(traces.Skip(first).Take(100), t => Assert.Equal(1 - alpha(t), Volume(t, "MenuMusic"), 2));
        // The key (frame 1061) stops it at once and the music is back.
        HostRunner.Trace stopped = traces.First(t => t.frame == 1063);
        Assert.Equal("stopped", video(stopped)[0]);
        Assert.Equal(0, alpha(stopped));
        Assert.Equal(1, Volume(stopped, "MenuMusic"));
        // Idle again, it plays to its end (4 seconds) and fades out, the music back in.
        HostRunner.Trace end = traces.First(t => t.frame > 1063 && video(t)[0] == "stopped" && video(t)[1] == "4");
        Assert.True(alpha(end) > 0.9);
        Assert.Equal(0, alpha(traces.Last()));
        Assert.Equal(1, Volume(traces.Last(), "MenuMusic"));
    }

    [Fact]
    public void TheLevelSelectKeysPickALevelOfTheTitle()
    {
        // Twice F9: the third of the title's levels (GDCMenu's own, Forest_0_Grove, then the test levels).
        Assert.Equal(Host.MovementLevel.Name, HostRunner.Traces(HostRunner.Run(Host.Title.Menu, HostRunner.Keys("levelselect.keys"), "--trace", "10")).Last().scene);
    }

    [Fact]
    public void ARunFromTheTitleToTheThanksScreenIsTimedAndItsTimeSavedAsBestAndPrevious()
    {
        string time = run.Lines.Single(l => l.StartsWith("Log: You got time ")).Substring(18);
        Assert.Equal(new[] { time, time }, File.ReadAllLines(Path.Combine(run.Data, "times.txt")));
        // The thanks screen shows the best and previous times kept before (none yet) and this run's;
        // W, back on the title, logs the kept ones.
        string shown = TimerReader.TimeToString(float.Parse(time, CultureInfo.InvariantCulture));
        Assert.Contains(HostRunner.Traces(run.Lines), t => t.scene == "ThanksForPlaying" && t.fields["times"] == "00:00.000|00:00.000|" + shown);
        Assert.Contains("Log: Top time: " + shown, run.Lines);
        Assert.Equal("GDCMenu", HostRunner.Traces(run.Lines).Last().scene);
    }

    [Fact]
    public void TheLevelMusicFadesInOnItsChannelThePauseDucksItAndTheThanksScreenFadesItOut()
    {
        List<HostRunner.Trace> traces = HostRunner.Traces(run.Lines);
        List<HostRunner.Trace> level = traces.Where(t => t.scene == Host.Title.Run).ToList();
        List<HostRunner.Trace> thanks = traces.Where(t => t.scene == "ThanksForPlaying").ToList();

        // The chime once, and the music faded in from 0 over 2 seconds, then held.
        Assert.Contains(level.Take(30), t => t.fields["audio"].Contains("OneShot:Chime@1"));
        Assert.True(Volume(level[0], "Music") < 0.1);
        Assert.Equal(1, Volume(level[150], "Music"));
        // The pause ducks the music through the mixer to -30 and the resume brings it back.
        Assert.Contains(level, t => t.paused == "True" && t.fields["mixer"] == "-30");
        Assert.Equal("0", level.Last().fields["mixer"]);
        // The thanks screen fades every sound out over 5 seconds and stops it.
        Assert.True(Volume(thanks[60], "Music") < Volume(thanks[0], "Music"));
        Assert.True(double.IsNaN(Volume(thanks.Last(), "Music")));
    }
}

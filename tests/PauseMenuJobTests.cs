/*
 * Runs the host on a scene with a keys script from host/keys, traced every frame, and asserts on
 * the per-frame trace fields: pause state, menu page, selected button, joined texts, HUD, audio,
 * step size, save and language. Tests that need their own settings or saves run through
 * HostRunner.RunIn on a fresh folder from Data() and delete it in finally. The settings and reset
 * tests run twice on the same folder, so the second run sees only what the first one saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValviRio.KingsBird.Save;
using Xunit;

/// <summary>
/// The pause menu, the HUD, the options and the language through the host, with the keys scripts
/// of host/keys (README): each button's action, the settings kept in Settings.dat for the next
/// start, and the texts in the chosen language.
/// </summary>
public class PauseMenuJobTests
{
    /// <summary>
    /// Only builds a unique folder name under the temp path; the tests that use it delete it
    /// recursively in finally, so no two runs share Settings.dat or save files.
    /// </summary>
    static string Data() => Path.Combine(Path.GetTempPath(), "pause-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Fails the test on these two error kinds before parsing, then keeps every trace, including
    /// frames without the bird; the reset test needs those to see the scene being reloaded.
    /// </summary>
    static List<HostRunner.Trace> Traces(List<string> lines)
    {
        Assert.DoesNotContain(lines, l => l.StartsWith("Error: NotImplementedException") || l.StartsWith("Error: MissingMethodException"));
        return HostRunner.Traces(lines);
    }

    /// <summary>
    /// Runs with no data folder, so none of the settings or saves written by the other tests reach
    /// these runs.
    /// </summary>
    static List<HostRunner.Trace> Run(string scene, string keys)
    {
        return Traces(HostRunner.Run(scene, HostRunner.Keys(keys), "--trace", "1"));
    }

    static string F(HostRunner.Trace t, string field) => t.fields[field];

    [Fact]
    public void PauseStopsTheBirdAndItsClockAndResumeOnTheMainPagePlaysOn()
    {
        List<HostRunner.Trace> traces = Run(Host.FlowLevels.Canopy, "pause.keys");
        // The bird's x on every paused frame must equal its x on the first paused frame, so the
        // bird does not move for as long as the menu is open.
        List<HostRunner.Trace> paused = traces.Where(t => t.paused == "True").ToList();

        Assert.True(paused.Count > 50);
        Assert.All(paused, t => Assert.Equal(paused[0].x, t.x));
        Assert.All(paused, t => Assert.Equal("Main", F(t, "menu")));
        // The level's info: its clock stopped, its birds and totem, its name.
        Assert.All(paused, t => Assert.Matches(@"^\d\d:\d\d:\d\d\d\|0/4\|Canopy\|0/1$", F(t, "texts")));
        Assert.Equal("Resume", paused[0].sel);
        // The last trace has the menu closed ("-") and the bird more than 100 units past where it
        // paused, so Resume hands control back.
        HostRunner.Trace after = traces.Last();
        Assert.Equal("False", after.paused);
        Assert.Equal("-", F(after, "menu"));
        Assert.True(after.x > paused[0].x + 100);
    }

    /// <summary>
    /// endX is compared exactly with the last trace's x, so each script must end with the bird
    /// standing still at that point.
    /// </summary>
    [Theory]
    [InlineData("checkpoint.keys", Host.MovementLevel.Name, Host.MovementLevel.Name, -128)]   // back at checkpoint A
    [InlineData("restart.keys", Host.FlowLevels.Canopy, Host.FlowLevels.Canopy, -512)]       // the level again from its start
    [InlineData("skip.keys", Host.FlowLevels.Canopy, Host.Hub.Grove, -128)]                  // through the exit to the hub's Canopy door
    [InlineData("hub.keys", Host.Management.Name, Host.Hub.Grove, -128)]                     // to the hub of the save, at the Canopy door
    public void EachButtonOfTheMainPageRunsItsAction(string keys, string scene, string endScene, double endX)
    {
        List<string> lines = HostRunner.Run(scene, HostRunner.Keys(keys), "--trace", "1");
        List<HostRunner.Trace> traces = Traces(lines);
        HostRunner.Trace end = traces.Last();

        Assert.Equal(endScene, end.scene);
        Assert.Equal(endX, end.x);
        Assert.Equal("False", end.paused);
        if (keys == "restart.keys")
        {
            // Asked first: No keeps the level as it is, Yes starts it from zero.
            List<HostRunner.Trace> asked = traces.Where(t => F(t, "menu") == "Confirm").ToList();
            Assert.Contains("|Restart Level|Are you sure you want to restart this level from the beginning", F(asked[0], "texts"));
            Assert.Contains(asked, t => t.sel == "No");
            // The first Main-page frame after the last confirm frame with No selected must keep
            // the x the bird had when the dialog first showed, so No changes nothing.
            HostRunner.Trace back = traces.First(t => t.frame > asked.Last(a => a.sel == "No").frame && F(t, "menu") == "Main");
            Assert.Equal(asked[0].x, back.x);
        }
        if (keys == "skip.keys")
            Assert.Contains("Log: Totem collected: Totem", lines);
    }

    [Fact]
    public void ResetProgressAsksFirstAndYesStartsTheGameFromANewSaveKeptForTheNextStart()
    {
        string data = Data();
        try
        {
            List<HostRunner.Trace> traces = Traces(HostRunner.RunIn(data, Host.Management.Name, HostRunner.Keys("reset.keys"), "--trace", "1"));
            // The dialog's frame still reports Save_0; the first frame reporting Save_1 marks the
            // moment Yes made the new save.
            HostRunner.Trace asked = traces.First(t => F(t, "texts") == "Reset Game Progress|Are you sure you want to reset your current progress?");
            Assert.Equal("Save_0", F(asked, "save"));
            // Yes: a new save beside the first, and the level tree's start loaded again from it.
            HostRunner.Trace reset = traces.First(t => F(t, "save") == "Save_1");
            Assert.True(File.Exists(Path.Combine(data, "Save_1.sav")));
            // A frame without the bird after the switch shows the scene was unloaded before the
            // level tree's start came back, and the last bird frame puts it at the hub start, x =
            // -512.
            Assert.Contains(traces, t => t.frame > reset.frame && !t.hasPlayer);
            HostRunner.Trace last = traces.Last(t => t.hasPlayer);
            Assert.Equal((Host.Hub.Grove, -512.0), (last.scene, last.x));

            // A second run from the title in the same folder ends on Save_1, so the new save is
            // the one picked on the next start.
            List<HostRunner.Trace> next = Traces(HostRunner.RunIn(data, Host.Management.Name, HostRunner.Keys("title.keys"), "--trace", "1"));
            Assert.Equal("Save_1", F(next.Last(), "save"));
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void QuitAsksFirstAndYesEndsTheRun()
    {
        List<HostRunner.Trace> traces = Run(Host.FlowLevels.Canopy, "quit.keys");
        List<HostRunner.Trace> asked = traces.Where(t => F(t, "menu") == "Confirm").ToList();

        Assert.EndsWith("|Quit Game|Are you sure you want to Quit? You will lose all unsaved progress.", F(asked[0], "texts"));
        // No: back on the main page, still playing; Yes: the run stops before the script's end.
        Assert.Contains(traces, t => t.frame > asked[0].frame && F(t, "menu") == "Main");
        Assert.True(traces.Last().frame < 380);
    }

    [Fact]
    public void TheOptionsVolumesSetTheMusicChannelsAndTheOneShots()
    {
        List<HostRunner.Trace> traces = Run(Host.Title.Run, "volume.keys");

        // The music at 0.7 and the footsteps (played at 0.8) at half their volume.
        Assert.Contains("Music:LevelMusic@0.7", F(traces.Last(), "audio"));
        Assert.Contains(traces, t => t.paused == "False" && F(t, "audio").Contains("OneShot:FootStep1@0.4"));
    }

    [Fact]
    public void TheHudShowsTheClockBirdsAndTotemWhileTheBirdPlaysOnlyWhenItIsOn()
    {
        string data = Data();
        try
        {
            // With no data folder the HUD field is "-" on every frame, paused or not; only the run
            // on a folder saved with ShowHUD = true shows it.
            Assert.All(Run(Host.FlowLevels.Canopy, "pause.keys"), t => Assert.Equal("-", t.hud));

            HostRunner.SaveSettings(data, settings => { settings.ShowHUD = true; return settings; });
            List<HostRunner.Trace> traces = Traces(HostRunner.RunIn(data, Host.FlowLevels.Canopy, HostRunner.Keys("pause.keys"), "--trace", "1"));
            // Only playing frames that show the HUD count: the first has the clock with no birds
            // and no totem, and a later one has one bird of four.
            List<string> huds = traces.Where(t => t.paused == "False" && t.hud != "-").Select(t => t.hud).ToList();

            Assert.Matches(@"^\d\d:\d\d:\d\d\d\|0/4\|0/1$", huds[0]);
            Assert.Contains(huds, h => h.EndsWith("|1/4|0/1"));
            // Hidden from the frame after the pause.
            Assert.All(traces.Where(t => t.paused == "True").Skip(1), t => Assert.Equal("-", t.hud));
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void ChangedOptionsAreAppliedAtOnceSavedOnQuittingAndInForceOnTheNextStart()
    {
        string data = Data();
        try
        {
            List<HostRunner.Trace> traces = Traces(HostRunner.RunIn(data, Host.FlowLevels.Canopy, HostRunner.Keys("options.keys"), "--trace", "1"));
            // The first frame has step 0.02 and the last 0.04, so the option takes effect within
            // the same run; Settings.dat then holds FrameSkipping 1, the HUD and assist mode.
            Assert.Equal("0.02", F(traces.First(), "maxstep"));
            Assert.Equal("0.04", F(traces.Last(), "maxstep"));
            Assert.True(ISaveExtentions.LoadWithBinaryFormatterAbsolute(Path.Combine(data, "Settings.dat"), out UserSettings saved));
            Assert.Equal(1, saved.FrameSkipping);
            Assert.True(saved.ShowHUD);
            Assert.True(saved.AssistMode.AssistOn);

            // The next run has 0.04 from its very first frame and shows the HUD, so the saved
            // settings are loaded before play starts.
            List<HostRunner.Trace> next = Traces(HostRunner.RunIn(data, Host.FlowLevels.Canopy, HostRunner.Keys("pause.keys"), "--trace", "1"));
            Assert.All(next, t => Assert.Equal("0.04", F(t, "maxstep")));
            Assert.Contains(next, t => t.hud.StartsWith("00:01:"));
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void TheChosenLanguageShowsInTheOptionsTheLevelInfoAndTheDialogs()
    {
        // options.keys switches the language partway through, so the same options page appears
        // once in English and once in Spanish, with the level name and quit dialog translated
        // after the switch.
        List<HostRunner.Trace> traces = Run(Host.FlowLevels.Canopy, "options.keys");
        List<string> texts = traces.Select(t => F(t, "texts")).ToList();

        Assert.Contains("English|0|1920 x 1080|Low|The language of the game's texts.", texts);
        Assert.Contains("Español|0|1920 x 1080|Baja|El idioma de los textos del juego.", texts);
        Assert.Contains(texts, t => t.EndsWith("|Dosel|0/1"));
        Assert.Contains(texts, t => t.EndsWith("|Salir del juego|¿Seguro que quieres salir? Perderás todo el progreso no guardado."));
        Assert.Equal("Spanish", F(traces.Last(), "lang"));
    }
}

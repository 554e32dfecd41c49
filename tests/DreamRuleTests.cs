/*
 * Each test starts one dream scene through the host's own Main, then drives it frame by frame with
 * HostRunner.Frames and keys held through EngineHost, reading the controllers' private fields by
 * reflection through Host.Content.GetPrivate. Bird and the controller returned by Start are looked
 * up in whatever scene the last start left loaded, so Start must come first in each test. The
 * tests share the "Engine" collection, so xUnit runs them one after another rather than side by
 * side.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the dream jobs rest on, each in its dream scene of the host run in this process (the
/// host's own start, then frame by frame). Every dream's box is centred on the origin, 768 high
/// and 1024 wide (the forest's 1920).
/// </summary>
[Collection("Engine")]
public class DreamRuleTests
{
    static Player Bird => MasterController.GetPlayer();

    /// <summary>The dream scene, started from the title, with its own data folder.</summary>
    static T Start<T>(string scene) where T : DreamController
    {
        // A new temporary folder for each start keeps saved data from other runs out; the finally
        // deletes it even when Main's exit code fails the assertion.
        string data = Path.Combine(Path.GetTempPath(), "dream-rules-" + Guid.NewGuid().ToString("N"));
        try
        {
            // Main plays title.keys for 160 frames and must return 0; the scene it reaches is then
            // searched for the controller of type T.
            Assert.Equal(0, Host.Program.Main(new[] { scene, HostRunner.Keys("title.keys"), "--frames", "160", "--data", data }));
        }
        finally
        {
            Directory.Delete(data, true);
        }
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// The key is held for three frames, then let go for one, so that the next press reads as a new
    /// press.
    /// </summary>
    static void Press(KeyCode key)
    {
        EngineHost.SetHeldKeys(new[] { key });
        HostRunner.Frames(3);
        EngineHost.SetHeldKeys(new KeyCode[0]);
        HostRunner.Frames(1);
    }

    [Fact]
    public void CageRingShrinksFromStageSevenByThreePointOneAStepAndHoldsTheBirdInside()
    {
        CageDreamController cage = Start<CageDreamController>(Host.Dreams.Cage);
        // Turning the StageAnimation component off leaves the stage to the values set by hand
        // below.
        cage.GetComponent<Host.Dreams.StageAnimation>().enabled = false;
        GameObject ring = cage.transform.Find("AntiTransform/CageRing").gameObject;

        cage.Stage = 6;
        HostRunner.Frames(30);
        Assert.Equal(2500.0, (double)Host.Content.GetPrivate(cage, "cageRadius"));
        Assert.False(ring.activeSelf);

        cage.Stage = 7;
        HostRunner.Frames(3);
        // The radius is read only after three frames at stage 7, so the 30 frames measured from
        // here cover whole steps of the shrink.
        double radius = (double)Host.Content.GetPrivate(cage, "cageRadius");
        HostRunner.Frames(30);
        // 30 frames are 20 fixed steps.
        Assert.Equal(radius - 20 * 3.1, (double)Host.Content.GetPrivate(cage, "cageRadius"), 6);
        Assert.True(ring.activeSelf);
        // The ring's scale follows the radius: at a radius of 2400, 2400 * 650 / 1600 + 16 = 991.
        Assert.Equal((float)(radius - 20 * 3.1) * 650f / 1600f + 16, ring.transform.localScale.x, 2);

        // Smaller than the bird's distance, the ring pulls the bird in from the air.
        while ((double)Host.Content.GetPrivate(cage, "cageRadius") > 200)
            HostRunner.Frames(1);
        // At a distance of 300 and moving outward at 5, the bird starts outside a ring of at most
        // 200.
        Bird.Teleport(new Coord(300, 0), new Coord(5, 0));
        HostRunner.Frames(2);
        // Held on the ring as it was before the step's shrink.
        Assert.InRange(((Coord)Bird.Position).Length, 0, (double)Host.Content.GetPrivate(cage, "cageRadius") + 3.1 + 1e-6);
    }

    [Fact]
    public void ForestWrapsTheBirdAcrossItsSidesAndKeepsTheCopiesAThirdOfTheWidthAway()
    {
        ForestDreamController forest = Start<ForestDreamController>(Host.Dreams.Forest);

        // Moving right at 10 from 955, the bird crosses the side at 960 and is wrapped near the
        // left side at -960.
        Bird.Teleport(new Coord(955, 0), new Coord(10, 0));
        HostRunner.Frames(2);
        double x = Bird.Position.x;
        Assert.InRange(x, -960, -900);
        HostRunner.Frames(1);
        x = Bird.Position.x;
        // QuillCopy0 and QuillCopy1 are read one frame after the wrap, against the bird's position
        // from that same frame.
        float right = GameObject.Find("QuillCopy0").transform.position.x, left = GameObject.Find("QuillCopy1").transform.position.x;
        // A third of 1920 to either side, wrapped into the box: -940 + 640 and -940 - 640 + 1920.
        Assert.Equal(x + 640, right, 0);
        Assert.Equal(x - 640 + 1920, left, 0);
    }

    [Fact]
    public void WaterSpotsLieOnAFourByFourGridAndAppearWhereTheBirdTouchesThem()
    {
        WaterDreamController water = Start<WaterDreamController>(Host.Dreams.Water);
        Transform spots = water.transform.Find("AntiTransform");

        // (point, the spot it touches: column + 4 * row from the top left, or -1 between spots)
        foreach (var (x, y, spot) in new[] { (-384, 288, 0), (-128, 96, 5), (384, -288, 15), (128, 96, 6), (0, 0, -1), (-256, 192, -1) })
        {
            // Every spot is hidden before each point, so only the spot touched there can show.
            for (int i = 0; i < 16; i++)
                spots.GetChild(i).gameObject.SetActive(false);
            Bird.Teleport(new Coord(x, y), Coord.Zero);
            HostRunner.Frames(2);
            int[] shown = Enumerable.Range(0, 16).Where(i => spots.GetChild(i).gameObject.activeSelf).ToArray();
            // The spots are 256 apart across and 192 apart down, starting at (-384, 288): (-128,
            // 96) is column 1, row 1, spot 5, and (-256, 192) falls between spots.
            Assert.Equal(spot < 0 ? new int[0] : new[] { spot }, shown);
        }
    }

    [Fact]
    public void ACaughtCopyIsNoLongerHeldInTheBoxAndFallsOut()
    {
        FlyingDreamController flying = Start<FlyingDreamController>(Host.Dreams.Flying);
        object[] copies = ((IEnumerable)Host.Content.GetPrivate(flying, "copies")).Cast<object>().ToArray();
        // Each copy's position is read through its public Position property, looked up by
        // reflection.
        Func<object, Coord> position = c => (Coord)c.GetType().GetProperty("Position").GetValue(c);

        // Teleporting onto the first copy catches it within one frame.
        Bird.Teleport(position(copies[0]), Coord.Zero);
        HostRunner.Frames(1);
        Assert.True((bool)Host.Content.GetPrivate(copies[0], "stolen"));
        double lowest = 0;
        for (int i = 0; i < 300; i++)
        {
            HostRunner.Frames(1);
            // Only copies not yet caught count, and lowest starts at 0, so only a fall below the
            // origin lowers it; -384 is the floor of a box 768 high centred on the origin.
            lowest = Math.Min(lowest, copies.Skip(1).Where(c => !(bool)Host.Content.GetPrivate(c, "stolen")).Min(c => position(c).y));
        }
        Assert.True(position(copies[0]).y < -384, "the caught copy leaves the box: " + position(copies[0]));
        Assert.True(lowest >= -384, "the others stay in it: " + lowest);
    }

    [Fact]
    public void FinaleMovesOnOnlyOnDownThenUpThenDownEachAfterItsWait()
    {
        FinaleDreamController finale = Start<FinaleDreamController>(Host.Dreams.Finale);
        SpriteRenderer down = finale.transform.Find("AntiTransform/TutorialKB/Down").GetComponent<SpriteRenderer>();
        SpriteRenderer up = finale.transform.Find("AntiTransform/TutorialKB/Up").GetComponent<SpriteRenderer>();

        // Before the wait of 200 steps, Down does nothing.
        Press(KeyCode.DownArrow);
        Assert.Equal(0, finale.phase);
        // After 330 frames the 200-step wait has passed: the Down prompt shows and the Up prompt
        // is still hidden.
        HostRunner.Frames(330);
        Assert.True(down.color.a > 0);
        Assert.Equal(0, up.color.a);
        // Up pressed out of turn leaves the phase where it was.
        Press(KeyCode.UpArrow);
        Assert.Equal(0, finale.phase);
        Press(KeyCode.DownArrow);
        Assert.Equal(1, finale.phase);

        HostRunner.Frames(630);
        // After this longer wait Down is now out of turn and is ignored, while Up, now shown,
        // moves the phase on.
        Press(KeyCode.DownArrow);
        Assert.Equal(1, finale.phase);
        Assert.True(up.color.a > 0);
        Press(KeyCode.UpArrow);
        Assert.Equal(2, finale.phase);

        HostRunner.Frames(330);
        Press(KeyCode.UpArrow);
        Assert.Equal(2, finale.phase);
        Press(KeyCode.DownArrow);
        Assert.Equal(3, finale.phase);
    }
}

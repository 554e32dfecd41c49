using System.Linq;
using Xunit;

/// <summary>
/// Rules the vector tools rest on, through the host's editor mode on the geometry level, right of
/// its room: grid snapping, angle clamping with Shift held, the open-end search of the Ctrl tool
/// (OpenAddVector), and rectangle selection.
/// </summary>
public class LevelEditorRuleTests
{
    // A right click far from every vector deletes nothing and ends the tool on release.
    static readonly string[] EndTool = { "down 1 3000 3000", "up 1" };

    [Fact]
    public void ClicksSnapToTheGridAndShiftClampsToEightDirections()
    {
        var steps = EditorRun.RunEvents(new[] {
            "down 0 1003 5", "down 0 1013 67" }.Concat(EndTool).Concat(new[] {
            "keydown LeftShift 1203 5", "down 0",
            "down 0 1270 20",       // (64,16) from (1200,0): flat
            "down 0 1283 100",      // (16,96) from (1264,0): straight up
            "down 0 1344 144",      // (80,48) from (1264,96): diagonal, 64 each way
            "keyup LeftShift",
            "keydown S 1290 125", "down 0" }).ToArray());

        Assert.Equal(new[] { "(1008,0) (1008,64) Right" }, EditorRun.Drawn(steps, "down 0 1013 67"));
        Assert.Equal("AngleClampedVector", steps.Find(s => s.text == "keydown LeftShift 1203 5").tool);
        Assert.Equal(new[] { "(1008,0) (1008,64) Right", "(1200,0) (1264,0) Ground", "(1264,0) (1264,96) Right", "(1264,96) (1328,160) Ground" },
            EditorRun.Drawn(steps, "down 0 1344 144"));
        Assert.Equal("FreeAddVector", steps.Find(s => s.text == "keyup LeftShift").tool);
        // S splits the diagonal at its grid point nearest the mouse, (1296,128), one grid step open.
        Assert.Equal(new[] { "(1264,96) (1296,128) Ground", "(1312,144) (1328,160) Ground" }, EditorRun.Drawn(steps, "keydown S 1290 125", 1).Skip(3));
    }

    [Fact]
    public void CtrlJoinsTheNearestOpenEndToTheNearestOpenStart()
    {
        var steps = EditorRun.RunEvents(new[] {
            "down 0 1200 0", "down 0 1264 0" }.Concat(EndTool).Concat(new[] {
            "down 0 1328 0", "down 0 1392 0" }).Concat(EndTool).Concat(new[] {
            "keydown LeftControl 1320 8", "down 0",    // nearest open end (1264,0), not the start at (1328,0)
            "down 0 1280 8",                           // nearest open start (1328,0), not the end at (1264,0)
            "keyup LeftControl" }).ToArray());

        Assert.Equal("OpenAddVector", steps.Find(s => s.text == "keydown LeftControl 1320 8").tool);
        Assert.Equal(new[] { "(1200,0) (1264,0) Ground", "(1328,0) (1392,0) Ground" }, EditorRun.Drawn(steps, "keydown LeftControl 1320 8", 1));
        // The joining segment merges with both into one.
        Assert.Equal(new[] { "(1200,0) (1392,0) Ground" }, EditorRun.Drawn(steps, "down 0 1280 8"));
    }

    [Fact]
    public void RectangleSelectsWhatCrossesItFromTheCornerOfItsFirstDrag()
    {
        var steps = EditorRun.RunEvents(new[] {
            "down 0 1200 0", "down 0 1264 0", "down 0 1264 64", "down 0 1328 64" }.Concat(EndTool).Concat(new[] {
            "keydown B 1210 -10", "down 0", "drag 0",
            "drag 0 1250 10", "drag 0 1300 50", "drag 0 1340 80", "drag 0 1230 20",
            "up 0", "keyup B",
            "keydown B 1320 70", "down 0", "drag 0", "drag 0 1340 50" }).ToArray());

        int Selected(string text, int later = 0) => steps[steps.FindIndex(s => s.text == text) + later].selected;
        Assert.Equal(new[] { 1, 2, 3, 1 }, new[] { "drag 0 1250 10", "drag 0 1300 50", "drag 0 1340 80", "drag 0 1230 20" }.Select(t => Selected(t)));
        Assert.Contains("(1200,0) (1264,0) Ground selected", EditorRun.Drawn(steps, "drag 0 1230 20"));
        // A new press of B starts a new rectangle: only the last segment crosses it.
        Assert.Equal(new[] { "(1200,0) (1264,0) Ground", "(1264,0) (1264,64) Right", "(1264,64) (1328,64) Ground selected" }, EditorRun.Drawn(steps, "drag 0 1340 50"));
    }
}

/// <summary>The vector editor's bounds, on the geometry level started in this process.</summary>
[Collection("Engine")]
public class LevelEditorBoundsRuleTests : IClassFixture<LevelEditorBoundsRuleTests.Level>
{
    public class Level : HostRunner.Started
    {
        public Level() : base(Host.TestLevel.Name)
        {
        }
    }

    [Fact]
    public void BoundsCoverAllTheSegmentsOfTheCurrentLayer()
    {
        // The room's outlines run from (-384,-192) to (384,256).
        UnityEngine.Bounds bounds = UnityEngine.GameObject.Find("Controller").GetComponent<VectorEditor>().GetBounds();
        Assert.Equal(new UnityEngine.Bounds(new UnityEngine.Vector3(0, 32, 0), new UnityEngine.Vector3(768, 448, 0)), bounds);
    }
}

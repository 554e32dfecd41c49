using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the visual effects rest on, in the host's Kingdom_Test_Visuals run in this process:
/// which way a trigger pair's blend runs as the bird leaves it, what a checkpoint's ramp restores,
/// how the edge decorations are laid and how the flow layer simulates. Trigger A (64 wide) stands at x = 256, the zone from there to B at x = 768.
/// </summary>
[Collection("Engine")]
public class VisualEffectsRuleTests : IClassFixture<VisualEffectsRuleTests.Level>
{
    public class Level : HostRunner.Started
    {
        public Level() : base(Host.VisualsLevel.Name)
        {
        }
    }

    static ColorChangeManager Manager => ColorChangeManager.instance;

    static Color Main => LayerManager.Manager.PlayerLayer.Main;

    static void AssertMain(int ramp)
    {
        Color expected = Host.VisualsLevel.Ramps[ramp][0], main = Main;
        Assert.True(Math.Abs(expected.r - main.r) + Math.Abs(expected.g - main.g) + Math.Abs(expected.b - main.b) < 1e-4, "main colour " + main);
    }

    static void Move(float x, int frames)
    {
        MasterController.GetPlayer().Teleport(new Coord(x, 32), Coord.Zero);
        HostRunner.Frames(frames);
    }

    /// <summary>The bird before the triggers, the world on ramp 1, no blend started.</summary>
    static void Reset()
    {
        Move(-100, 5);
        LayerManager.Manager.currentRamp = 2;
        Manager.ActivateWithTimer(1, 100);
        HostRunner.Frames(10);
        Manager.Restart();
        AssertMain(0);
    }

    [Theory]
    [InlineData(new float[] { 236, 150 }, 0)]            // back out through the start trigger: the blend runs back
    [InlineData(new float[] { 256, 512, 768, 900 }, 1)]  // through the zone and out past the end trigger: it completes
    public void LeavingATriggerPairOutsideItsZoneFinishesTheBlendTowardTheSideLeft(float[] path, int ramp)
    {
        Reset();
        foreach (float x in path[..^1])
            Move(x, 5);
        Assert.True(Manager.activated);
        Move(path[^1], 240);
        Assert.False(Manager.activated);
        Assert.Equal(2, LayerManager.Manager.currentRamp);
        AssertMain(ramp);
    }

    [Theory]
    [InlineData(2, 2, 1)]   // a timed blend to the checkpoint's ramp
    [InlineData(3, 1, 0)]   // a ramp past the level's ramps: nothing
    [InlineData(0, 1, 0)]   // replay the last trigger blend, and none has run: nothing
    public void ACheckpointReloadBlendsToItsRampWhereTheLevelHasIt(int checkpointRamp, int currentRamp, int ramp)
    {
        Reset();
        LayerManager.Manager.currentRamp = 1;
        Manager.OverrideCheckpointRamp(checkpointRamp);
        Manager.LoadCheckpoint();
        HostRunner.Frames(10);
        Assert.Equal(currentRamp, LayerManager.Manager.currentRamp);
        AssertMain(ramp);
    }

    [Fact]
    public void EdgeDecorationsFillTheirEdgeEndToEndInPiecesOf128And64And16()
    {
        // The top of the ground, x = -704 to 1152 (1856 long): 14 large pieces and one medium one.
        Transform ground = GameObject.Find("LayerManager/PlayerLayer/Polygons/Ground").transform;
        var pieces = new System.Collections.Generic.List<Transform>();
        foreach (Transform child in ground)
            if (child.gameObject.tag == VectorAssets.TAG)
                pieces.Add(child);
        Assert.Equal(14, pieces.FindAll(p => p.name == "vectorLarge_Leaves").Count);
        Assert.Single(pieces.FindAll(p => p.name == "vectorMedium_Leaves"));
        Assert.Equal(15, pieces.Count);
        pieces.Sort((a, b) => a.position.x.CompareTo(b.position.x));
        float x = -704;
        foreach (Transform piece in pieces)
        {
            Assert.Equal(x, piece.position.x, 0.01f);
            Assert.Equal("path" + (piece.name == "vectorLarge_Leaves" ? 128 : 64) + "_Leaves", piece.GetComponent<SpriteRenderer>().sprite.name);
            x += piece.name == "vectorLarge_Leaves" ? 128 : 64;
        }
    }

    [Fact]
    public void EdgeDecorationsPickAmongAllTheSpritesOfASize()
    {
        // A second large sprite for the theme, and an edge of twenty large pieces.
        var large = VectorAssets.vectorSprites[VectorAssets.themes.IndexOf("Leaves")][2];
        large.Add(new Sprite { name = "path128_Leaves2" });
        Polygon polygon = new GameObject("Decorated").AddComponent<Polygon>();
        polygon.vectors = new System.Collections.Generic.List<Vector>();
        try
        {
            VectorAssets.currentTheme = "Leaves";
            VectorAssets.AddVectorAssets(polygon.gameObject, new Vector.VectorManager().Add(0, 2000, 2560, 2000));
            Assert.Equal(new[] { "path128_Leaves", "path128_Leaves2" },
                polygon.GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite.name).Distinct().OrderBy(n => n));
        }
        finally
        {
            VectorAssets.currentTheme = VectorAssets.NO_THEME;
            large.RemoveAt(1);
            UnityEngine.Object.Destroy(polygon.gameObject);
        }
    }

    [Fact]
    public void SweepingMaterialsSwapsTheCopiesPastARendererWithoutAMaterial()
    {
        GameObject root = new GameObject("Swept");
        new GameObject("Bare", typeof(SpriteRenderer)).transform.SetParent(root.transform);
        SpriteRenderer used = new GameObject("Used", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        used.transform.SetParent(root.transform);
        Material source = new Material((Shader)null) { name = "Swept" }, copy = source;
        used.sharedMaterial = source;
        MaterialInstantiator.InstantiateMaterial(new GameObject("Elsewhere").transform, ref copy);

        root.SweepMaterials();
        Assert.Same(copy, used.sharedMaterial);
        used.sharedMaterial = source;
        root.transform.SweepMaterials();
        Assert.Same(copy, used.sharedMaterial);
        UnityEngine.Object.Destroy(root);
    }

    [Fact]
    public void ResettingLayerPositionsPassesAChildWithoutPolygonsOrArt()
    {
        GameObject loose = new GameObject("Loose");
        loose.transform.SetParent(LayerManager.Manager.transform);
        try
        {
            LayerManager.Manager.ResetLayerPositions();
        }
        finally
        {
            UnityEngine.Object.DestroyImmediate(loose);
        }
    }

    [Fact]
    public void AFlowLayerSimulatesEverySkipCountFramesAtItsQualitysSizeUntilCleared()
    {
        FlowShaderProcessor flow = GameObject.Find("FlowLayer").GetComponent<FlowShaderProcessor>();
        float quality = FlowShaderProcessor.AllQuality;
        try
        {
            // A new quality starts over at the camera's size divided by it.
            int before = flow.steps;
            FlowShaderProcessor.AllQuality = 4;
            HostRunner.Frames(2);
            Assert.Equal((480, 270), (flow.field.width, flow.field.height));
            Assert.True(flow.steps <= 2 && before > 2);

            flow.skipCount = 3;
            before = flow.steps;
            HostRunner.Frames(9);
            Assert.Equal(before + 3, flow.steps);

            FlowShaderProcessor.ClearAllFlowLayers();
            Assert.Equal(0, flow.steps);
            Assert.Null(flow.field);
        }
        finally
        {
            FlowShaderProcessor.AllQuality = quality;
            flow.skipCount = 0;
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the death and respawn job rests on, in the host's movement level run in this process
/// (the host's own start, then frame by frame): which checkpoint the bird keeps, the Reset key, and
/// ClearOnLoadCheckpoint objects going on a reload or restart. Checkpoint A (priority 0) spawns
/// the bird at (-128, 32), B (priority 1) at (768, 32); the start point drops it at (-512, 64).
/// </summary>
[Collection("Engine")]
public class PlayerRuleTests : IClassFixture<PlayerRuleTests.Level>
{
    /// <summary>The level, started once from the title and played so the bird stands at its start.</summary>
    public class Level : HostRunner.Started
    {
        public Level() : base(Host.MovementLevel.Name)
        {
        }
    }

    static readonly Coord SpawnA = new Coord(-128, 32), SpawnB = new Coord(768, 32);

    static Player Bird => MasterController.GetPlayer();

    /// <summary>Every checkpoint open and unlit, the bird at the start with none.</summary>
    static void Restart()
    {
        Checkpoint.FullResetCheckpoints(Bird);
        HostRunner.Frames(3);
    }

    static void Touch(string checkpoint)
    {
        Bird.Teleport(checkpoint == "A" ? SpawnA : SpawnB, Coord.Zero);
        HostRunner.Frames(3);
    }

    static void AssertAt(Coord expected)
    {
        Assert.Equal(expected.x, Bird.Position.x, 3);
        Assert.Equal(expected.y, Bird.Position.y, 3);
    }

    [Theory]
    [InlineData("A", null, "A")]
    [InlineData("A", "B", "B")]     // a higher priority replaces a lower one
    [InlineData("B", "A", "B")]     // and closes it: touching it again changes nothing
    public void BirdKeepsTheCheckpointOfHighestPriorityLitAndComesBackThere(string first, string second, string kept)
    {
        Restart();
        Touch(first);
        if (second != null)
            Touch(second);
        Assert.Equal(kept, Bird.Checkpoint.name);

        Bird.Teleport(new Coord(448, -100));    // in the pit
        HostRunner.Frames(3);
        Assert.True(Bird.Killed);
        HostRunner.Frames(100);
        Assert.False(Bird.Killed);
        AssertAt(kept == "A" ? SpawnA : SpawnB);
    }

    [Theory]
    [InlineData("B", true, 768)]        // back at the checkpoint at once
    [InlineData("B", false, 1000)]      // not while the checkpoint reset is taken away
    [InlineData(null, true, -512)]      // without a checkpoint the level starts again, at its start
    public void ResetKeyReloadsTheCheckpointOrRestartsTheLevel(string checkpoint, bool available, double x)
    {
        Restart();
        if (checkpoint != null)
            Touch(checkpoint);
        Bird.Teleport(new Coord(1000, 32), Coord.Zero);
        HostRunner.Frames(30);
        Bird.CheckpointResetAvailable = available;
        int frames = Bird.framesInLevel;

        // The pause menu's "restart from checkpoint" forces the key down.
        MasterController.GetInput().SetForcible(InputManager.Key.Reset, true);
        HostRunner.Frames(6);

        Assert.Equal(x, Bird.Position.x, 3);
        Assert.False(MasterController.GetInput().IsPressed(InputManager.Key.Reset));
        Assert.Equal(checkpoint, Bird.Checkpoint != null ? Bird.Checkpoint.name : null);
        if (checkpoint == null)
            Assert.True(Bird.framesInLevel < frames);
    }

    [Theory]
    [InlineData("load", true)]
    [InlineData("restart", true)]
    [InlineData("save", false)]
    public void ClearOnLoadCheckpointObjectsGoWhenACheckpointIsLoadedOrTheLevelRestarts(string what, bool cleared)
    {
        Restart();
        ClearOnLoadCheckpoint debris = new GameObject("Debris").AddComponent<ClearOnLoadCheckpoint>();
        Assert.Contains(debris, MasterController.GetObjects().GetObjects<ClearOnLoadCheckpoint>());

        switch (what)
        {
            case "load":
                Checkpoint.LoadCheckpoints(Bird);
                break;
            case "restart":
                Checkpoint.FullResetCheckpoints(Bird);
                break;
            case "save":
                Touch("A");
                break;
        }
        HostRunner.Frames(1);

        Assert.Equal(cleared, debris == null);
        Assert.Equal(!cleared, MasterController.GetObjects().GetObjects<ClearOnLoadCheckpoint>().Contains(debris));
    }

    class PauseCounter : GameplayObject
    {
        public int pauses, unpauses;

        protected override void OnPause() => pauses++;

        protected override void OnUnpause() => unpauses++;
    }

    [Fact]
    public void EveryGameplayObjectIsToldOfAPauseAndItsEnd()
    {
        PauseCounter[] counters = { new GameObject("A").AddComponent<PauseCounter>(), new GameObject("B").AddComponent<PauseCounter>() };
        try
        {
            GameplayObject.paused = true;
            HostRunner.Frames(1);
            GameplayObject.paused = false;
            HostRunner.Frames(1);
            Assert.All(counters, c => Assert.Equal((1, 1), (c.pauses, c.unpauses)));
        }
        finally
        {
            GameplayObject.paused = false;
            foreach (PauseCounter c in counters)
                UnityEngine.Object.DestroyImmediate(c.gameObject);
        }
    }

    [Fact]
    public void ACameraZoneBlendsWithTheNeighbourWhoseJoiningAreaHoldsThePoint()
    {
        // Boxes of 192 round, far above the level: one, one to its right and one above it.
        GameObject zones = new GameObject("Joined");
        CameraZone Zone(string name, float x, float y) => Host.Content.Box<CameraZone>(Host.Content.Child(zones, name), x, y, 192, 192);
        CameraZone main = Zone("Main", 0, 2000), right = Zone("Right", 384, 2000), up = Zone("Up", 0, 2400);
        try
        {
            main.Set(StitchableBox.Side.Right, right);
            main.Set(StitchableBox.Side.Up, up);
            // Halfway across the joining area above, 2096 .. 2304.
            object[] args = { new Coord(0, 2200), null };
            double what = (double)typeof(CameraZone).GetMethod("Lerp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, args);
            Assert.Same(up, args[1]);
            Assert.Equal(0.5, what, 6);
        }
        finally
        {
            UnityEngine.Object.DestroyImmediate(zones);
        }
    }

    [Fact]
    public void ASpiritBirdFlyingFastLeftShowsItsForwardClip()
    {
        GameObject spirit = new GameObject("Spirit");
        Collectibird bird = Host.Content.Box<Collectibird>(spirit, 0, 2000, 32, 32);
        Host.Content.Child(spirit, "Sprite").AddComponent<SpriteRenderer>();
        SpiritBirdAnimator animator = spirit.transform.Find("Sprite").gameObject.AddComponent<SpiritBirdAnimator>();
        try
        {
            HostRunner.Frames(2);
            // 500 right of its place and a little below: back at a heading of about 178 degrees.
            bird.transform.position = new Vector3(500, 1980, 0);
            HostRunner.Frames(3);
            Assert.Equal(SpiritBirdAnimator.Anims.Forward, animator.CurrentAnim);
        }
        finally
        {
            UnityEngine.Object.DestroyImmediate(spirit);
        }
    }
}

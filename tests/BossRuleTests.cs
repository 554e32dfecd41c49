using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the boss fight rests on, in the host's arena King_1_Bossfight run in this process:
/// a receptacle filled and emptied by the cloak's direction, the lob turned back at the boss and
/// counted as a hit, a death resetting the boss (and in the last phase the receptacles), and the
/// burn lighting the floor's zone.
/// Receptacle1..4 stand on the floor at x = -528, -176, 176, 528; the boss starts at (0, 96).
/// </summary>
[Collection("Engine")]
public class BossRuleTests : IClassFixture<BossRuleTests.Arena>
{
    /// <summary>The arena, started once from the title.</summary>
    public class Arena : HostRunner.Started
    {
        public Arena() : base(Host.BossArena.Name)
        {
        }
    }

    internal static Player Bird => MasterController.GetPlayer();

    internal static BossfightController Boss => Bird.Refs.boss;

    internal static FightReceptacle Receptacle(int n) => GameObject.Find("Receptacles/Receptacle" + n).GetComponent<FightReceptacle>();

    /// <summary>The boss at its start, between attacks, in the given phase and health; every receptacle at count.</summary>
    internal static void Set(int phase, int health, int count)
    {
        Boss.phase = phase;
        Boss.LoadCheckpoint();
        Boss.health = health;
        for (int n = 1; n <= 4; n++)
            Receptacle(n).Count = count;
        HostRunner.Frames(2);
    }

    [Theory]
    [InlineData(-260, KeyCode.RightArrow, 1, 2)]   // heading to the centre: one cloak in
    [InlineData(-260, KeyCode.RightArrow, 2, 2)]   // no more than two
    [InlineData(-100, KeyCode.RightArrow, 1, 0)]   // heading out: one cloak out
    [InlineData(-100, KeyCode.RightArrow, 0, 0)]
    [InlineData(-100, KeyCode.LeftArrow, 0, 1)]
    public void CloakFlightPutsACloakInTowardTheCentreAndTakesOneOutAway(double x, KeyCode direction, int before, int after)
    {
        Set(0, 4, 1);
        Bird.Teleport(new Coord(x, -288), Coord.Zero);
        HostRunner.Frames(3);
        Receptacle(2).Count = before;
        EngineHost.SetHeldKeys(new[] { direction, KeyCode.X });
        HostRunner.Frames(4);
        EngineHost.SetHeldKeys(new KeyCode[0]);
        HostRunner.Frames(20);
        Assert.Equal(after, Receptacle(2).Count);
        Assert.False(Bird.Killed);
    }

    [Theory]
    [InlineData(4, 0, 3)]
    [InlineData(1, 1, 4)]       // the fourth hit of a phase begins the next one
    public void LobThroughACloakedReceptacleTurnsBackAndHitsTheBoss(int health, int phase, int healthAfter)
    {
        Set(0, health, 1);
        Bird.Teleport(new Coord(-800, -288), Coord.Zero);
        LobOrb.Spawn(Bird, new Coord(176, 0), new Coord(0, -16));
        HostRunner.Frames(30);
        Assert.Equal(0, Receptacle(3).Count);
        HostRunner.Frames(60);
        Assert.Equal((phase, healthAfter), (Boss.phase, Boss.health));
        Assert.Equal(0, MasterController.GetObjects().ObjectCount<LobOrb>());

        // Without a cloak in it the lob goes through the receptacle and on into the floor.
        Set(0, 4, 0);
        LobOrb.Spawn(Bird, new Coord(176, 0), new Coord(0, -16));
        HostRunner.Frames(80);
        Assert.Equal((0, 4), (Boss.phase, Boss.health));
    }

    [Theory]
    [InlineData(0, 2, 2)]       // early on the boss only goes back to its start
    [InlineData(2, 2, 0)]       // in the last phase its health refills and the receptacles empty
    public void DeathPutsTheBossBackAndInTheLastPhaseEmptiesTheReceptacles(int phase, int health, int count)
    {
        Set(phase, health, 2);
        Boss.Position = new Coord(300, 200);
        Bird.Teleport(new Coord(0, -288), Coord.Zero);
        LobOrb.Spawn(Bird, new Coord(0, -220), new Coord(0, -16));
        HostRunner.Frames(10);
        Assert.True(Bird.Killed);
        HostRunner.Frames(100);
        Assert.False(Bird.Killed);
        Assert.Equal((0d, 96d), (Math.Round(Boss.Position.x), Math.Round(Boss.Position.y)));
        Assert.Equal(phase == 2 ? 4 : health, Boss.health);
        Assert.All(Enumerable.Range(1, 4), n => Assert.Equal(count, Receptacle(n).Count));
    }

    static void Animate(int updates)
    {
        for (int i = 0; i < updates; i++)
            Boss.animator.FrameUpdate();
    }

    [Fact]
    public void TheBigSlamHoldsTillItsEndTheArrowWindupTakesItsTimeAndTheFloorsNewStripsStay()
    {
        Set(0, 4, 1);
        BossfightAnimator animator = Boss.animator;
        // 98 windup frames in 68 updates, then held just under frame 150 ...
        animator.WindupBigSlam(68);
        Animate(300);
        Assert.Equal(BossfightAnimator.Anims.SlamBig, animator.CurrentAnim);
        Assert.InRange(animator.CurrentFrame, 148, 149);
        // ... till the end jumps to 161 and plays the rest of the 200 four times as fast.
        animator.EndBigSlam();
        Animate(7);
        Assert.NotEqual(BossfightAnimator.Anims.SlamBig, animator.CurrentAnim);

        // The arrow's 72 windup frames take the 72 updates given.
        animator.WindupArrow(72);
        Animate(71);
        Assert.Equal(BossfightAnimator.Anims.ArrowA, animator.CurrentAnim);
        Animate(1);
        Assert.Equal(BossfightAnimator.Anims.ArrowB, animator.CurrentAnim);

        // Laid again over the old ones, the floor's five strips stay.
        FightDeathZone zone = UnityEngine.Object.FindObjectOfType<FightDeathZone>();
        FightDeathZone.AllBeginAllOn(30);
        typeof(DeathZone).GetMethod("GenerateAssets", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(zone, new object[] { true });
        HostRunner.Frames(1);
        Assert.Equal(5, zone.GetComponentsInChildren<VectorAssetKey>(true).Length);
        Checkpoint.LoadCheckpoints(Bird);
    }

    static bool FloorLit => !Host.BossArena.LitLines().StartsWith("0/");

    [Theory]
    [InlineData(false)]
    [InlineData(true)]          // held in the air over the floor
    public void TheBurnLightsTheFloorForItsThirtyStepsKillingABirdOnItAndLoadCheckpointPutsItOut(bool inAir)
    {
        // At health 2 of phase 0 the rotation begins with the burn.
        Set(0, 2, 1);
        Bird.Teleport(new Coord(-260, -288), Coord.Zero);
        int frames = 0;
        for (int f = 0; f < 400 && (frames == 0 || FloorLit); f++)
        {
            if (inAir)
                Bird.Teleport(new Coord(-260, -160), Coord.Zero);
            HostRunner.Frames(1);
            if (FloorLit)
                frames++;
        }
        // 30 fixed steps of 0.02 s at the time scale of 0.8: 45 frames of 1/60 s.
        Assert.InRange(frames, 44, 46);
        Assert.Equal(!inAir, Bird.Killed);

        FightDeathZone.AllBeginAllOn(30);
        Assert.True(FloorLit);
        Checkpoint.LoadCheckpoints(Bird);
        Assert.False(FloorLit);
        Assert.False(Bird.Killed);
    }
}

/// <summary>The fight's end, in an arena of its own (the ending leaves it).</summary>
[Collection("Engine")]
public class BossEndingRuleTests : IClassFixture<BossRuleTests.Arena>
{
    static Player Bird => BossRuleTests.Bird;

    static BossfightController Boss => BossRuleTests.Boss;

    [Fact]
    public void AtItsLastHealthTheBossSitsInTheBirdsReceptacleAndTheLastCloakEndsTheFight()
    {
        BossRuleTests.Set(2, 0, 0);
        Bird.Teleport(new Coord(-260, -288), Coord.Zero);
        HostRunner.Frames(450);
        Assert.Equal((-176d, -272d), (Math.Round(Boss.Position.x), Math.Round(Boss.Position.y)));
        Assert.Equal(2, Boss.phase);
        EngineHost.SetHeldKeys(new[] { KeyCode.RightArrow, KeyCode.X });
        HostRunner.Frames(4);
        EngineHost.SetHeldKeys(new KeyCode[0]);
        HostRunner.Frames(2);
        Assert.Equal(3, Boss.phase);
        HostRunner.Frames(400);
        Assert.NotEqual(Host.BossArena.Name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}

using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules of the cutscene, the ending choice and the credits, each in its host scene run in this
/// process (the host's own start, then frame by frame).
/// </summary>
public static class EndingRuleScene
{
    /// <summary>A scene of the host, started from the title and played until the bird stands, with its data folder.</summary>
    public abstract class Scene : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "ending-rules-" + Guid.NewGuid().ToString("N"));

        protected Scene(string scene)
        {
            Assert.Equal(0, Host.Program.Main(new[] { scene, HostRunner.Keys("title.keys"), "--frames", "160", "--data", data }));
        }

        public void Dispose()
        {
            Directory.Delete(data, true);
        }
    }

    public static Player Bird => MasterController.GetPlayer();

    public static void Hold(params KeyCode[] keys)
    {
        EngineHost.SetHeldKeys(keys);
    }
}

/// <summary>
/// Kingdom_Test_Cutscene: the triggers Again (x = -256, repeatable) and Once (x = 256); the
/// cutscene's actions end with the bird on the actor at x = 1024.
/// </summary>
[Collection("Engine")]
public class CutsceneRuleTests : IClassFixture<CutsceneRuleTests.Level>
{
    public class Level : EndingRuleScene.Scene
    {
        public Level() : base(Host.CutsceneLevel.Name) {}
    }

    /// <summary>A step that runs until it is let finish.</summary>
    class HeldAction : CutsceneAction
    {
        public override void StartAction()
        {
            StartTimers();
        }

        public void Finish()
        {
            Complete();
        }
    }

    static CutsceneTrigger Trigger(string name)
    {
        return GameObject.Find("Cutscene/" + name).GetComponent<CutsceneTrigger>();
    }

    static void Enter(string trigger)
    {
        EndingRuleScene.Bird.Teleport(new Coord(Trigger(trigger).transform.position.x + 16, 32), Coord.Zero);
        HostRunner.Frames(15);
    }

    [Theory]
    [InlineData("Again", true)]
    [InlineData("Once", false)]
    public void TriggerStandsAndTurnsTheBirdAndFiresAgainOnlyWhenRepeatableAndLeft(string name, bool repeatable)
    {
        Trigger(name).ResetTrigger();

        Enter(name);
        Assert.False(CutsceneLegacy.isRunning);
        Assert.Equal(1024, EndingRuleScene.Bird.Position.x);
        Assert.Equal(Trigger(name).facingRight, EndingRuleScene.Bird.facingRight);
        // The bird has left the trigger: only a repeatable one is ready again.
        Assert.Equal(!repeatable, Trigger(name).IsTriggered());

        Enter(name);
        Assert.Equal(repeatable ? 1024 : Trigger(name).transform.position.x + 16, EndingRuleScene.Bird.Position.x);
    }

    [Fact]
    public void UnfinishedActionHoldsTheCutsceneWhileNoTriggerFiresAndARepeatableOneWaitsForTheBirdToLeave()
    {
        HeldAction held = Content(new GameObject("Held")).AddComponent<HeldAction>();
        Trigger("Again").ResetTrigger();
        Trigger("Once").ResetTrigger();
        try
        {
            Enter("Again");
            Assert.True(held.Running);
            Assert.True(CutsceneLegacy.isRunning);
            Assert.True(EndingRuleScene.Bird.Input.Locked);

            Enter("Once");
            Assert.False(Trigger("Once").IsTriggered());

            Enter("Again");
            held.Finish();
            HostRunner.Frames(3);
            Assert.False(CutsceneLegacy.isRunning);
            Assert.False(EndingRuleScene.Bird.Input.Locked);
            Assert.True(Trigger("Again").IsTriggered());

            EndingRuleScene.Bird.Teleport(new Coord(-512, 32), Coord.Zero);
            HostRunner.Frames(3);
            Assert.False(Trigger("Again").IsTriggered());
        }
        finally
        {
            UnityEngine.Object.DestroyImmediate(held.gameObject);
        }
    }

    [Fact]
    public void TheStandInShowsOnlyWhileTheBirdIsHidden()
    {
        SpriteAnimController standIn = EndingRuleScene.Bird.Refs.replacement;
        foreach (var (action, shown) in new[] { ("StandIn", true), ("StandInOff", false) })
        {
            GameObject.Find("Cutscene/" + action).GetComponent<ReplacePlayerWithActorAction>().StartAction();
            Assert.Equal((shown, !shown), (standIn.gameObject.activeSelf, EndingRuleScene.Bird.Modules.anim.Renderer.enabled));
        }
    }

    /// <summary>A new last child of the cutscene.</summary>
    static GameObject Content(GameObject child)
    {
        child.transform.SetParent(GameObject.Find("Cutscene").transform, false);
        return child;
    }
}

/// <summary>
/// Kingdom_Test_Ending: the choice's box spans x = -64 .. 960 around x = 448; its outer bands are
/// x &lt; 192 and x &gt; 704.
/// </summary>
[Collection("Engine")]
public class EndingRuleTests : IClassFixture<EndingRuleTests.Level>
{
    public class Level : EndingRuleScene.Scene
    {
        public Level() : base(Host.Ending.Name) {}
    }

    [Theory]
    [InlineData(-32, true, 0, -1, "Completed+,Default")]
    [InlineData(-32, false, 0, -1, "Ready,Special")]
    [InlineData(-32, true, 6, -1, "Ready,Special")]      // not while the bird moves
    [InlineData(300, true, 0, 0, "Special,Special")]     // the dead middle
    [InlineData(900, true, 0, 1, "Default,Completed+")]
    [InlineData(900, false, 0, 1, "Special,Ready")]
    public void SideIsChosenByStandingStillInAnOuterBandHoldingInteract(double x, bool interact, double speed, int side, string emblems)
    {
        ConclusionCutsceneController ending = UnityEngine.Object.FindObjectOfType<ConclusionCutsceneController>();
        EndingRuleScene.Bird.Teleport(new Coord(x, 32), new Coord(speed, 0));
        EndingRuleScene.Hold(interact ? new[] { KeyCode.C } : new KeyCode[0]);
        HostRunner.Frames(2);
        EndingRuleScene.Hold();

        Assert.Equal(side, ending.cutscene.GetInteger("Side"));
        Assert.Equal(emblems == "Completed+,Default", ending.cutscene.GetBool("Left"));
        Assert.Equal(emblems == "Default,Completed+", ending.cutscene.GetBool("Right"));
        Assert.Equal(emblems, string.Join(",", new[] { ending.leftEmblem, ending.rightEmblem }.Select(e =>
            (EmblemController.State)e.Anim.GetInteger("State") + (e.Anim.GetBool("Burst") ? "+" : ""))));
        HostRunner.Frames(2);
    }
}

/// <summary>Credits: the scrollbar starts at its top, 1.</summary>
[Collection("Engine")]
public class CreditsRuleTests : IClassFixture<CreditsRuleTests.Level>
{
    public class Level : EndingRuleScene.Scene
    {
        public Level() : base(Host.Ending.Credits) {}
    }

    [Fact]
    public void DownLeadsFromTheScrollbarToBackOnlyAtTheBottom()
    {
        CreditsScrollbar credits = UnityEngine.Object.FindObjectOfType<CreditsScrollbar>();
        Assert.Equal(1, credits.bar.value);
        Assert.Null(credits.bar.FindSelectableOnDown());

        credits.bar.value = 0.5f;
        Assert.Equal(Navigation.Mode.None, credits.bar.navigation.mode);
        credits.bar.value = 0;
        Assert.Equal(credits.back, credits.bar.FindSelectableOnDown());
        credits.bar.value = 0.1f;
        Assert.Null(credits.bar.FindSelectableOnDown());
    }
}

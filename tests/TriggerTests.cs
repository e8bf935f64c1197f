/*
 * Drives the shared test level to check how each trigger kind reacts when figures walk into it:
 * selecting a figure, unlocking a section with a checkpoint, showing indicator arrows and tutorial
 * panels, commanding a target, and resetting to the checkpoint or the whole level. The level is
 * built through Lvl's Level, Trigger and Obj helpers with a callback that adds the objects under
 * test. Place moves one figure and runs the engine briefly, and Width reads the section boundaries
 * to show whether a section has opened.
 */
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using UnityEngine;
using Xunit;
using static Lvl;

// A level object whose state a trigger's constraint watches.
public class Flag : TrackableBehaviour
{
    /// <summary>
    /// Writes State directly, so a test can change what a constraint sees without moving any
    /// figure.
    /// </summary>
    public void Set(int state) => State = state;
}

// Triggers and skills in the shared level (Lvl.Level), and parallax layers.
public class TriggerTests
{
    /// <summary>
    /// Returns the first character whose Weight matches; First throws if the level has none.
    /// </summary>
    private static Character Get(Weights w) => Managers.Get<ControllerManager>().Characters.Characters.First(c => c.Weight == w);

    /// <summary>
    /// Z stays at 70 for every placement, and the 0.1 s run lets triggers react to the new position
    /// before the test asserts.
    /// </summary>
    private static void Place(Weights w, float x)
    {
        Get(w).Position = new Vector3(x, 0, 70);
        EngineHost.Run(0.1f);
    }

    /// <summary>
    /// In these tests this is 2048 while only the first section is open and 4096 once section 1 is
    /// unlocked.
    /// </summary>
    private static float Width => Managers.Get<ControllerManager>().Sections.Boundaries.width;

    [Fact]
    public void AFigureEnteringATriggerSelectsTheConfiguredFigure()
    {
        // Mini starts selected; entering the Mini trigger at x 600 switches the selection to Ini
        // and records a design event naming the trigger and the figure.
        var cm = Level(l => Trigger<TriggerControllerBase>(l, 600, Weights.Mini).CharacterToSelect = Weights.Ini);
        Assert.Equal(Weights.Mini, cm.Characters.SelectedCharacter.Weight);
        Place(Weights.Mini, 600);
        Assert.Equal(Weights.Ini, cm.Characters.SelectedCharacter.Weight);
        Assert.Contains("Select Character:Trigger:Ini", GA.API.Design.Events);
    }

    [Fact]
    public void ALevelTriggerUnlocksItsSectionSetsACheckpointAndWalksTheFiguresToTheirPlaces()
    {
        // The trigger needs both Mini and Ini and sends them to +30 and -30 from its x of 600, so
        // they end at 630 and 570; Mini walks in from 480 during three seconds of engine time,
        // after which the width has doubled.
        Level(l => Trigger<LevelTriggerController>(l, 600, Weights.Mini | Weights.Ini, (Weights.Mini, 30), (Weights.Ini, -30)).SectionId = 1);
        Place(Weights.Ini, 560);
        Place(Weights.Mini, 480);
        Assert.Equal(2048, Width);
        Get(Weights.Mini).HandleMoveRequest(new Vector3(1000, 0, 70));
        EngineHost.Run(3);
        Assert.Equal(4096, Width);
        Assert.Equal(630, Get(Weights.Mini).X, 1);
        Assert.Equal(570, Get(Weights.Ini).X, 1);
        Place(Weights.Mini, 0);
        // Moving Mini away and loading the checkpoint puts it back at 630, with Ini active and Mo
        // inactive.
        Assert.True(Managers.Get<CheckpointManager>().LoadCheckpoint());
        Assert.Equal(630, Get(Weights.Mini).X, 1);
        Assert.True(Get(Weights.Ini).IsActive);
        Assert.False(Get(Weights.Mo).IsActive);
    }

    [Fact]
    public void AnIndicatorTriggerShowsItsArrowWhileAFigureIsInsideAndUnlocksWhenItIsClicked()
    {
        LevelTriggerController t = null;
        var cm = Level(l =>
        {
            t = Trigger<LevelTriggerController>(l, 600, Weights.Mini, (Weights.Mini, 0));
            t.SectionId = 1;
            t.Indicator = LevelTriggerController.Indicators.Right;
            // With DeactivateOnTrigger off, entering only shows the right arrow and leaves the
            // section closed; the arrow hides when Mini leaves and returns on re-entry. Clicking
            // it opens section 1 and, through DeactivateOnIndicator, turns the trigger off.
            t.DeactivateOnTrigger = false;
            t.DeactivateOnIndicator = true;
        });
        var right = cm.GetHudComponent<tk2dUIItem>("GoRightIndicator");
        Place(Weights.Mini, 600);
        Assert.True(right.gameObject.activeSelf);
        Assert.Equal(2048, Width);
        Place(Weights.Mini, 0);
        Assert.False(right.gameObject.activeSelf);
        Place(Weights.Mini, 600);
        right.SimulateClick();
        Assert.False(right.gameObject.activeSelf);
        Assert.Equal(4096, Width);
        Assert.False(t.IsActive);
    }

    [Fact]
    public void AResetTriggerLoadsTheCheckpoint()
    {
        int builds = 0;
        Level(l =>
        {
            builds++;
            Trigger<LevelTriggerController>(l, 600, Weights.Mini, (Weights.Mini, 30)).SectionId = 1;
            Trigger<ResetTriggerController>(l, -600, Weights.Mini);
        });
        Place(Weights.Mini, 600);
        // The extra second lets Mini finish its walk to 630 before it is moved onto the reset
        // trigger at -600.
        EngineHost.Run(1);
        Place(Weights.Mini, -600);
        // Loading the checkpoint restores the positions without running the build callback again,
        // so the count stays 1.
        Assert.Equal(630, Get(Weights.Mini).X, 1);
        Assert.False(Get(Weights.Ini).IsActive);
        Assert.Equal(1, builds);
    }

    [Fact]
    public void AResetTriggerSetToLevelReloadsTheLevel()
    {
        int builds = 0;
        Level(l =>
        {
            builds++;
            Trigger<ResetTriggerController>(l, 600, Weights.Mini).ResetTo = ResetTriggerController.Options.Level;
        });
        Place(Weights.Mini, 600);
        // Reaching a trigger set to Level runs the build callback a second time and puts Mini back
        // at -200.
        Assert.Equal(2, builds);
        Assert.Equal(-200, Get(Weights.Mini).X);
    }

    [Fact]
    public void ACommandTriggerCommandsItsTargetOnlyWhenAllItsFiguresAreIn()
    {
        Recorder target = null;
        Level(l =>
        {
            target = Obj("Alvo", l).AddComponent<Recorder>();
            Trigger<CommandTriggerController>(l, 600, Weights.Mini | Weights.Ini).TargetCommand = target.transform;
        });
        // The trigger lists Mini and Ini, so one figure inside is not enough; the command goes out
        // once when the second arrives.
        Place(Weights.Mini, 600);
        Assert.Empty(target.Got);
        Place(Weights.Ini, 600);
        Assert.Single(target.Got);
    }

    [Fact]
    public void AnAnyTriggerWaitsForOneOfItsFiguresAndForItsConstraints()
    {
        Recorder target = null;
        Flag flag = null;
        Level(l =>
        {
            target = Obj("Alvo", l).AddComponent<Recorder>();
            flag = Obj("Flag", l).AddComponent<Flag>();
            var t = Trigger<CommandTriggerController>(l, 600, Weights.Mini | Weights.Ini);
            t.ActivationType = TriggerControllerBase.TriggerType.Any;
            t.TargetCommand = target.transform;
            t.Constraints = new[] { new LevelConstraint { Target = flag.transform, State = 1 } };
        });
        // With ActivationType Any, Ini alone satisfies the figures, but the constraint still wants
        // the flag in state 1; setting it fires the command with no further movement or engine
        // run.
        Place(Weights.Ini, 600);
        Assert.Empty(target.Got);
        flag.Set(1);
        Assert.Single(target.Got);
    }

    [Fact]
    public void ATutorialTriggerShowsItsButtonWhichOpensThePanelUntilItIsClosed()
    {
        Transform button = null, panel = null;
        Level(l =>
        {
            var t = Trigger<TutorialTriggerController>(l, 600, Weights.Mini);
            t.DeactivateOnTrigger = false;
            t.Button = button = Obj("Botao", l).AddComponent<tk2dUIItem>().transform;
            t.Panel = panel = Obj("Painel", l).transform;
            Obj("BotaoFecha", panel.gameObject).AddComponent<tk2dUIItem>();
        });
        // Both start hidden; entering shows only the button, clicking it opens the panel with its
        // close button's tween enabled, and closing hides both.
        Assert.False(button.gameObject.activeSelf || panel.gameObject.activeSelf);
        Place(Weights.Mini, 600);
        Assert.True(button.gameObject.activeSelf);
        Assert.False(panel.gameObject.activeSelf);
        button.GetComponent<tk2dUIItem>().SimulateClick();
        Assert.True(panel.gameObject.activeSelf);
        Assert.True(panel.FindChild("BotaoFecha").GetComponent<tk2dUITweenItem>().enabled);
        panel.FindChild("BotaoFecha").GetComponent<tk2dUIItem>().SimulateClick();
        Assert.False(button.gameObject.activeSelf || panel.gameObject.activeSelf);
        // After the panel was closed, leaving and re-entering does not bring the button back.
        Place(Weights.Mini, 0);
        Place(Weights.Mini, 600);
        Assert.False(button.gameObject.activeSelf);
    }

    [Fact]
    public void ATutorialTriggerWithoutAButtonShowsItsPanelAndItsDeactivatingFigureTurnsItOff()
    {
        TutorialTriggerController off = null;
        Transform shown = null, kept = null;
        Level(l =>
        {
            var t = Trigger<TutorialTriggerController>(l, 600, Weights.Mini);
            t.Panel = shown = Obj("Painel", l).transform;
            Obj("BotaoFecha", shown.gameObject).AddComponent<tk2dUIItem>();
            // This trigger accepts Mini or Ini but is turned off by Ini or Mo, so Ini entering
            // deactivates it and Mini arriving afterwards no longer shows its panel.
            off = Trigger<TutorialTriggerController>(l, -600, Weights.Mini | Weights.Ini);
            off.ActivationType = TriggerControllerBase.TriggerType.Any;
            off.DeactivateOnCharacter = Weights.Ini | Weights.Mo;
            off.Panel = kept = Obj("Painel2", l).transform;
            Obj("BotaoFecha", kept.gameObject).AddComponent<tk2dUIItem>();
            shown.gameObject.SetActive(false);
            kept.gameObject.SetActive(false);
        });
        Place(Weights.Mini, 600);
        Assert.True(shown.gameObject.activeSelf);
        Place(Weights.Ini, -600);
        Assert.False(off.IsActive);
        Place(Weights.Mini, -600);
        Assert.False(kept.gameObject.activeSelf);
    }

    [Fact]
    public void TheSkillManagerEnablesAndDisablesSkillsAndTheButtonsFollow()
    {
        var cm = Level(skills: new[] { Skill.ClimbIni });
        // Each figure's skill button is the Button child under Buttons; with only ClimbIni enabled
        // at build time, Ini's button shows and Mo's does not.
        bool Shown(Weights w) => Get(w).transform.FindChild("Buttons").FindChild("Button").gameObject.activeSelf;
        Skill changed = Skill.Nothing;
        // The handler keeps the last skill reported by SkillChanged.
        cm.Skill.SkillChanged += (s, on) => changed = s;
        Assert.True(Shown(Weights.Ini));
        Assert.False(Shown(Weights.Mo));
        cm.Skill.SetEnabled(Skill.ClimbIni, false);
        Assert.Equal(Skill.ClimbIni, changed);
        Assert.False(Shown(Weights.Ini));
        cm.Skill.SetEnabled(Skill.ClimbMo, true);
        Assert.True(cm.Skill.IsEnabled(Skill.ClimbMo));
        Assert.True(Shown(Weights.Mo));
    }

    [Fact]
    public void ParallaxLayersFollowTheCameraAtTheirSpeeds()
    {
        Fresh.Start();
        Transform main = null, far = null, near = null;
        EngineHost.RegisterScene("parallax", () =>
        {
            main = Obj("MainCamera", null, 10).AddComponent<Camera>().transform;
            far = Obj("Fundo", null, 10).AddComponent<Camera>().transform;
            near = Obj("Frente", null, 10).AddComponent<Camera>().transform;
            main.gameObject.AddComponent<tk2dParallaxCamera>().layers = new[]
            {
                new tk2dParallaxLayer { camera = far.GetComponent<Camera>(), speed = 0.5f },
                new tk2dParallaxLayer { camera = near.GetComponent<Camera>(), speed = 2 },
            };
        });
        EngineHost.LoadScene("parallax");
        // This first step runs before the camera moves, so the later move is what the layers
        // follow.
        EngineHost.Step(0.02f);
        main.position = new Vector3(110, 40, 0);
        EngineHost.Step(0.02f);
        // Each layer moves by the camera's displacement times its speed: the camera's rise of 40
        // gives 20 at speed 0.5 and 80 at speed 2.
        Assert.Equal(new Vector3(60, 20, 0), far.position);
        Assert.Equal(new Vector3(210, 80, 0), near.position);
    }
}

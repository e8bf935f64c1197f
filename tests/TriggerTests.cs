using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;
using UnityEngine;
using Xunit;

// A level object whose state a trigger's constraint watches.
public class Flag : TrackableBehaviour
{
    public void Set(int state) => State = state;
}

// Triggers (jobs 2 and 8), skills (job 13) and parallax layers (job 12), in a small level built in code.
public class TriggerTests
{
    private static int builds;

    private static GameObject Obj(string name, Transform parent, float x, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, 0, parent ? 0 : 70);
        g.SetActive(active);
        return g;
    }

    private static T Add<T>(string name, Transform parent, float x) where T : Component => Obj(name, parent, x).AddComponent<T>();

    private static void Figure<T>(Transform parent, string name, float x, bool active, Weights[] group, params Func<GameObject, Component>[] buttons) where T : Character
    {
        var g = Obj(name, parent, x);
        g.tag = "Player";
        g.AddComponent<tk2dSprite>();
        g.AddComponent<tk2dSpriteAnimator>();
        var box = g.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 20, 0);
        box.size = new Vector3(40, 40, 10);
        g.AddComponent<Rigidbody>().useGravity = false;
        Obj("Offset", g.transform, 0);
        Obj("BalloonPosition", g.transform, 0);
        var p = Obj("Particulas", g.transform, 0).transform;
        Add<ParticleSystem>("Principal", p, 0);
        Obj("Seta", p, 0);
        var bs = Obj("Buttons", g.transform, 0).transform;
        foreach (var b in buttons) b(Obj("Button", bs, 0));
        var c = g.AddComponent<T>();
        c.StartActive = active;
        if (c is GroupedCharacter gc) gc.GroupInfo = group.Select(w => new UngroupInfo { Weight = w }).ToArray();
    }

    // A trigger with one activator box 100 wide at x, and a place (child named after the figure) for each figure given.
    private static T Trigger<T>(Transform level, float x, Weights targets, params (Weights who, float dx)[] places) where T : TriggerControllerBase
    {
        var t = Add<T>(typeof(T).Name, level, x);
        t.TargetCharacters = targets;
        t.Constraints = new LevelConstraint[0];
        var a = Add<TriggerActivator>("Activator", t.transform, 0).gameObject;
        var box = a.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(100, 200, 50);
        foreach (var p in places) Obj(p.who.ToString(), a.transform, p.dx);
        return t;
    }

    private static void Build(Action<Transform> level, SkillManager.SkillConfig[] skills)
    {
        builds++;
        Obj("Managers", null, 0).AddComponent<Managers>();
        var ctl = Obj("Controllers", null, 0).transform;
        var cam = Add<CameraController>("CameraController", ctl, 0).transform;
        Add<Camera>("MainCamera", cam, 0).gameObject.tag = "MainCamera";
        var hud = Add<Camera>("HudCamera", cam, 10000).transform;
        Obj("GoLeftIndicator", hud, 0, false).AddComponent<tk2dUIItem>();
        Obj("GoRightIndicator", hud, 0, false).AddComponent<tk2dUIItem>();
        var sections = Add<SectionsController>("SectionsController", ctl, 0).transform;
        for (int i = 0; i < 2; i++)
        {
            var s = Add<Section>("S" + i, sections, 2048 * i);
            s.id = i;
            s.locked = i == 1;
            s.Size = new Vector2(2048, 768);
        }
        Add<InputController>("InputController", ctl, 0);
        Add<SkillManager>("SkillManager", ctl, 0).skills = skills ?? new SkillManager.SkillConfig[0];
        var chars = Add<CharactersController>("CharactersController", ctl, 0).transform;
        Weights[] none = { };
        Figure<Mini>(chars, "Mini", 0, true, none);
        Figure<Ini>(chars, "Ini", -200, true, none, b => b.AddComponent<GroupButton>());
        Figure<GroupedCharacter>(chars, "MiniIni", 0, false, new[] { Weights.Mini, Weights.Ini });
        Figure<Mo>(chars, "Mo", -300, true, none, b => b.AddComponent<GroupButton>());
        Figure<GroupedCharacter>(chars, "MiniMo", 0, false, new[] { Weights.Mini, Weights.Mo });
        Figure<GroupedCharacter>(chars, "IniMo", 0, false, new[] { Weights.Ini, Weights.Mo });
        Figure<GroupedCharacter>(chars, "MiniIniMo", 0, false, new[] { Weights.Mini, Weights.Ini, Weights.Mo });
        Figure<FatMo>(chars, "FatMo", 0, false, none);
        level?.Invoke(Obj("Level", null, 0).transform);
    }

    private static ControllerManager Load(Action<Transform> level, params SkillManager.SkillConfig[] skills)
    {
        Fresh.Start();
        GA.API.Design.Events.Clear();
        builds = 0;
        EngineHost.RegisterScene("triggers", () => Build(level, skills.Length > 0 ? skills : null));
        EngineHost.LoadScene("triggers");
        EngineHost.Run(0.2f);
        return Managers.Get<ControllerManager>();
    }

    private static Character Get(Weights w) => Managers.Get<ControllerManager>().Characters.Characters.First(c => c.Weight == w);

    private static void Place(Weights w, float x)
    {
        Get(w).Position = new Vector3(x, 0, 70);
        EngineHost.Run(0.1f);
    }

    private static float Width => Managers.Get<ControllerManager>().Sections.Boundaries.width;

    [Fact]
    public void AFigureEnteringATriggerSelectsTheConfiguredFigure()
    {
        var cm = Load(l => Trigger<TriggerControllerBase>(l, 600, Weights.Mini).CharacterToSelect = Weights.Ini);
        Assert.Equal(Weights.Mini, cm.Characters.SelectedCharacter.Weight);
        Place(Weights.Mini, 600);
        Assert.Equal(Weights.Ini, cm.Characters.SelectedCharacter.Weight);
        Assert.Contains("Select Character:Trigger:Ini", GA.API.Design.Events);
    }

    [Fact]
    public void ALevelTriggerUnlocksItsSectionSetsACheckpointAndWalksTheFiguresToTheirPlaces()
    {
        Load(l => Trigger<LevelTriggerController>(l, 600, Weights.Mini | Weights.Ini, (Weights.Mini, 30), (Weights.Ini, -30)).SectionId = 1);
        Place(Weights.Ini, 560);
        Place(Weights.Mini, 480);
        Assert.Equal(2048, Width);
        Get(Weights.Mini).HandleMoveRequest(new Vector3(1000, 0, 70));
        EngineHost.Run(3);
        Assert.Equal(4096, Width);
        Assert.Equal(630, Get(Weights.Mini).X, 1);
        Assert.Equal(570, Get(Weights.Ini).X, 1);
        Place(Weights.Mini, 0);
        Assert.True(Managers.Get<CheckpointManager>().LoadCheckpoint());
        Assert.Equal(630, Get(Weights.Mini).X, 1);
        Assert.True(Get(Weights.Ini).IsActive);
        Assert.False(Get(Weights.Mo).IsActive);
    }

    [Fact]
    public void AnIndicatorTriggerShowsItsArrowWhileAFigureIsInsideAndUnlocksWhenItIsClicked()
    {
        LevelTriggerController t = null;
        var cm = Load(l =>
        {
            t = Trigger<LevelTriggerController>(l, 600, Weights.Mini, (Weights.Mini, 0));
            t.SectionId = 1;
            t.Indicator = LevelTriggerController.Indicators.Right;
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
        Load(l =>
        {
            Trigger<LevelTriggerController>(l, 600, Weights.Mini, (Weights.Mini, 30)).SectionId = 1;
            Trigger<ResetTriggerController>(l, -600, Weights.Mini);
        });
        Place(Weights.Mini, 600);
        EngineHost.Run(1);
        Place(Weights.Mini, -600);
        Assert.Equal(630, Get(Weights.Mini).X, 1);
        Assert.False(Get(Weights.Ini).IsActive);
        Assert.Equal(1, builds);
    }

    [Fact]
    public void AResetTriggerSetToLevelReloadsTheLevel()
    {
        Load(l => Trigger<ResetTriggerController>(l, 600, Weights.Mini).ResetTo = ResetTriggerController.Options.Level);
        Place(Weights.Mini, 600);
        Assert.Equal(2, builds);
        Assert.Equal(0, Get(Weights.Mini).X);
    }

    [Fact]
    public void ACommandTriggerCommandsItsTargetOnlyWhenAllItsFiguresAreIn()
    {
        Recorder target = null;
        Load(l =>
        {
            target = Add<Recorder>("Alvo", l, 0);
            Trigger<CommandTriggerController>(l, 600, Weights.Mini | Weights.Ini).TargetCommand = target.transform;
        });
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
        Load(l =>
        {
            target = Add<Recorder>("Alvo", l, 0);
            flag = Add<Flag>("Flag", l, 0);
            var t = Trigger<CommandTriggerController>(l, 600, Weights.Mini | Weights.Ini);
            t.ActivationType = TriggerControllerBase.TriggerType.Any;
            t.TargetCommand = target.transform;
            t.Constraints = new[] { new LevelConstraint { Target = flag.transform, State = 1 } };
        });
        Place(Weights.Ini, 600);
        Assert.Empty(target.Got);
        flag.Set(1);
        Assert.Single(target.Got);
    }

    [Fact]
    public void ATutorialTriggerShowsItsButtonWhichOpensThePanelUntilItIsClosed()
    {
        Transform button = null, panel = null;
        Load(l =>
        {
            var t = Trigger<TutorialTriggerController>(l, 600, Weights.Mini);
            t.DeactivateOnTrigger = false;
            t.Button = button = Add<tk2dUIItem>("Botao", l, 0).transform;
            t.Panel = panel = Obj("Painel", l, 0).transform;
            Add<tk2dUIItem>("BotaoFecha", panel, 0);
        });
        Assert.False(button.gameObject.activeSelf || panel.gameObject.activeSelf);
        Place(Weights.Mini, 600);
        Assert.True(button.gameObject.activeSelf);
        Assert.False(panel.gameObject.activeSelf);
        button.GetComponent<tk2dUIItem>().SimulateClick();
        Assert.True(panel.gameObject.activeSelf);
        Assert.True(panel.FindChild("BotaoFecha").GetComponent<tk2dUITweenItem>().enabled);
        panel.FindChild("BotaoFecha").GetComponent<tk2dUIItem>().SimulateClick();
        Assert.False(button.gameObject.activeSelf || panel.gameObject.activeSelf);
        Place(Weights.Mini, 0);
        Place(Weights.Mini, 600);
        Assert.False(button.gameObject.activeSelf);
    }

    [Fact]
    public void ATutorialTriggerWithoutAButtonShowsItsPanelAndItsDeactivatingFigureTurnsItOff()
    {
        TutorialTriggerController off = null;
        Transform shown = null, kept = null;
        Load(l =>
        {
            var t = Trigger<TutorialTriggerController>(l, 600, Weights.Mini);
            t.Panel = shown = Obj("Painel", l, 0, false).transform;
            Add<tk2dUIItem>("BotaoFecha", shown, 0);
            off = Trigger<TutorialTriggerController>(l, -600, Weights.Mini | Weights.Ini);
            off.ActivationType = TriggerControllerBase.TriggerType.Any;
            off.DeactivateOnCharacter = Weights.Ini;
            off.Panel = kept = Obj("Painel2", l, 0, false).transform;
            Add<tk2dUIItem>("BotaoFecha", kept, 0);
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
        var cm = Load(null, new SkillManager.SkillConfig { Skill = Skill.ClimbIni, Enabled = true });
        bool Shown(Weights w) => Get(w).transform.FindChild("Buttons").FindChild("Button").gameObject.activeSelf;
        Skill changed = Skill.Nothing;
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
        EngineHost.Reset();
        Transform main = null, far = null, near = null;
        EngineHost.RegisterScene("parallax", () =>
        {
            main = Add<Camera>("MainCamera", null, 10).transform;
            far = Add<Camera>("Fundo", null, 10).transform;
            near = Add<Camera>("Frente", null, 10).transform;
            main.gameObject.AddComponent<tk2dParallaxCamera>().layers = new[]
            {
                new tk2dParallaxLayer { camera = far.GetComponent<Camera>(), speed = 0.5f },
                new tk2dParallaxLayer { camera = near.GetComponent<Camera>(), speed = 2 },
            };
        });
        EngineHost.LoadScene("parallax");
        EngineHost.Step(0.02f);
        main.position = new Vector3(110, 40, 70);
        EngineHost.Step(0.02f);
        Assert.Equal(new Vector3(60, 20, 70), far.position);
        Assert.Equal(new Vector3(210, 80, 70), near.position);
    }
}

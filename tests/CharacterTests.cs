using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;
using Assets.Scripts.Model.Characters.CharacterStates;
using UnityEngine;
using Xunit;

public class CharacterTests
{
    private CharactersController cc;

    // Figures: feet at y 0, body on Ignore Raycast, a click trigger and skill button triggers.
    private static GameObject Obj(string name, Transform parent, Vector3 pos, int layer = 0)
    {
        var g = new GameObject(name) { layer = layer };
        g.transform.parent = parent;
        g.transform.localPosition = pos;
        return g;
    }

    private static GameObject Box(string name, Transform parent, Vector3 pos, Vector3 size, int layer = 9, string tag = "Ground", bool trigger = false)
    {
        var g = Obj(name, parent, pos, layer);
        g.tag = tag;
        var b = g.AddComponent<BoxCollider>();
        b.size = size;
        b.isTrigger = trigger;
        return g;
    }

    private T Figure<T>(string name, float x, float w, float h, bool active, params Func<GameObject, Component>[] buttons) where T : Character
    {
        var g = Obj(name, cc.transform, new Vector3(x, 0, 75), 2);
        g.tag = "Player";
        g.AddComponent<tk2dSprite>();
        g.AddComponent<tk2dSpriteAnimator>();
        var body = g.AddComponent<BoxCollider>();
        body.center = new Vector3(0, h / 2, 0);
        body.size = new Vector3(w, h, 30);
        g.AddComponent<Rigidbody>();
        Obj("Offset", g.transform, Vector3.zero);
        Obj("BalloonPosition", g.transform, new Vector3(10, h, 0));
        var p = Obj("Particulas", g.transform, Vector3.zero).transform;
        Obj("Principal", p, Vector3.zero).AddComponent<ParticleSystem>();
        Obj("Seta", p, Vector3.zero);
        Box("Click", g.transform, body.center, body.size, 8, "Untagged", true);
        var bs = Obj("Buttons", g.transform, Vector3.zero).transform;
        foreach (var b in buttons)
            b(Box("Button", bs, new Vector3(0, h + 30, -10), new Vector3(20, 20, 5), 0, "Untagged", true));
        var c = g.AddComponent<T>();
        c.StartActive = active;
        return c;
    }

    private static UngroupInfo U(Weights w, float x) => new UngroupInfo { Weight = w, Offset = new Vector3(x, 0, 0) };

    private void Group(string name, float w, float h, bool active, params UngroupInfo[] info) =>
        Figure<GroupedCharacter>(name, 0, w, h, active, b => b.AddComponent<UngroupButton>(), b => b.AddComponent<GroupButton>()).GroupInfo = info;

    // Builds the level: Managers, Controllers (SkillManager, CharactersController with the eight figures), ground from -500 to 500.
    private void Load(Weights initial = Weights.Mini, Weights active = Weights.Mini | Weights.Ini | Weights.Mo, Action<Transform> level = null, float groundRight = 500)
    {
        Fresh.Start(-1000);
        EngineHost.RegisterScene("level", () =>
        {
            new GameObject("Managers").AddComponent<Managers>();
            var controllers = new GameObject("Controllers").transform;
            var cam = Obj("CameraController", controllers, Vector3.zero);
            cam.AddComponent<CameraController>();
            Obj("MainCamera", cam.transform, new Vector3(0, 0, -100)).AddComponent<Camera>().gameObject.tag = "MainCamera";
            Obj("HudCamera", cam.transform, new Vector3(0, 5000, -100)).AddComponent<Camera>();
            Obj("SectionsController", controllers, Vector3.zero).AddComponent<SectionsController>();
            Obj("Section", controllers.Find("SectionsController"), Vector3.zero).AddComponent<Section>().Size = new Vector2(2000, 1000);
            Obj("SkillManager", controllers, Vector3.zero).AddComponent<SkillManager>().skills =
                Enum.GetValues(typeof(Skill)).Cast<Skill>().Select(s => new SkillManager.SkillConfig { Skill = s, Enabled = true }).ToArray();
            cc = Obj("CharactersController", controllers, Vector3.zero).AddComponent<CharactersController>();
            cc.InitialSelectedCharacter = initial;
            Box("Ground", null, new Vector3((groundRight - 500) / 2, -10, 95), new Vector3(groundRight + 500, 20, 50));
            bool On(Weights w) => (active & w) != 0;
            Figure<Mini>("Mini", -200, 40, 40, On(Weights.Mini), b => b.AddComponent<SwallowButton>(), b => b.AddComponent<GimmeAHandButton>());
            Figure<Ini>("Ini", -100, 50, 60, On(Weights.Ini), b => b.AddComponent<GroupButton>(), b => b.AddComponent<SwallowButton>());
            Group("MiniIni", 50, 100, false, U(Weights.Mini, -50), U(Weights.Ini, 0));
            Figure<Mo>("Mo", 100, 80, 80, On(Weights.Mo), b => b.AddComponent<GroupButton>());
            Group("MiniMo", 80, 120, false, U(Weights.Mini, -65), U(Weights.Mo, 0));
            Group("IniMo", 80, 140, false, U(Weights.Ini, -70), U(Weights.Mo, 0));
            Group("MiniIniMo", 80, 180, false, U(Weights.Mini, -65), U(Weights.Ini | Weights.Mo, 0), U(Weights.Mini | Weights.Ini, -70), U(Weights.Mo, 0));
            Figure<FatMo>("FatMo", 100, 90, 85, On(Weights.FatMo), b => b.AddComponent<SpitButton>(), b => b.AddComponent<KickButton>());
            level?.Invoke(controllers.parent);
        });
        EngineHost.LoadScene("level");
        EngineHost.Run(0.2f);
    }

    private static void Click(Vector3 world) =>
        Managers.Get<ControllerManager>().Characters.HandleClick(new Vector3(world.x + Screen.width / 2f, world.y + Screen.height / 2f, 0));
    private static void Click(Character c) => Click(c.Position + new Vector3(0, c.Height / 2, 0));
    private static void Click<T>(Character c) where T : CharacterButtonBase => Click(Btn<T>(c).transform.position);
    private T Get<T>() where T : Character => cc.Characters.OfType<T>().First();
    private Character Get(Weights w) => cc.Characters.First(c => c.Weight == w);
    private static T Btn<T>(Character c) where T : CharacterButtonBase =>
        c.transform.FindChild("Buttons").Cast<Transform>().Select(t => t.GetComponent<T>()).First(b => b != null);
    private static bool Shown<T>(Character c) where T : CharacterButtonBase => Btn<T>(c).gameObject.activeSelf;
    private static void Run(float s) => EngineHost.Run(s);

    [Fact]
    public void TheInitialFigureIsSelectedAndTheOthersShowItsSkillButtons()
    {
        Load();
        Assert.Equal(Weights.Mini, cc.SelectedCharacter.Weight);
        Assert.True(Shown<GroupButton>(Get<Ini>()) && Shown<GroupButton>(Get<Mo>()));
        Assert.True(Btn<GroupButton>(Get<Ini>()).IsEnabled);
        Assert.False(Shown<SwallowButton>(Get<Ini>()) || Shown<SwallowButton>(Get<Mini>()));
        Assert.False(Get(Weights.Mini | Weights.Ini).IsActive);
    }

    [Fact]
    public void ClickingAFigureSelectsItAndClickingTheGroundWalksIt()
    {
        Load();
        Click(Get<Mo>());
        Run(0.1f);
        Assert.Equal(Weights.Mo, cc.SelectedCharacter.Weight);
        Assert.True(Shown<SwallowButton>(Get<Mini>()) && Shown<SwallowButton>(Get<Ini>()));
        Click(new Vector3(-50, 10));
        Run(0.3f);
        Assert.Equal(typeof(CharacterWalking), Get<Mo>().CurrentStateType);
        Assert.Equal(-1, Get<Mo>().Direction);
        Run(2);
        Assert.Equal(-50, Get<Mo>().X, 3);
        Assert.Equal(typeof(CharacterStandingStill), Get<Mo>().CurrentStateType);
    }

    [Fact]
    public void AWalkStopsAtAWall()
    {
        Load(level: t => Box("Wall", t, new Vector3(-260, 50, 75), new Vector3(20, 100, 50)));
        Click(new Vector3(-400, 10));
        Run(1);
        Assert.Equal(typeof(CharacterStandingStill), Get<Mini>().CurrentStateType);
        Assert.InRange(Get<Mini>().X, -233, -227);
    }

    [Fact]
    public void AFigureWalkingOffALedgeFallsAndLands()
    {
        Load(groundRight: 0, level: t => Box("Low", t, new Vector3(200, -110, 95), new Vector3(400, 20, 50)));
        Run(0.5f);
        Click(new Vector3(100, 50));
        bool fell = false;
        for (int i = 0; i < 250; i++) { Run(0.02f); fell |= Get<Mini>().CurrentStateType == typeof(CharacterFalling); }
        Assert.True(fell);
        Assert.Equal(-100, Get<Mini>().Y, 1);
        Assert.Equal(100, Get<Mini>().X, 1);
    }

    [Fact]
    public void FallingIsPushedOnlyOverAWalk()
    {
        Load();
        var mini = Get<Mini>();
        mini.HandleFalling();
        Assert.Equal(typeof(CharacterStandingStill), mini.CurrentStateType);
        mini.HandleMoveRequest(new Vector3(-400, 0));
        mini.HandleFalling();
        Assert.Equal(typeof(CharacterFalling), mini.CurrentStateType);
        Assert.Equal(typeof(CharacterWalking), mini.StackedStateType);
        mini.HandleMoveRequest(Vector3.zero);
        Assert.Equal(typeof(CharacterFalling), mini.CurrentStateType);
    }

    private static SwitchController Lever(Transform t, float x)
    {
        var g = Box("Alavanca", t, new Vector3(x, 30, 60), new Vector3(30, 60, 10), 0, "Untagged");
        Obj("ActivatePosition", g.transform, new Vector3(0, -25, 0));
        Obj("DeactivatePosition", g.transform, new Vector3(0, -25, 0));
        Obj("ActivatedLeaverTransform", g.transform, Vector3.zero);
        Obj("DeactivatedLeaverTransform", g.transform, Vector3.zero);
        Obj("Manopla", g.transform, Vector3.zero).AddComponent<tk2dSprite>();
        var luz = Obj("LuzSpirte", g.transform, Vector3.zero);
        luz.AddComponent<tk2dSprite>();
        Obj("LuzAura", luz.transform, Vector3.zero).AddComponent<tk2dSprite>();
        var s = g.AddComponent<SwitchController>();
        s.Targets = new GameObject[0];
        return s;
    }

    [Fact]
    public void IniPullsALeverWhileMoOnlyWalksToIt()
    {
        SwitchController lever = null;
        Load(Weights.Ini, level: t => lever = Lever(t, 0));
        Click(lever.transform.position);
        Run(2);
        Assert.Equal(typeof(CharacterActivatingSwitch), Get<Ini>().CurrentStateType);
        Assert.Equal(1, lever.State);
        Click(new Vector3(-150, 10));
        Run(1);
        Assert.Equal(0, lever.State);

        Click(Get<Mo>());
        Click(lever.transform.position);
        Run(2);
        Assert.Equal(0, Get<Mo>().X, 1);
        Assert.Equal(0, lever.State);
    }

    [Fact]
    public void MiniClimbsIniThenMoAndTheGroupsUngroupOnTheGroundAndOnAPlatform()
    {
        Load();
        CharacterEventArgs grouped = null;
        cc.CharacterGrouped += a => grouped = a;
        Click<GroupButton>(Get<Ini>());
        Run(2);
        var miniIni = Get(Weights.Mini | Weights.Ini);
        Assert.True(miniIni.IsActive && !Get<Mini>().IsActive && !Get<Ini>().IsActive);
        Assert.Same(miniIni, cc.SelectedCharacter);
        Assert.Equal(-100, miniIni.X);
        Assert.Same(Get<Ini>(), grouped.Other);

        Click<GroupButton>(Get<Mo>());
        Run(3);
        var all = Get(Weights.Mini | Weights.Ini | Weights.Mo);
        Assert.Same(all, cc.SelectedCharacter);
        Assert.Equal(100, all.X);

        Click<UngroupButton>(all);
        Run(0.5f);
        Assert.False(all.IsActive);
        Assert.Equal(Weights.Mini, cc.SelectedCharacter.Weight);
        Assert.Equal(100 - 65, Get<Mini>().X);
        var iniMo = (GroupedCharacter)Get(Weights.Ini | Weights.Mo);
        Assert.Equal(100, iniMo.X);

        cc.UngroupOnPlatform(iniMo, Weights.Ini, Weights.Mo);
        Run(0.5f);
        Assert.True(Get<Ini>().IsActive && Get<Mo>().IsActive && !iniMo.IsActive);
        Assert.Equal(100 - 70, Get<Ini>().X);
    }

    [Fact]
    public void MoSwallowsIniAndFatMoSpitsItOut()
    {
        Load(Weights.Mo);
        Click<SwallowButton>(Get<Ini>());
        Run(2.5f);
        var fatMo = Get<FatMo>();
        Assert.True(fatMo.IsActive && !Get<Mo>().IsActive && !Get<Ini>().IsActive);
        Assert.Same(Get<Ini>(), fatMo.SwallowedChar);
        Assert.Same(fatMo, cc.SelectedCharacter);
        Assert.True(Shown<SpitButton>(fatMo) && !Shown<KickButton>(fatMo));

        Click<SpitButton>(fatMo);
        Run(0.5f);
        Assert.True(Get<Mo>().IsActive && Get<Ini>().IsActive && !fatMo.IsActive);
        Assert.Null(fatMo.SwallowedChar);
        Assert.Equal(fatMo.X - 92, Get<Ini>().X, 1);
        Assert.Contains("Cospe", AudioController.Played);
    }

    [Fact]
    public void AnInterruptedSwallowLeavesTheTargetFree()
    {
        Load(Weights.Mo);
        Click<SwallowButton>(Get<Ini>());
        Run(0.2f);
        Click(new Vector3(300, 10));
        Run(0.2f);
        Assert.Equal(typeof(CharacterStandingStill), Get<Ini>().CurrentStateType);
        Assert.False(Get<Ini>().BeingSwallowed);
    }

    private static TriggerActivator Edge(Transform parent, string name, float x) =>
        Box(name, parent, new Vector3(x, 30, 0), new Vector3(20, 60, 50), 0, "Untagged", true).AddComponent<TriggerActivator>();

    [Fact]
    public void IniKicksFatMoAndMiniIsLaunchedBeyondTheOtherEdge()
    {
        Load(Weights.Ini, Weights.Ini | Weights.FatMo, t =>
        {
            var launch = Obj("Lancamento", t, new Vector3(100, 0, 75));
            Edge(launch.transform, "LeftEdge", 0);
            Edge(launch.transform, "RightEdge", 250);
            launch.AddComponent<LaunchController>();
        });
        var fatMo = Get<FatMo>();
        Assert.Equal(250, fatMo.LaunchDistance);
        Assert.True(Shown<KickButton>(fatMo));
        Click<KickButton>(fatMo);
        Run(1.6f);
        Assert.Equal(typeof(CharacterJumping), Get<Mini>().CurrentStateType);
        Assert.Same(Get<Mini>(), cc.SelectedCharacter);
        Assert.Equal(100 - 70, Get<Ini>().X, 1);
        Run(2);
        Assert.True(Get<Mo>().IsActive && !fatMo.IsActive);
        Assert.Equal(100 + 250 + 80, Get<Mini>().X, 1);
        Assert.Equal(0, Get<Mini>().Y, 1);
    }

    [Fact]
    public void IniGivesMiniAHand()
    {
        Load(Weights.Ini);
        Assert.True(Shown<GimmeAHandButton>(Get<Mini>()));
        Click<GimmeAHandButton>(Get<Mini>());
        Run(0.5f);
        Assert.Equal(-100 + 45, Get<Mini>().X);
        Assert.Equal(-1, Get<Ini>().Direction);
        Assert.Equal(typeof(CharacterStandingStill), Get<Mini>().CurrentStateType);
    }

    [Fact]
    public void IniJumpsOverAGapBetweenTwoEdges()
    {
        Load(Weights.Ini, groundRight: 0, level: t =>
        {
            Box("Far", t, new Vector3(400, -10, 95), new Vector3(600, 20, 50));
            Box("Pit", t, new Vector3(50, -210, 95), new Vector3(200, 20, 50));
            var jump = Obj("Pulo", t, new Vector3(0, 0, 75));
            Edge(jump.transform, "LeftEdge", -15);
            Edge(jump.transform, "RightEdge", 115);
            jump.AddComponent<JumpController>();
        });
        Click(new Vector3(300, 10));
        Run(5);
        Assert.Equal(300, Get<Ini>().X, 1);
        Assert.Equal(0, Get<Ini>().Y, 1);
    }

    private static LadderController Ladder(Transform t, bool holds)
    {
        var g = Box("Escada", t, new Vector3(-300, 50, 60), new Vector3(30, 100, 10), 0, "Untagged");
        var sprites = Obj("Sprites", g.transform, Vector3.zero).transform;
        Obj("Cima", sprites, new Vector3(0, 50, 0)).AddComponent<tk2dSprite>();
        Obj("Baixo", sprites, new Vector3(0, -50, 0)).AddComponent<tk2dSprite>();
        Obj("Meio", sprites, Vector3.zero).AddComponent<tk2dTiledSprite>();
        var l = g.AddComponent<LadderController>();
        var jail = Obj("Grade", t, new Vector3(400, 0, 0));
        Obj("LockPosition", jail.transform, Vector3.zero);
        jail.AddComponent<tk2dSprite>();
        jail.AddComponent<JailController>();
        l.Constraints = new[] { new LevelConstraint { Target = jail.transform, State = holds ? 0 : 1 } };
        Box("Top", t, new Vector3(-400, 90, 95), new Vector3(200, 20, 50));
        return l;
    }

    [Fact]
    public void MiniClimbsALadderWhoseConstraintsHold()
    {
        LadderController ladder = null;
        Load(level: t => ladder = Ladder(t, true));
        Click(ladder.transform.position);
        Run(1.2f);
        Assert.Equal(typeof(MiniClimbing), Get<Mini>().CurrentStateType);
        Run(1.5f);
        Assert.Equal(100, Get<Mini>().Y, 1);
        Assert.Equal(typeof(CharacterStandingStill), Get<Mini>().CurrentStateType);

        Load(level: t => ladder = Ladder(t, false));
        Click(ladder.transform.position);
        Run(2);
        Assert.Equal(0, Get<Mini>().Y, 1);
        Assert.Equal(-300, Get<Mini>().X, 1);
    }

    [Fact]
    public void MoSmashesACrate()
    {
        CrateController crate = null;
        Load(Weights.Mo, level: t =>
        {
            var g = Box("Caixa", t, new Vector3(300, 25, 75), new Vector3(50, 50, 30), 0, "Untagged");
            g.AddComponent<Rigidbody>();
            Obj("CaixaSprite", g.transform, Vector3.zero).AddComponent<tk2dClippedSprite>();
            Obj("Sombra", g.transform, new Vector3(0, -25, 0)).AddComponent<tk2dSprite>();
            Obj("Bonus", g.transform, Vector3.zero);
            Obj("LeftInteractionPoint", g.transform, new Vector3(-70, -25, 0));
            Obj("RightInteractionPoint", g.transform, new Vector3(70, -25, 0));
            crate = g.AddComponent<CrateController>();
        });
        Click(crate.transform.position);
        Run(3);
        Assert.Equal(230, Get<Mo>().X, 1);
        Assert.Equal(1, Get<Mo>().Direction);
        Assert.Equal((int)CrateController.CrateState.Destroyed, crate.State);
        Assert.False(crate.collider.enabled);
    }

    [Fact]
    public void AConveyorCarriesAStandingFigure()
    {
        Load(Weights.Mo, level: t =>
        {
            var g = Box("Esteira", t, new Vector3(250, 0, 75), new Vector3(1, 4, 1), 9, "MovingPlatform");
            Obj("Setas", g.transform, Vector3.zero).AddComponent<tk2dTiledSprite>();
            Obj("Base", g.transform, Vector3.zero).AddComponent<tk2dSlicedSprite>().dimensions = new Vector2(400, 10);
            Obj("Luz", Obj("Aparelho", g.transform, Vector3.zero).transform, Vector3.zero).AddComponent<tk2dSprite>();
            foreach (var n in new[] { "Parafuso", "ColliderSobe", "ColliderDesce" }) Obj(n, g.transform, Vector3.zero);
            g.AddComponent<BaggageCarouselController>().InitialDirection = BaggageCarouselController.CarouselDirection.Right;
        });
        Click(new Vector3(300, 10));
        Run(3);
        Assert.NotNull(Get<Mo>().Parent.GetComponent<BaggageCarouselController>());
        Assert.Equal(50, Get<Mo>().ForceApplied, 1);
        float x = Get<Mo>().X;
        Run(1);
        Assert.InRange(Get<Mo>().X, x + 45, x + 55);
    }

    [Fact]
    public void LoadingACheckpointPutsTheFiguresBack()
    {
        Load();
        cc.SetCheckpointCharacter(Weights.Mini, new Vector3(-250, 0));
        cc.SetCheckpointCharacter(Weights.Mo, new Vector3(150, 0));
        Managers.Get<CheckpointManager>().SetCheckpoint();
        Click(new Vector3(0, 10));
        Run(3);
        Assert.True(Managers.Get<CheckpointManager>().LoadCheckpoint());
        Assert.Equal(new Vector3(-250, 0, 71), Get<Mini>().Position);
        Assert.Equal(150, Get<Mo>().X);
        Assert.False(Get<Ini>().IsActive);
        Assert.Equal(typeof(CharacterStandingStill), Get<Mini>().CurrentStateType);
    }

    [Fact]
    public void GroupingChecksTheWeightsAndThrows()
    {
        Load();
        Assert.Throws<Exception>(() => Get<Mo>().ClimbToGroup(Get<Ini>(), Vector3.zero, 100));
        Assert.Throws<Exception>(() => Get<Mini>().StandToBeClimbed(Get<Ini>()));
        Assert.Throws<Exception>(() => Get<Mo>().StandToBeSwallowed(Get<Ini>()));
        Assert.Throws<Exception>(() => Get<Ini>().Swallow(Get<Mini>()));
        Assert.Throws<Exception>(() => Get<Mo>().Kick(Get<FatMo>()));
    }

    [Fact]
    public void EachFigureAnswersOnlyItsSkillsFromTheRightWeights()
    {
        Load();
        var expected = new (Weights who, Skill skill, Weights from)[]
        {
            (Weights.Ini, Skill.ClimbIni, Weights.Mini), (Weights.Mo, Skill.ClimbMo, Weights.Mini), (Weights.Mo, Skill.ClimbMo, Weights.Ini),
            (Weights.Mo, Skill.ClimbMo, Weights.Mini | Weights.Ini), (Weights.Ini | Weights.Mo, Skill.ClimbIniMo, Weights.Mini),
            (Weights.Mini, Skill.Swallow, Weights.Mo), (Weights.Ini, Skill.Swallow, Weights.Mo), (Weights.Mini, Skill.GimmeAHand, Weights.Ini),
            (Weights.FatMo, Skill.KickFatMo, Weights.Ini), (Weights.FatMo, Skill.Spit, Weights.FatMo),
        };
        var from = cc.Characters.Select(c => c.Weight).ToArray();
        foreach (var c in cc.Characters)
            foreach (Skill s in Enum.GetValues(typeof(Skill)))
                foreach (var w in from)
                    Assert.Equal(expected.Contains((c.Weight, s, w)) || (s == Skill.Ungroup && c is GroupedCharacter && w == c.Weight), c.RespondToSkill(s, w));
        Assert.Equal(new[] { Skill.ClimbIni, Skill.ClimbMo, Skill.ClimbIniMo }, Get<Mini>().Skills);
        Assert.Equal(new[] { Skill.ClimbMo, Skill.Ungroup }, Get(Weights.Mini | Weights.Ini).Skills);
    }

    [Fact]
    public void TheClimbButtonIsDisabledUnderALowCeiling()
    {
        Load(level: t => Box("Teto", t, new Vector3(-100, 80, 75), new Vector3(100, 10, 50)));
        Assert.True(Shown<GroupButton>(Get<Ini>()));
        Assert.False(Btn<GroupButton>(Get<Ini>()).IsEnabled);
        Assert.True(Btn<GroupButton>(Get<Mo>()).IsEnabled);
        Click<GroupButton>(Get<Ini>());
        Run(0.3f);
        Assert.Equal(typeof(CharacterWalking), Get<Mini>().CurrentStateType);
        Assert.False(Get<Ini>().Grouping);
    }
}

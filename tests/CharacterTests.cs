/*
 * Drives the figures of a level through clicks and time. Load builds a level through Lvl.Level
 * with the given starting figure, the active figures, any extra pieces and the right end of the
 * ground, and keeps its CharactersController in cc. Every Get and Btn helper reads from cc, so
 * each test calls Load first, and a test may call it again to start a new level. Clicks are given
 * in world units and turned into screen points by adding half the screen size to x and y before
 * HandleClick. The tests then run time with EngineHost.Run and assert on state types, positions,
 * selection and which buttons are shown.
 */
using System;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters.CharacterStates;
using UnityEngine;
using Xunit;
using static Lvl;

public class CharacterTests
{
    private CharactersController cc;

    /// <summary>
    /// The active flags name single figures. Grouped figures such as Mini|Ini exist in the level
    /// but start inactive, as the first test asserts.
    /// </summary>
    private void Load(Weights initial = Weights.Mini, Weights active = Weights.Mini | Weights.Ini | Weights.Mo, Action<GameObject> level = null, float groundRight = 500) =>
        cc = Level(level, initial, active, groundRight).Characters;

    private static void Click(Vector3 world) =>
        Managers.Get<ControllerManager>().Characters.HandleClick(new Vector3(world.x + Screen.width / 2f, world.y + Screen.height / 2f, 0));
    /// <summary>
    /// The click is half the figure's height above its feet, so it lands on the body instead of the
    /// ground it stands on.
    /// </summary>
    private static void Click(Character c) => Click(c.Position + new Vector3(0, c.Height / 2, 0));
    private static void Click<T>(Character c) where T : CharacterButtonBase => Click(Btn<T>(c).transform.position);
    private T Get<T>() where T : Character => cc.Characters.OfType<T>().First();
    /// <summary>
    /// The weight must match exactly, so Mini|Ini finds the grouped figure and never Mini alone.
    /// </summary>
    private Character Get(Weights w) => cc.Characters.First(c => c.Weight == w);
    /// <summary>
    /// Returns the first child under "Buttons" that has a T. First throws if there is none, so
    /// asking for a button a figure lacks fails the test at once.
    /// </summary>
    private static T Btn<T>(Character c) where T : CharacterButtonBase =>
        c.transform.FindChild("Buttons").Cast<Transform>().Select(t => t.GetComponent<T>()).First(b => b != null);
    /// <summary>
    /// activeSelf is checked, not activeInHierarchy, so a button counts as shown even while a
    /// parent of it is hidden.
    /// </summary>
    private static bool Shown<T>(Character c) where T : CharacterButtonBase => Btn<T>(c).gameObject.activeSelf;
    private static void Run(float s) => EngineHost.Run(s);

    [Fact]
    public void TheInitialFigureIsSelectedAndEachSelectionShowsTheButtonsOfTheSkillsTheOthersAnswer()
    {
        Load(active: Weights.Mini | Weights.Ini | Weights.Mo | Weights.FatMo);
        Assert.False(Get(Weights.Mini | Weights.Ini).IsActive);
        Assert.Equal(Weights.Mini, cc.SelectedCharacter.Weight);
        // For each selected figure, the expected text lists every other figure's visible buttons
        // in character order as "name Type". For example, with Mo selected only Mini and Ini show
        // a SwallowButton.
        foreach (var (who, shown) in new[] { (Weights.Mini, "Ini GroupButton, Mo GroupButton"), (Weights.Ini, "Mini GimmeAHandButton, Mo GroupButton, FatMo KickButton"),
            (Weights.Mo, "Mini SwallowButton, Ini SwallowButton"), (Weights.FatMo, "FatMo SpitButton") })
        {
            cc.SelectedCharacter = Get(who);
            // activeInHierarchy is used here, so buttons hidden through a parent are left out of
            // the list.
            Assert.Equal(shown, string.Join(", ", cc.Characters.SelectMany(c => c.transform.FindChild("Buttons").Cast<Transform>()
                .Where(b => b.gameObject.activeInHierarchy).Select(b => c.name + " " + b.GetComponent<CharacterButtonBase>().GetType().Name))));
        }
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
        // Walking to x -50 from Mo's place on the right turns it left, to -1. Two more seconds
        // bring it to -50, where it stands still.
        Assert.Equal(-1, Get<Mo>().Direction);
        Run(2);
        Assert.Equal(-50, Get<Mo>().X, 3);
        Assert.Equal(typeof(CharacterStandingStill), Get<Mo>().CurrentStateType);
    }

    [Fact]
    public void AWalkStopsAtAWall()
    {
        Load(level: l => Ground(l, -260, 50, 20, 100));
        Click(new Vector3(-400, 10));
        Run(1);
        Assert.Equal(typeof(CharacterStandingStill), Get<Mini>().CurrentStateType);
        // The walk towards -400 ends short of the wall, with Mini standing between -233 and -227.
        Assert.InRange(Get<Mini>().X, -233, -227);
    }

    [Fact]
    public void ACliffSendsAFigureWalkingIntoItBack()
    {
        Load(level: l => Box(Obj("Penhasco", l, -300, 50), 20, 100, true).gameObject.AddComponent<TriggerActivator>().gameObject.AddComponent<CliffController>());
        Click(new Vector3(-400, 10));
        Run(1);
        Assert.Equal(typeof(CharacterStandingStill), Get<Mini>().CurrentStateType);
        // Walking into the cliff trigger at -300 does not let Mini fall. It is sent back and
        // stands at -240.
        Assert.Equal(-240, Get<Mini>().X, 0);
    }

    [Fact]
    public void AFigureWalkingOffALedgeFallsAndLands()
    {
        Load(groundRight: 0, level: l => Ground(l, 200, -110, 400, 20));
        Run(0.5f);
        Click(new Vector3(100, 50));
        bool fell = false;
        // The falling state lasts only part of the way down, so it is checked on each of 250 steps
        // of 0.02 seconds (5 seconds in all).
        for (int i = 0; i < 250; i++) { Run(0.02f); fell |= Get<Mini>().CurrentStateType == typeof(CharacterFalling); }
        Assert.True(fell);
        // Mini comes to rest on the lower ground, whose top is at -110 + 20 / 2 = -100, at the x
        // it was sent to.
        Assert.Equal(-100, Get<Mini>().Y, 1);
        Assert.Equal(100, Get<Mini>().X, 1);
    }

    [Fact]
    public void FallingIsPushedOnlyOverAWalk()
    {
        Load();
        var mini = Get<Mini>();
        // A pop with only the bottom state on the stack is refused.
        mini.PopState();
        mini.HandleFalling();
        Assert.Equal(typeof(CharacterStandingStill), mini.CurrentStateType);
        mini.HandleMoveRequest(new Vector3(-400, 0));
        mini.HandleFalling();
        // Falling is pushed over the walk, which stays below it on the stack.
        Assert.Equal(typeof(CharacterFalling), mini.CurrentStateType);
        Assert.Equal(typeof(CharacterWalking), mini.StackedStateType);
        mini.HandleMoveRequest(Vector3.zero);
        // A move request while falling does not replace the falling state.
        Assert.Equal(typeof(CharacterFalling), mini.CurrentStateType);
    }

    // A lever behind the figures, its positions at their feet.
    private static SwitchController Lever(GameObject l, float x)
    {
        var g = Obj("Alavanca", l, x, 30, -15);
        Box(g, 30, 60);
        Obj("ActivatePosition", g, 0, -25);
        Obj("DeactivatePosition", g, 0, -25);
        Kid(g, "ActivatedLeaverTransform", "DeactivatedLeaverTransform", "Manopla").AddComponent<tk2dSprite>();
        Kid(g, "LuzSpirte").AddComponent<tk2dSprite>();
        Kid(g, "LuzSpirte/LuzAura").AddComponent<tk2dSprite>();
        var s = g.AddComponent<SwitchController>();
        s.Targets = new GameObject[0];
        return s;
    }

    [Fact]
    public void IniPullsALeverWhileMoOnlyWalksToIt()
    {
        SwitchController lever = null;
        Load(Weights.Ini, level: l => lever = Lever(l, 0));
        Click(lever.transform.position);
        Run(2);
        Assert.Equal(typeof(CharacterActivatingSwitch), Get<Ini>().CurrentStateType);
        // Ini reaches the lever and pulls it, so its State becomes 1. Walking away then sets it
        // back to 0.
        Assert.Equal(1, lever.State);
        Click(new Vector3(-150, 10));
        Run(1);
        Assert.Equal(0, lever.State);
        // A lever at Ini's own height: she pulls it and lets go again.
        foreach (var p in new[] { "ActivatePosition", "DeactivatePosition" })
            lever.transform.Find(p).position = new Vector3(0, Get<Ini>().Y, lever.transform.position.z);
        Click(lever.transform.position);
        Run(2);
        Assert.Equal(1, lever.State);
        Click(new Vector3(-150, 10));
        Run(1);
        Assert.Equal(0, lever.State);

        // Mo is selected and walks to the lever's x of 0, but it does not pull, so the State stays
        // 0.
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
        // Mini climbs onto Ini, so the new Mini|Ini stands at Ini's x of -100. It takes over the
        // selection, and the CharacterGrouped event names Ini as the other figure.
        Assert.Equal(-100, miniIni.X);
        Assert.Same(Get<Ini>(), grouped.Other);

        Click<GroupButton>(Get<Mo>());
        Run(3);
        var all = Get(Weights.Mini | Weights.Ini | Weights.Mo);
        Assert.Same(all, cc.SelectedCharacter);
        // The pair then climbs Mo, so the full stack stands at Mo's x of 100.
        Assert.Equal(100, all.X);

        Click<UngroupButton>(all);
        Run(0.5f);
        Assert.False(all.IsActive);
        Assert.Equal(Weights.Mini, cc.SelectedCharacter.Weight);
        // Ungrouping drops Mini 65 to the left of the stack, at 35. It selects Mini and leaves
        // Ini|Mo at 100.
        Assert.Equal(100 - 65, Get<Mini>().X);
        var iniMo = (GroupedCharacter)Get(Weights.Ini | Weights.Mo);
        Assert.Equal(100, iniMo.X);

        cc.UngroupOnPlatform(iniMo, Weights.Ini, Weights.Mo);
        Run(0.5f);
        Assert.True(Get<Ini>().IsActive && Get<Mo>().IsActive && !iniMo.IsActive);
        // Ungrouping on a platform sets Ini down 70 to the left, at 30, and frees Mo.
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
        // While FatMo holds Ini it shows SpitButton and hides KickButton.
        Assert.True(Shown<SpitButton>(fatMo) && !Shown<KickButton>(fatMo));

        Click<SpitButton>(fatMo);
        Run(0.5f);
        Assert.True(Get<Mo>().IsActive && Get<Ini>().IsActive && !fatMo.IsActive);
        Assert.Null(fatMo.SwallowedChar);
        // The spat-out Ini lands 92 to the left of FatMo, and the "Cospe" sound is played.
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
        // A new walk order during the swallow releases Ini: it stands still and is no longer
        // marked as being swallowed.
        Assert.Equal(typeof(CharacterStandingStill), Get<Ini>().CurrentStateType);
        Assert.False(Get<Ini>().BeingSwallowed);
    }

    // A jump or launch: its two edges, triggers 20 wide at left and right, under the controller.
    private static void Edges<T>(GameObject l, float left, float right) where T : Component
    {
        var g = Obj(typeof(T).Name, l, left);
        foreach (var (name, x) in new[] { ("LeftEdge", 0f), ("RightEdge", right - left) })
            Box(Obj(name, g, x, 30), 20, 60, true).gameObject.AddComponent<TriggerActivator>();
        g.AddComponent<T>();
    }

    [Fact]
    public void IniKicksFatMoAndMiniIsLaunchedBeyondTheOtherEdge()
    {
        Load(Weights.Ini, Weights.Ini | Weights.FatMo, l => Edges<LaunchController>(l, 100, 350));
        var fatMo = Get<FatMo>();
        // LaunchDistance is the gap between the two edges, 350 - 100 = 250.
        Assert.Equal(250, fatMo.LaunchDistance);
        Assert.True(Shown<KickButton>(fatMo));
        Click<KickButton>(fatMo);
        Run(1.6f);
        Assert.Equal(typeof(CharacterJumping), Get<Mini>().CurrentStateType);
        Assert.Same(Get<Mini>(), cc.SelectedCharacter);
        // Part way through, Mini is in the air and selected, and Ini stands 70 to the left of the
        // left edge, at 30.
        Assert.Equal(100 - 70, Get<Ini>().X, 1);
        Run(2);
        Assert.True(Get<Mo>().IsActive && !fatMo.IsActive);
        // After landing, Mo is active again and FatMo is gone. Mini is at the left edge plus the
        // launch distance plus 80, which is 430, on the ground at y 0.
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
        // Ini pulls Mini up 45 to the right of Ini's x of -100, turns to face left, and Mini ends
        // standing still.
        Assert.Equal(-100 + 45, Get<Mini>().X);
        Assert.Equal(-1, Get<Ini>().Direction);
        Assert.Equal(typeof(CharacterStandingStill), Get<Mini>().CurrentStateType);
    }

    [Fact]
    public void IniJumpsOverAGapBetweenTwoEdges()
    {
        Load(Weights.Ini, groundRight: 0, level: l =>
        {
            Ground(l, 400, -10, 600, 20);
            Ground(l, 50, -210, 200, 20);
            Edges<JumpController>(l, -15, 115);
        });
        Click(new Vector3(300, 10));
        Run(5);
        Assert.Equal(300, Get<Ini>().X, 1);
        // Ini crosses the gap between the edges at -15 and 115 and ends on the upper ground at y
        // 0, at the clicked x.
        Assert.Equal(0, Get<Ini>().Y, 1);
    }

    // A ladder behind the figures up to a ledge, held by a jail's state.
    private static LadderController Ladder(GameObject l, bool holds)
    {
        var g = Obj("Escada", l, -300, 50, -15);
        Box(g, 30, 100);
        Obj("Cima", Kid(g, "Sprites"), 0, 50).AddComponent<tk2dSprite>();
        Obj("Baixo", Kid(g, "Sprites"), 0, -50).AddComponent<tk2dSprite>();
        Kid(g, "Sprites/Meio").AddComponent<tk2dTiledSprite>();
        var ladder = g.AddComponent<LadderController>();
        var jail = Obj("Grade", l, 400);
        Kid(jail, "LockPosition");
        jail.AddComponent<tk2dSprite>();
        jail.AddComponent<JailController>();
        // The lever's State of 0 or 1 decides whether the ladder's constraint on the jail holds.
        ladder.Constraints = new[] { new LevelConstraint { Target = jail.transform, State = holds ? 0 : 1 } };
        Ground(l, -400, 90, 200, 20);
        return ladder;
    }

    [Fact]
    public void MiniClimbsALadderWhoseConstraintsHold()
    {
        LadderController ladder = null;
        Load(level: l => ladder = Ladder(l, true));
        Click(ladder.transform.position);
        Run(1.2f);
        Assert.Equal(typeof(MiniClimbing), Get<Mini>().CurrentStateType);
        Run(1.5f);
        // With the constraint holding, Mini climbs to the ledge, whose top is at 90 + 20 / 2 =
        // 100, and stands there.
        Assert.Equal(100, Get<Mini>().Y, 1);
        Assert.Equal(typeof(CharacterStandingStill), Get<Mini>().CurrentStateType);

        // Calling Load again replaces cc with a new level built around a ladder whose constraint
        // does not hold.
        Load(level: l => ladder = Ladder(l, false));
        Click(ladder.transform.position);
        Run(2);
        Assert.Equal(0, Get<Mini>().Y, 1);
        // Mini walks to the ladder's x of -300 but stays on the ground at y 0.
        Assert.Equal(-300, Get<Mini>().X, 1);
    }

    [Fact]
    public void MoSmashesACrate()
    {
        CrateController crate = null;
        Load(Weights.Mo, level: l =>
        {
            var g = Obj("Caixa", l, 300, 25);
            Box(g, 50, 50);
            g.AddComponent<Rigidbody>();
            Kid(g, "CaixaSprite").AddComponent<tk2dClippedSprite>();
            Obj("Sombra", g, 0, -25).AddComponent<tk2dSprite>();
            Kid(g, "Bonus");
            Obj("LeftInteractionPoint", g, -70, -25);
            Obj("RightInteractionPoint", g, 70, -25);
            crate = g.AddComponent<CrateController>();
        });
        Click(crate.transform.position);
        Run(3);
        // Mo walks to the left interaction point, 300 - 70 = 230, and faces right. It destroys the
        // crate, which switches its collider off.
        Assert.Equal(230, Get<Mo>().X, 1);
        Assert.Equal(1, Get<Mo>().Direction);
        Assert.Equal((int)CrateController.CrateState.Destroyed, crate.State);
        Assert.False(crate.collider.enabled);
    }

    [Fact]
    public void AConveyorCarriesAStandingFigure()
    {
        Load(Weights.Mo, level: l =>
        {
            var g = Ground(l, 250, 0, 1, 4, "MovingPlatform");
            Kid(g, "Setas").AddComponent<tk2dTiledSprite>();
            Kid(g, "Base").AddComponent<tk2dSlicedSprite>().dimensions = new Vector2(400, 10);
            Kid(g, "Parafuso", "ColliderSobe", "ColliderDesce", "Aparelho/Luz").AddComponent<tk2dSprite>();
            g.AddComponent<BaggageCarouselController>().InitialDirection = BaggageCarouselController.CarouselDirection.Right;
        });
        Click(new Vector3(300, 10));
        Run(3);
        Assert.NotNull(Get<Mo>().Parent.GetComponent<BaggageCarouselController>());
        // Standing on the carousel makes it Mo's parent and applies a force of 50.
        Assert.Equal(50, Get<Mo>().ForceApplied, 1);
        float x = Get<Mo>().X;
        Run(1);
        // Over one second Mo is carried by about that force, 45 to 55 units.
        Assert.InRange(Get<Mo>().X, x + 45, x + 55);
    }

    [Fact]
    public void LoadingACheckpointPutsTheFiguresBack()
    {
        Load();
        // Only Mini and Mo get checkpoint places. After loading, Ini is inactive and Mini is put
        // back at x -250, standing still.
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
        // Each call pairs figures whose weights do not fit the action. Assert.Throws needs exactly
        // System.Exception, not a subclass.
        Assert.Throws<Exception>(() => Get<Mo>().ClimbToGroup(Get<Ini>(), Vector3.zero, 100));
        Assert.Throws<Exception>(() => Get<Mini>().StandToBeClimbed(Get<Ini>()));
        Assert.Throws<Exception>(() => Get<Mo>().StandToBeSwallowed(Get<Ini>()));
        Assert.Throws<Exception>(() => Get<Ini>().Swallow(Get<Mini>()));
        Assert.Throws<Exception>(() => Get<Mo>().Kick(Get<FatMo>()));
    }

    [Fact]
    public void TheClimbButtonIsDisabledUnderALowCeiling()
    {
        Load(level: l => Ground(l, -100, 80, 100, 10));
        Assert.True(Shown<GroupButton>(Get<Ini>()));
        // The ground at y 80 above Ini leaves the climb button shown but not enabled for Ini,
        // while Mo's stays enabled.
        Assert.False(Btn<GroupButton>(Get<Ini>()).IsEnabled);
        Assert.True(Btn<GroupButton>(Get<Mo>()).IsEnabled);
        Click<GroupButton>(Get<Ini>());
        Run(0.3f);
        Assert.Equal(typeof(CharacterWalking), Get<Mini>().CurrentStateType);
        // The click still starts Mini walking, but Ini never enters grouping.
        Assert.False(Get<Ini>().Grouping);
    }
}

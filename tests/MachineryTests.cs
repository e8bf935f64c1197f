/*
 * Builds test scenes in code and drives level machinery through its commands. Lvl.Load resets
 * statics, clears recorded sounds and analytics events, registers the managers, then registers and
 * loads a scene whose builder makes the Managers object and camera rig before calling the test's
 * build. Lvl.Level adds sections, input, skills, figures and ground on top. Commands are
 * dictionaries that Cmd builds from key/value pairs, and Recorder targets keep what they receive.
 * Most tests build their machinery in Load's callback, then alternate commands or Interact calls
 * with timed runs and check State, positions, sprites and the sounds played.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters.CharacterStates;
using Fentenix;
using UnityEngine;
using Xunit;
using static Lvl;
using Dict = System.Collections.Generic.Dictionary<string, object>;

// Builds levels in code as the engine loads them: Scene holds Managers and the camera that places sounds;
// Level adds what a played level holds, and Figure, Ground and Trigger its parts.
internal static class Lvl
{
    /// <summary>
    /// Order matters: Fresh.Start empties the host's scenes and sets the managers registry to null.
    /// The clears, manager registration and scene registration therefore all come after it, and
    /// LoadScene then runs the builder.
    /// </summary>
    public static void Load(Action build, string scene = "Level")
    {
        Fresh.Start();
        AudioController.Played.Clear();
        GA.API.Design.Events.Clear();
        Managers.RegisterManagers();
        Scene(scene, build);
        EngineHost.LoadScene(scene);
    }

    /// <summary>
    /// The builder runs each time the scene loads, not at registration. CameraController is added
    /// while its object is inactive. A plain Load leaves it that way, and only Level activates it.
    /// </summary>
    public static void Scene(string name, Action build) => EngineHost.RegisterScene(name, () =>
    {
        Obj("Managers").AddComponent<Managers>();
        // Kid creates CharactersController and CameraController under Controllers and returns the
        // last one, the camera controller object.
        var cam = Kid(Obj("Controllers"), "CharactersController", "CameraController");
        cam.SetActive(false);
        cam.AddComponent<CameraController>();
        Obj("MainCamera", cam).AddComponent<Camera>();
        Obj("HudCamera", cam).AddComponent<Camera>();
        build();
    });

    public static void Run(float s) => EngineHost.Run(s);
    public static void Step() => EngineHost.Step(0.02f);

    public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        // A null parent leaves the object at the root. The position is set as local, so x, y and z
        // are relative to a parent when one is given.
        if (parent) g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    // The children at these paths, made where missing; returns the last.
    public static GameObject Kid(GameObject parent, params string[] paths)
    {
        GameObject g = null;
        foreach (var path in paths)
        {
            // Each path restarts at parent, and each name segment reuses a child found by
            // Transform.Find or creates one. For example, Kid(g, "Offset", "Particulas/Seta")
            // makes g/Offset and g/Particulas/Seta and returns Seta. With no paths it returns
            // null.
            g = parent;
            foreach (var name in path.Split('/'))
                g = g.transform.Find(name) ? g.transform.Find(name).gameObject : Obj(name, g);
        }
        return g;
    }

    public static T Sprite<T>(GameObject g, params string[] names) where T : tk2dBaseSprite
    {
        var s = g.AddComponent<T>();
        // The collection is built from the given names in order. Sprite(Component, path) reads
        // CurrentSprite.name back from it.
        s.Collection = new tk2dSpriteCollectionData(names);
        return s;
    }

    /// <summary>
    /// Both helpers use Find's result directly, so a missing path throws instead of returning a
    /// value.
    /// </summary>
    public static string Sprite(Component c, string path) => c.transform.Find(path).GetComponent<tk2dBaseSprite>().CurrentSprite.name;
    public static bool On(Component c, string path) => c.transform.Find(path).gameObject.activeSelf;

    public static BoxCollider Box(GameObject g, float w, float h, bool trigger = false)
    {
        var b = g.AddComponent<BoxCollider>();
        (b.size, b.isTrigger) = (new Vector3(w, h, 10), trigger);
        return b;
    }

    // Ground, a wall or a ceiling: a box w by h centred at x, y, on the layer a click walks to.
    public static GameObject Ground(GameObject level, float x, float y, float w, float h, string tag = "Ground")
    {
        // The object is named after its tag, so a wall made with another tag carries that name.
        var g = Obj(tag, level, x, y);
        (g.layer, g.tag) = (9, tag);
        Box(g, w, h);
        return g;
    }

    // A figure with the parts Character looks up, its feet where it is put: the body on Ignore Raycast,
    // a box over it that a click selects, and its skill buttons above it.
    public static T Figure<T>(float x, float w = 20, float h = 40, GameObject parent = null, bool active = true, params Func<GameObject, Component>[] buttons) where T : Character
    {
        var g = Obj(typeof(T).Name, parent, x);
        (g.tag, g.layer) = ("Player", 2);
        g.AddComponent<tk2dSprite>();
        g.AddComponent<tk2dSpriteAnimator>();
        // Kid makes Offset, Particulas/Seta, BalloonPosition and Particulas/Principal. Only
        // Principal, the last, gets the ParticleSystem.
        Kid(g, "Offset", "Particulas/Seta", "BalloonPosition", "Particulas/Principal").AddComponent<ParticleSystem>();
        // A centre at h/2 puts the bottom of the body box on the figure's origin.
        Box(g, w, h).center = new Vector3(0, h / 2, 0);
        // Gravity is off on the rigidbody itself. Level's F sets Character.UseGravity instead.
        g.AddComponent<Rigidbody>().useGravity = false;
        // The click box is a trigger on layer 8, centred on the body it covers.
        Box(Obj("Click", g, 0, h / 2), w, h, true).gameObject.layer = 8;
        var bs = Obj("Buttons", g);
        // Each factory receives a fresh 20 by 20 trigger box placed 30 above the figure's top.
        // Every button of a figure therefore sits at the same spot.
        foreach (var b in buttons) b(Box(Obj("Button", bs, 0, h + 30), 20, 20, true).gameObject);
        var c = g.AddComponent<T>();
        c.StartActive = active;
        return c;
    }

    // A level as the game's scenes hold one: on Scene's objects, the HUD's go-left and go-right indicators,
    // two sections (the second locked), input, skills (all, or those given), the eight figures with
    // gravity (Mini, Ini and Mo active) and ground from -1000 to groundRight. build adds the test's parts
    // to the Level object, which is at the figures' depth.
    public static Assets.Scripts.Managers.ControllerManager Level(Action<GameObject> build = null, Weights initial = Weights.Mini, Weights active = Weights.Mini | Weights.Ini | Weights.Mo,
        float groundRight = 3000, Skill[] skills = null)
    {
        Load(() =>
        {
            // Set inside the builder, after Load's Fresh.Start has reset gravity to its default of
            // -9.81.
            Physics.gravity = new Vector3(0, -1000, 0);
            var ctl = GameObject.Find("Controllers");
            var cam = Kid(ctl, "CameraController");
            cam.SetActive(true);
            Kid(cam, "MainCamera").tag = "MainCamera";
            var hud = Kid(cam, "HudCamera");
            // HUD objects built under this camera sit 5000 above the level's y range.
            hud.transform.position = new Vector3(0, 5000, 0);
            foreach (var n in new[] { "GoLeftIndicator", "GoRightIndicator" }) Obj(n, hud).AddComponent<tk2dUIItem>().gameObject.SetActive(false);
            var sections = Obj("SectionsController", ctl);
            sections.AddComponent<SectionsController>();
            for (int i = 0; i < 2; i++)
            {
                // Section i sits at x 2048·i and is 2048 by 768, and only section 1 is locked. The
                // HUD tests' camera limits match a first section spanning -1024 to 1024.
                var s = Obj("S" + i, sections, 2048 * i).AddComponent<Section>();
                (s.id, s.locked, s.Size) = (i, i == 1, new Vector2(2048, 768));
            }
            Obj("InputController", ctl).AddComponent<InputController>();
            // When no skills are given, every Skill value is configured and enabled.
            Obj("SkillManager", ctl).AddComponent<SkillManager>().skills = (skills ?? Enum.GetValues<Skill>())
                .Select(s => new SkillManager.SkillConfig { Skill = s, Enabled = true }).ToArray();
            var chars = Kid(ctl, "CharactersController");
            chars.transform.position = new Vector3(0, 0, 75);
            chars.AddComponent<CharactersController>().InitialSelectedCharacter = initial;
            T F<T>(Weights who, float x, float w, float h, params Func<GameObject, Component>[] buttons) where T : Character
            {
                // A figure starts active only when its weight bit is in active. Groups pass
                // Weights.None, so they always start inactive.
                var c = Figure<T>(x, w, h, chars, (active & who) != 0, buttons);
                c.UseGravity = true;
                return c;
            }
            void Group(string name, float w, float h, params (Weights w, float x)[] info)
            {
                // Each group is placed at x 0 with an ungroup button and a group button. GroupInfo
                // pairs each member weight, some of them combined, with its x offset from the
                // group.
                var g = F<GroupedCharacter>(Weights.None, 0, w, h, b => b.AddComponent<UngroupButton>(), b => b.AddComponent<GroupButton>());
                g.name = name;
                g.GroupInfo = info.Select(u => new Assets.Scripts.Model.Characters.UngroupInfo { Weight = u.w, Offset = new Vector3(u.x, 0, 0) }).ToArray();
            }
            F<Mini>(Weights.Mini, -200, 40, 40, b => b.AddComponent<SwallowButton>(), b => b.AddComponent<GimmeAHandButton>());
            F<Ini>(Weights.Ini, -100, 50, 60, b => b.AddComponent<GroupButton>(), b => b.AddComponent<SwallowButton>());
            Group("MiniIni", 50, 100, (Weights.Mini, -50), (Weights.Ini, 0));
            F<Mo>(Weights.Mo, 100, 80, 80, b => b.AddComponent<GroupButton>());
            Group("MiniMo", 80, 120, (Weights.Mini, -65), (Weights.Mo, 0));
            Group("IniMo", 80, 140, (Weights.Ini, -70), (Weights.Mo, 0));
            Group("MiniIniMo", 80, 180, (Weights.Mini, -65), (Weights.Ini | Weights.Mo, 0), (Weights.Mini | Weights.Ini, -70), (Weights.Mo, 0));
            // FatMo's bit is not in the default active set, so FatMo starts inactive unless a
            // caller's active includes it.
            F<FatMo>(Weights.FatMo, 100, 90, 85, b => b.AddComponent<SpitButton>(), b => b.AddComponent<KickButton>());
            var level = Obj("Level", null, 0, 0, 75);
            // A centre at groundRight/2 - 500 with a width of groundRight + 1000 makes the ground
            // span -1000 to groundRight. Its top is at y 0. For example, groundRight 3000 gives a
            // centre of 1000 and a width of 4000.
            Ground(level, groundRight / 2 - 500, -10, groundRight + 1000, 20);
            build?.Invoke(level);
        });
        // 0.2 s of frames let the scene's components start before the ControllerManager is read
        // from Managers.
        Run(0.2f);
        return Managers.Get<Assets.Scripts.Managers.ControllerManager>();
    }

    // A trigger at x for the given figures: an activator box 100 wide with a place (a child named
    // after the figure) for each figure given.
    public static T Trigger<T>(GameObject level, float x, Weights targets, params (Weights who, float dx)[] places) where T : TriggerControllerBase
    {
        var t = Obj(typeof(T).Name, level, x).AddComponent<T>();
        (t.TargetCharacters, t.Constraints) = (targets, new LevelConstraint[0]);
        var a = Obj("Activator", t.gameObject);
        // The box is 100 wide and 200 high about the activator, so a figure at y 0 is inside it
        // when within 50 of the trigger's x.
        Box(a, 100, 200, true);
        a.AddComponent<TriggerActivator>();
        // Each place is named by its Weights value's ToString, such as "Mini", and sits dx along
        // the activator.
        foreach (var p in places) Obj(p.who.ToString(), a, p.dx);
        return t;
    }
}

// A target that keeps every command it is given.
public class Recorder : MonoBehaviour, ICommand
{
    public readonly List<IDictionary<string, object>> Got = new List<IDictionary<string, object>>();
    /// <summary>
    /// A state that is not a string-keyed dictionary, including null, is stored as a null entry and
    /// still counts.
    /// </summary>
    public void Execute(object state) => Got.Add(state as IDictionary<string, object>);
}

public class MachineryTests
{
    /// <summary>
    /// Arguments alternate key and value: Cmd("id", 1, "state", true) gives { id: 1, state: true }.
    /// A repeated key keeps its last value. A missing final value or a non-string key throws.
    /// </summary>
    static Dict Cmd(params object[] kv)
    {
        var d = new Dict();
        for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
        return d;
    }

    static Recorder Rec(string name) => Obj(name).AddComponent<Recorder>();
    /// <summary>
    /// The child's world y is rounded to a whole number so that float drift does not break exact
    /// equality asserts.
    /// </summary>
    static float Y(Component c, string path) => MathF.Round(c.transform.Find(path).position.y);
    /// <summary>
    /// The sounds played, in order. Load clears the list before each test.
    /// </summary>
    static List<string> Sounds => AudioController.Played;

    static DoorControler door;
    static SlidingDoorControler slide;
    static BridgeControler bridge;

    static void Doors()
    {
        var g = Obj("Porta");
        // Opened sits 100 above the door. The test finds PortaSprite at y 0 when closed and at 100
        // when opened.
        Obj("Opened", g, 0, 100);
        // Kid returns PoeiraPorta, so only it gets the ParticleSystem that the test expects to
        // have stopped playing.
        Kid(g, "Closed", "PortaSprite", "PoeiraPorta").AddComponent<ParticleSystem>();
        door = g.AddComponent<DoorControler>();
        // The value Kid returns is unused here. The call only creates the sliding door's parts
        // under PortaDeslizante.
        Kid(g = Obj("PortaDeslizante"), "PortaMove/PortaMoveSobe", "Colisao", "LuzAtivo", "LuzDesativo");
        slide = g.AddComponent<SlidingDoorControler>();
        (slide.ActiveLightDoor, slide.DeactiveLightDoor) = (Obj("LuzA").transform, Obj("LuzD").transform);
        g = Obj("Ponte");
        foreach (var (side, x) in new[] { ("RampaEsquerda", 0), ("RampaDireita", 100) })
        {
            // PontePonta is both created by the second path and returned by the third. PonteTiled
            // is a sibling made under the ramp, which is why the tiled sprite is found through the
            // parent.
            var edge = Kid(Obj(side, g, x), "PonteTiled", "PontePonta/PonteSprite", "PontePonta");
            edge.transform.parent.Find("PonteTiled").gameObject.AddComponent<tk2dTiledSprite>();
            Box(edge, 1, 1);
            Obj("ContactPoint", edge, 5);
        }
        bridge = g.AddComponent<BridgeControler>();
    }

    [Fact]
    public void DoorsAndBridgeOpenOnCommandAndCloseOnTheNext()
    {
        Load(Doors);
        var board = bridge.transform.Find("RampaDireita/PontePonta");
        Step();
        Assert.Equal((45f, new Vector3(45, 19, 500)), (board.localPosition.x, ((BoxCollider)board.collider).size));
        // Sounds are cleared after setup, so the list holds only what the three commands play.
        Sounds.Clear();
        door.Execute(null);
        // The sliding door gets an empty command while the others get null. Its collision turns
        // off and its active light on at once, before any frame runs.
        slide.Execute(Cmd());
        bridge.Execute(null);
        Assert.Equal((false, true, false), (On(slide, "Colisao"), On(slide, "LuzAtivo"), slide.DeactiveLightDoor.gameObject.activeSelf));
        // One second in, the door has not finished (state 0, sprite at 29). By 2.1 s all three
        // report state 1, the door sprite is at 100, and the board is back at local x 0 with its
        // tiled part 30 high.
        Run(1);
        Assert.Equal((0, 29f), (door.State, Y(door, "PortaSprite")));
        Run(1.1f);
        Assert.Equal((1, 1, 1, 100f, 0f), (door.State, slide.State, bridge.State, Y(door, "PortaSprite"), board.localPosition.x));
        Assert.Equal(new Vector2(0, 30), board.parent.Find("PonteTiled").GetComponent<tk2dTiledSprite>().dimensions);
        Assert.False(door.GetComponentInChildren<ParticleSystem>().isPlaying);
        // The three PortaPedra sounds all come before the three Batida sounds.
        Assert.Equal(new[] { "PortaPedra", "PortaPedra", "PortaPedra", "Batida", "Batida", "Batida" }, Sounds);
        // A command that carries @ignoreCheckpoint still toggles the door, which is back at state
        // 0 and y 0 after 2.1 s.
        door.Execute(Cmd("@ignoreCheckpoint", true));
        Run(2.1f);
        Assert.Equal((0, 0f), (door.State, Y(door, "PortaSprite")));
    }

    static ElevatorControler Elevator(GameObject g, params Transform[] stops)
    {
        Kid(g, "Base");
        // Min is 200 above the elevator and Max is at its origin. In the hub test the base rests
        // at 200 in state 0, at 0 in state 2, and at the custom stop Meio (100) in state 1.
        Obj("Min", g, 0, 200);
        Obj("Max", g, 0, 0);
        Obj("Corrente", g, 0, 300).AddComponent<tk2dTiledSprite>();
        var lift = g.AddComponent<ElevatorControler>();
        lift.CustomStops = stops;
        return lift;
    }

    [Fact]
    public void JailHoldsItsFigureUntilACommandFreesIt()
    {
        JailController jail = null;
        Mini mini = null;
        Load(() =>
        {
            var g = Obj("Gaiola");
            Sprite<tk2dSprite>(g, "Lab_GaiolaFechada", "Lab_GaiolaAberta");
            // LockPosition is at (10, 20) on the cage. The test finds Mini moved to (10, 0),
            // locked and without gravity.
            Obj("LockPosition", g, 10, 20);
            jail = g.AddComponent<JailController>();
            jail.Target = (mini = Figure<Mini>(300)).gameObject;
        });
        Run(0.1f);
        Assert.Equal((true, false, new Vector3(10, 0, 0)), (mini.IsLocked, mini.rigidbody.useGravity, mini.transform.position));
        // The first Execute frees Mini and opens the cage, showing state 1 and the open sprite.
        // Later commands toggle the state between 1 and 0.
        jail.Execute(null);
        Step();
        Assert.Equal((false, true, 1), (mini.IsLocked, mini.rigidbody.useGravity, jail.State));
        Assert.Equal("Lab_GaiolaAberta", jail.GetComponent<tk2dSprite>().CurrentSprite.name);
        jail.Execute(null);
        Assert.Equal(0, jail.State);
        jail.Execute(null);
        Assert.Equal(1, jail.State);
    }

    static BaggageCarouselController Carousel()
    {
        var g = Obj("Esteira");
        // The test expects a crate resting on this tagged belt to be carried along with it.
        g.tag = "MovingPlatform";
        Box(g, 1, 1);
        Sprite<tk2dTiledSprite>(Kid(g, "Setas"), "seta").Collection.spriteDefinitions[0].untrimmedBoundsData[1] = new Vector3(20, 10, 0);
        Kid(g, "Base").AddComponent<tk2dSlicedSprite>().dimensions = new Vector2(600, 20);
        // Kid returns Aparelho/Luz, so only that light gets the two-sprite collection. The other
        // parts are created bare.
        Sprite<tk2dSprite>(Kid(g, "Parafuso", "ColliderSobe", "ColliderDesce", "Aparelho/Luz"), "luzVermelha", "luzVerde");
        return g.AddComponent<BaggageCarouselController>();
    }

    static CrateController Crate(float x, float y)
    {
        var g = Obj("Caixa", null, x, y);
        Box(g, 20, 20);
        g.AddComponent<Rigidbody>();
        Kid(g, "CaixaSprite").AddComponent<tk2dClippedSprite>();
        Kid(g, "Sombra").AddComponent<tk2dSprite>();
        // The candy is a disabled CandyController on a trigger box under Bonus. The smash test
        // expects its collider and pulser on only some time after the break.
        var candy = Kid(g, "Bonus/Doce");
        Box(candy, 10, 10, true);
        candy.AddComponent<TransformPulser>();
        candy.AddComponent<CandyController>().enabled = false;
        // Interaction points sit 30 to either side of the crate.
        Obj("LeftInteractionPoint", g, -30);
        Obj("RightInteractionPoint", g, 30);
        return g.AddComponent<CrateController>();
    }

    [Fact]
    public void CarouselSwitchesDirectionAndStopsOnCommandAndCarriesACrate()
    {
        BaggageCarouselController belt = null;
        CrateController crate = null;
        int done = 0;
        // count is passed as @onComplete, so done counts completions.
        var count = (Action<object>)(_ => done++);
        Load(() => { belt = Carousel(); crate = Crate(300, 8.5f); });
        Run(2);
        // After two seconds the belt runs at state -1 with force -50. The crate then moves about
        // 50 to the left in the next second, matching that force.
        Assert.Equal((-50f, -1), (MathF.Round(belt.Force), belt.State));
        float x = crate.transform.position.x;
        Run(1);
        Assert.InRange(crate.transform.position.x, x - 51, x - 49);
        // SwitchDirection completes only after more than half a second. done is still 0 at 0.5 s
        // and 1 by 2.5 s, with the force now +50 and a single Esteira sound played.
        belt.Execute(Cmd("Action", "SwitchDirection", "@onComplete", count));
        Run(0.5f);
        Assert.Equal(0, done);
        Run(2);
        Assert.Equal((1, 1, 50f), (done, belt.State, MathF.Round(belt.Force)));
        Assert.Equal(new[] { "Esteira" }, Sounds);
        // SwitchActive zeroes the force at once, before any frame. It completes within three
        // seconds at state 0, after which the crate stays put to three decimals.
        belt.Execute(Cmd("Action", "SwitchActive", "@onComplete", count));
        Assert.Equal(0, belt.Force);
        Run(3);
        Assert.Equal((2, 0), (done, belt.State));
        x = crate.transform.position.x;
        Run(0.5f);
        Assert.Equal(x, crate.transform.position.x, 3);
    }

    [Fact]
    public void CrateSmashedFromTheLeftBreaksAndShowsItsCandy()
    {
        CrateController crate = null;
        Load(() => crate = Crate(100, 0));
        Run(0.2f);
        var checkpoint = Managers.Get<Assets.Scripts.Managers.CheckpointManager>();
        checkpoint.SetCheckpoint();
        var candy = crate.transform.Find("Bonus/Doce");
        Assert.False(On(crate, "Bonus"));
        // The point (50, 0) is left of the crate at x 100. Interact returns true and turns the
        // crate's collider off at once.
        Assert.True(crate.Interact(new Vector3(50, 0, 0)));
        Assert.False(crate.collider.enabled);
        Run(0.3f);
        Assert.Equal((1, false, true, false), (crate.State, On(crate, "CaixaSprite"), On(crate, "Bonus"), candy.collider.enabled));
        // After 0.3 s the clip rect keeps the part of the sprite from x 0.5 to 1, while the
        // candy's collider is still off.
        Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), crate.transform.Find("CaixaSprite").GetComponent<tk2dClippedSprite>().ClipRect);
        Run(0.5f);
        // The candy's collider and pulser come on only 0.5 s after that.
        Assert.Equal((true, true), (candy.collider.enabled, candy.GetComponent<TransformPulser>().IsActive));
        // restored at a checkpoint load, it breaks again and a later checkpoint restores it again
        checkpoint.LoadCheckpoint();
        checkpoint.SetCheckpoint();
        crate.Interact(new Vector3(50, 0, 0));
        Run(0.3f);
        checkpoint.LoadCheckpoint();
        Assert.Equal((0, true, true), (crate.State, On(crate, "CaixaSprite"), crate.collider.enabled));
    }

    static ClawController claw;
    static Transform clawBase;
    static int clawDone;

    static void Claw()
    {
        // clawDone is static, so each build of the claw resets it.
        clawDone = 0;
        var g = Obj("Garra");
        Kid(g, "Move/Corrente").AddComponent<tk2dTiledSprite>();
        // Kid returns Move/Base, so clawBase is the base under Move, next to Roldana. Grabbed and
        // spawned objects are found parented to it.
        clawBase = Kid(g, "Move/Roldana", "Move/Base").transform;
        var body = Kid(clawBase.gameObject, "CorpoGarra/CorpoGarraSprite");
        // as the example host hangs it: the members, narrower than the body, just below it
        var members = Obj("MembrosGarra", body.transform.parent.gameObject, 0, -30);
        foreach (var t in new[] { body, members })
        {
            t.AddComponent<TriggerAcessor>();
            // Each part reports trigger contact through a TriggerAcessor. The grab test moves a
            // box into the body and then into the members before the claw holds it.
            Box(t, t == body ? 40 : 10, 10, true);
        }
        foreach (var p in new[] { "GarraEsquerda/Frente", "GarraEsquerda/Fundo", "GarraDireita/Frente", "GarraDireita/Fundo" })
            Kid(members, p).transform.localEulerAngles = new Vector3(0, 0, 180);
        // Three stops, at x 0, 100 and 200 and 100 below the claw. claw.State in the cycle test
        // ranges over 0 to 2.
        for (int i = 0; i < 3; i++) Obj("Stop" + i, Kid(g, "Stops"), i * 100, -100);
        var bau = Kid(g, "Baus/Bau");
        bau.AddComponent<Rigidbody>();
        claw = g.AddComponent<ClawController>();
        // SpawnObjects is the Baus folder holding Bau. Spawned copies appear under clawBase as
        // Bau(Clone).
        claw.SpawnObjects = bau.transform.parent;
        (claw.MoveSound, claw.StopSound, claw.ErrorSound) = ("Move", "Stop", "Erro");
    }

    static void Claw(string action, params object[] more)
    {
        var d = Cmd(more);
        if (action != null) d["Action"] = action;
        d["@onComplete"] = (Action<object>)(_ => clawDone++);
        claw.Execute(d);
    }

    [Fact]
    public void ClawMovesBetweenItsStopsAndCyclesAroundTheEnds()
    {
        Load(Claw);
        Assert.Equal(0, claw.State);
        // MoveNext from stop 0 reaches stop 1 within 1.1 s, calls back once, and plays Move then
        // Stop.
        Claw("MoveNext");
        Run(1.1f);
        Assert.Equal((1, 1), (claw.State, clawDone));
        Assert.Equal(new[] { "Move", "Stop" }, Sounds);
        // From stop 1, the first MovePrevious reaches 0. The second, from 0, wraps around to 2
        // within 2.1 s.
        Claw("MovePrevious");
        Run(1.1f);
        Claw("MovePrevious");
        Run(2.1f);
        Assert.Equal(2, claw.State);
        // MoveNextCycle from stop 2 ends at 1 within 1.5 s with one more callback, leaving a
        // Bau(Clone) under the base.
        Claw("MoveNextCycle");
        Run(1.5f);
        Assert.Equal((1, 4, "Bau(Clone)"), (claw.State, clawDone, clawBase.Find("Bau(Clone)").name));
        Claw("MoveNextSimpleCycle");
        Run(2.5f);
        Claw("Grab");
        Assert.Equal(5, clawDone);
        Run(0.7f);
        Assert.Equal(1, claw.State);
        // MovePreviousCycle from 1 reaches 0 within one frame. A second one from 0 ends back at 1
        // after 1.2 s, with the count at 8.
        Claw("MovePreviousCycle");
        Step();
        Assert.Equal(0, claw.State);
        Claw("MovePreviousCycle");
        Run(1.2f);
        Assert.Equal((1, 8), (claw.State, clawDone));
        // MovePreviousSimpleCycle from 1 shows state 2 after a single frame.
        Claw("MovePreviousSimpleCycle");
        Step();
        Assert.Equal(2, claw.State);
        Run(1.1f);
        var held = clawBase.Find("Bau(Clone)").rigidbody;
        // DropAndCycle sets state 1 and calls back at once, with the held chest's gravity already
        // on. After 3.9 s a Bau(Clone) under the base has gravity off and the count is 10.
        Claw("DropAndCycle");
        Assert.Equal((1, 9, true), (claw.State, clawDone, held.useGravity));
        Run(3.9f);
        Assert.Equal((1, 10, false), (claw.State, clawDone, clawBase.Find("Bau(Clone)").rigidbody.useGravity));
    }

    [Fact]
    public void ClawGrabsWhatItTouchesDropsItSpawnsAndAnswersEveryOtherAction()
    {
        Load(Claw);
        var box = Obj("Caixote", null, 500, 500);
        box.tag = "Grabbable";
        Box(box, 5, 5);
        box.AddComponent<Rigidbody>().useGravity = false;
        claw.GetComponentInChildren<tk2dTiledSprite>().dimensions = new Vector2(0, 50);
        // MoveNext, sent while Grab is running, plays Erro.
        Claw("Grab");
        Claw("MoveNext");
        Assert.Contains("Erro", Sounds);
        Run(0.3f);
        // The box is moved into the body's trigger and then into the members' trigger, one frame
        // each, and ends up parented to clawBase.
        foreach (var part in new[] { "CorpoGarra/CorpoGarraSprite", "CorpoGarra/MembrosGarra" })
        {
            box.transform.position = clawBase.Find(part).position;
            Step();
        }
        Assert.Equal(clawBase, box.transform.parent);
        Run(1);
        // After a second, both Grab and the rejected MoveNext have called back, and the claw is
        // still at stop 0.
        Assert.Equal((2, 0), (clawDone, claw.State));
        // DropObject and ReleaseClaw with Index 2 both call back but leave the box held.
        // DropObject without an Index unparents the box and turns its gravity on.
        Claw("DropObject", "Index", 2);
        Claw("ReleaseClaw", "Index", 2);
        Assert.Equal((clawBase, 4), (box.transform.parent, clawDone));
        Claw("DropObject");
        Assert.True(box.transform.parent == null && box.GetComponent<Rigidbody>().useGravity);
        Run(0.3f);
        Claw("Spawn");
        var spawned = clawBase.Find("Bau(Clone)").rigidbody;
        Assert.Equal((6, false), (clawDone, spawned.useGravity));
        Claw("ReleaseClaw");
        Assert.True(spawned.useGravity);
        Run(1.3f);
        // The count reaches 8 with the Spawn, ReleaseClaw and None callbacks.
        Claw("None");
        Assert.Equal(8, clawDone);
        // A command with no Action has not called back after 1.4 s. After Dance runs 1.8 s, the
        // count has risen by two, to 10.
        Claw(null);
        Run(1.4f);
        Assert.Equal(8, clawDone);
        Run(0.2f);
        Claw("Dance");
        Run(1.8f);
        Assert.Equal(10, clawDone);
        // Sent back to back, MoveNext and ReleaseClaw add only one callback by the time of the
        // assert.
        Claw("MoveNext");
        Claw("ReleaseClaw");
        Assert.Equal(11, clawDone);
    }

    [Fact]
    public void TheClawGrabsAFigureThatWalksIntoItAndDropsItAgain()
    {
        // hung with its body at Mini's head, just right of her
        var characters = Level(l => { Claw(); claw.transform.position = new Vector3(-150, 38, 75); }).Characters;
        var mini = characters.SelectedCharacter;
        Claw("Grab");
        // Within a second of this click, the test expects Mini to be in CharacterBeingGrabbed and
        // parented to clawBase.
        characters.HandleClick(new Vector3(542, 394));
        Run(1);
        Assert.Equal((typeof(CharacterBeingGrabbed), clawBase), (mini.CurrentStateType, mini.transform.parent));
        Claw("DropObject");
        Run(1);
        Assert.Equal(typeof(CharacterStandingStill), mini.CurrentStateType);
        Assert.NotEqual(clawBase, mini.transform.parent);
    }

    static CommandHubController hub;
    static Recorder[] outs;

    static void Hub()
    {
        // Two recorders, A and B. The elevator test appends a third target after them.
        outs = new[] { Rec("A"), Rec("B") };
        hub = Obj("Hub").AddComponent<CommandHubController>();
        (hub.Targets, hub.NumberOfActivators, hub.IsActive) = (outs.Select(o => o.transform).ToArray(), 2, true);
        hub.DefaultActivatorStates = new[] { false, true };
        hub.DefaultCommandValues = new CommandHubController.Row { Columns = new[] { 9, 9, 0 } };
        hub.CommandValuesTable = new[] { new[] { 0, 0, 0 }, new[] { 1, 0, 0 }, new[] { 0, 2, 0 }, new[] { 1, 2, 2 } }
            .Select(c => new CommandHubController.Row { Columns = c }).ToArray();
    }

    static object[] Stops => outs.Select(o => o.Got.Last()["stop"]).ToArray();

    [Fact]
    public void HubSendsItsTruthTableRowToItsTargetsAndAnElevatorGoesToTheStopOrStateItIsGiven()
    {
        ElevatorControler lift = null;
        Load(() =>
        {
            Hub();
            var g = Obj("Elevador");
            lift = Elevator(g, Obj("Meio", g, 0, 100).transform);
            hub.Targets = hub.Targets.Append(g.transform).ToArray();
        });
        Step();
        Assert.Equal((2, 200f), (hub.State, Y(lift, "Base")));
        // Ids are 1-based: id 1 sets activator 0, giving state 3 and row {1, 2, 2}. A and B get
        // stops 1 and 2, each command carries "hub", and the elevator goes to stop 2.
        hub.Execute(Cmd("id", 1, "state", true));
        Assert.Equal((3, true), (hub.State, (bool)outs[0].Got.Last()["hub"]));
        Assert.Equal(new object[] { 1, 2 }, Stops);
        Run(2.1f);
        Assert.Equal((2, 0f, 300f), (lift.State, Y(lift, "Base"), lift.GetComponentInChildren<tk2dTiledSprite>().dimensions.y));
        Assert.Equal(new[] { "Corrente", "Batida" }, Sounds);
        lift.Execute(Cmd("state", false));
        Run(2.1f);
        Assert.Equal((0, 200f), (lift.State, Y(lift, "Base")));
        lift.Execute(null);
        Run(2.1f);
        Assert.Equal((1, 100f), (lift.State, Y(lift, "Base")));
        // id 2 clears activator 1, giving state 1 and row {1, 0, 0}.
        hub.Execute(Cmd("id", 2, "state", false));
        Assert.Equal(new object[] { 1, 0 }, Stops);
        // id 0 sends DefaultCommandValues (9, 9) without changing the state, which is still 1 at
        // the end.
        hub.Execute(Cmd("id", 0, "state", false));
        Assert.Equal(new object[] { 9, 9 }, Stops);
        // id 3 and a command that is not a dictionary send nothing, so B's count stays at the 4 it
        // reached with ids 1, 2 and 0.
        hub.Execute(Cmd("id", 3, "state", true));
        hub.Execute("not a package");
        Assert.Equal((1, 4), (hub.State, outs[1].Got.Count));
    }

    [Fact]
    public void MuxPassesEachCommandToTheTargetItsIdSelectsWhileActive()
    {
        CommandMuxController mux = null;
        Load(() =>
        {
            Hub();
            mux = Obj("Mux").AddComponent<CommandMuxController>();
            (mux.Targets, mux.IsActive) = (hub.Targets, true);
        });
        // Ids are 1-based here too: id 2 reaches only B and id 1 reaches A, each command carrying
        // its state.
        mux.Execute(Cmd("id", 2, "state", true));
        Assert.Equal((0, true), (outs[0].Got.Count, (bool)outs[1].Got.Single()["state"]));
        mux.Execute(Cmd("id", 1, "state", false));
        Assert.False((bool)outs[0].Got.Single()["state"]);
        // id 0 switches the mux itself. Once it is set false, the id 1 command is dropped (id 5
        // has no target). Setting id 0 true again lets the next id 1 command reach A.
        foreach (var (id, state) in new[] { (0, false), (1, true), (5, true) }) mux.Execute(Cmd("id", id, "state", state));
        Assert.Single(outs[0].Got);
        mux.Execute(Cmd("id", 0, "state", true));
        mux.Execute(Cmd("id", 1, "state", true));
        Assert.Equal(2, outs[0].Got.Count);
    }

    [Fact]
    public void AutoCommandFiresItsTargetsEveryInterval()
    {
        Recorder a = null, b = null;
        Load(() =>
        {
            (a, b) = (Rec("A"), Rec("B"));
            var auto = Obj("Auto").AddComponent<AutoCommandController>();
            (auto.Target, auto.Targets, auto.ExecutionInterval) = (a.transform, new[] { b.transform }, 1);
        });
        // Nothing fires in the first 0.9 s. By 3.1 s each target has received three commands, one
        // per elapsed second.
        Run(0.9f);
        Assert.Empty(a.Got);
        Run(2.2f);
        Assert.Equal((3, 3), (a.Got.Count, b.Got.Count));
    }

    static WeightScaleControler Scale(Weights most, GameObject target, params GameObject[] targets)
    {
        var g = Obj("Balanca");
        // The scale is a 100 by 20 trigger with a TriggerActivator, so figures within 50 of its
        // centre are on it.
        Box(g, 100, 20, true);
        g.AddComponent<TriggerActivator>();
        Sprite<tk2dSprite>(Kid(g, "BalancaFundo/BalancaMostrador"),
            "Lab_BalancaMostradorBranco", "Lab_BalancaMostradorVermelho", "Lab_BalancaMostradorAmarelo", "Lab_BalancaMostradorVerde");
        foreach (var p in new[] { "BalancaFundo/BalancaAgulha", "BalancaPrato", "BalancaPrato/BarraCor", "BalancaPrato/Barra" })
            Kid(g, p).AddComponent<tk2dSprite>();
        var scale = g.AddComponent<WeightScaleControler>();
        (scale.Target, scale.Targets, scale.MaximumWeight) = (target, targets, most);
        return scale;
    }

    [Fact]
    public void ScaleFiresItsTargetsWhenTheFullWeightStandsOnItAndAgainWhenItLeaves()
    {
        WeightScaleControler scale = null;
        Recorder first = null, second = null;
        Character ini = null, mo = null;
        Load(() =>
        {
            (first, second) = (Rec("Porta"), Rec("Ponte"));
            scale = Scale(Weights.Mini | Weights.Ini, first.gameObject, second.gameObject);
            // Mini starts on the scale at x -30, while Ini (300) and Mo (600) start off it.
            Figure<Mini>(-30);
            (ini, mo) = (Figure<Ini>(300), Figure<Mo>(600));
        });
        var checkpoint = Managers.Get<Assets.Scripts.Managers.CheckpointManager>();
        checkpoint.SetCheckpoint();
        // With only Mini on the scale nothing fires. One ManivelaPosicao sound plays and the dial
        // shows its third sprite.
        Run(1.1f);
        Assert.Empty(first.Got);
        Assert.Equal(new[] { "ManivelaPosicao" }, Sounds);
        Assert.Equal("Lab_BalancaMostradorAmarelo", Sprite(scale, "BalancaFundo/BalancaMostrador"));
        // Ini joining completes Mini|Ini, giving state 1. The door recorder gets one command with
        // Gears set, and the other target's command has no Gears key.
        ini.transform.position = new Vector3(30, 0, 0);
        Run(1.1f);
        Assert.Equal((1, 1, true, false), (scale.State, first.Got.Count, first.Got[0]["Gears"] != null, second.Got[0].ContainsKey("Gears")));
        // Mo adding more weight sends nothing new and plays just one more sound.
        mo.transform.position = Vector3.zero;
        Run(1.1f);
        Assert.Equal((1, 2), (first.Got.Count, Sounds.Count));
        // With Mini and Mo still on, the scale keeps state 1.
        ini.transform.position = new Vector3(300, 0, 0);
        Run(1.1f);
        Assert.Equal((1, 1), (scale.State, first.Got.Count));
        // With Mini alone, the scale returns to 0 and sends a second command to each target.
        ini.transform.position = mo.transform.position = new Vector3(300, 0, 0);
        Run(1.1f);
        Assert.Equal((0, 2, 2), (scale.State, first.Got.Count, second.Got.Count));
        ini.transform.position = new Vector3(30, 0, 0);
        Run(1.1f);
        Assert.Equal((1, 3), (scale.State, first.Got.Count));
        // The checkpoint was set before the full weight stood on the scale, so loading it gives
        // state 0.
        checkpoint.LoadCheckpoint();
        Assert.Equal(0, scale.State);
    }

    [Fact]
    public void ACheckpointLoadShowsClosedDoorsBridgeAndLiftAndAnEmptyScale()
    {
        WeightScaleControler scale = null;
        ElevatorControler lift = null;
        Character mini = null, mo = null;
        Load(() =>
        {
            Doors();
            // This scale waits for Mo and drives the sliding door.
            scale = Scale(Weights.Mo, slide.gameObject);
            lift = Elevator(Obj("Elevador"));
            (mini, mo) = (Figure<Mini>(300), Figure<Mo>(0));
        });
        Step();
        var checkpoint = Managers.Get<Assets.Scripts.Managers.CheckpointManager>();
        checkpoint.SetCheckpoint();
        // Mo at x 0 stands on the scale and opens the sliding door, so only the door, the bridge
        // and the lift get commands.
        door.Execute(null);
        bridge.Execute(null);
        lift.Execute(null);
        Run(3.1f);
        Assert.Equal((1, 1, 1, 1, 1), (door.State, slide.State, bridge.State, lift.State, scale.State));
        // The door is toggled again and left mid-move before the load.
        door.Execute(null);
        Run(1);
        // The load shows every device at state 0, the sliding door's collision back on, and the
        // door sprite at y 0.
        checkpoint.LoadCheckpoint();
        Assert.Equal((0, 0, 0, 0, 0, true, 0f), (door.State, slide.State, bridge.State, lift.State, scale.State, On(slide, "Colisao"), Y(door, "PortaSprite")));
        (mini.transform.position, mo.transform.position) = (Vector3.zero, new Vector3(300, 0, 0));
        // Mini, not Mo, on the scale leaves the sliding door shut.
        Run(3.1f);
        Assert.Equal((0, true), (slide.State, On(slide, "Colisao")));
        (mini.transform.position, mo.transform.position) = (new Vector3(300, 0, 0), Vector3.zero);
        // With Mo back on, the scale and the sliding door reach state 1 again.
        Run(3.1f);
        Assert.Equal((1, 1), (slide.State, scale.State));
    }

    /// <summary>
    /// target may be null, in which case only Targets is set.
    /// </summary>
    static T Switch<T>(GameObject g, Recorder target, params GameObject[] targets) where T : SwitchControllerBase
    {
        var s = g.AddComponent<T>();
        (s.Target, s.Targets) = (target ? target.gameObject : null, targets);
        return s;
    }

    // A lever's box: positions, handle and lights, with the sprite names of its kind.
    static GameObject Lever(string name, params string[] sprites)
    {
        var g = Obj(name);
        // Kid returns LuzSpirte/LuzAura, so only the aura gets a plain sprite here. LuzSpirte gets
        // its own collection below.
        Kid(g, "ActivatePosition", "DeactivatePosition", "InteractPosition", "DeactivatedLeaverTransform", "LuzSpirte/LuzAura").AddComponent<tk2dSprite>();
        // ActivatedLeaverTransform is 5 to the right of the box. The switch test finds the handle
        // at x 5 once the lever is activated.
        Obj("ActivatedLeaverTransform", g, 5);
        // Names 0 and 1 go to the handle and names 2 and 3 to the light.
        Sprite<tk2dSprite>(Kid(g, "Manopla"), sprites[0], sprites[1]);
        Sprite<tk2dSprite>(Kid(g, "LuzSpirte"), sprites[2], sprites[3]);
        return g;
    }

    /// <summary>
    /// Handle sprite names first, then light sprite names, in the order Lever reads them.
    /// </summary>
    static readonly string[] lab = { "Lab_ManivelaManoplaAtiva", "Lab_ManivelaManoplaDes", "manivelaElevador_LuzVerde", "manivelaElevador_LuzVerm" };

    [Fact]
    public void EachKindOfSwitchSendsItsStateToItsTargetAndShowsIt()
    {
        SwitchController lever = null;
        HydroSwitchController hydro = null;
        WaterTapController tap = null;
        PositionSwitchController panel = null;
        Recorder door = null, a = null;
        Load(() =>
        {
            (lever = Switch<SwitchController>(Lever("Alavanca", lab), door = Rec("Porta"))).SwitchId = 4;
            // Kid returns Base/RegistroSprite. Two parents up is Registro, the object the switch
            // is added to.
            hydro = Switch<HydroSwitchController>(Kid(Obj("Registro"), "ActivatePosition", "DeactivatePosition", "Base/RegistroSprite").transform.parent.parent.gameObject, a = Rec("A"));
            hydro.transform.Find("Base/RegistroSprite").gameObject.AddComponent<tk2dSprite>();
            var g = Kid(Obj("Torneira"), "ActivatePosition", "DeactivatePosition", "Base/RegistroSprite");
            g.AddComponent<tk2dSpriteAnimator>();
            tap = Switch<WaterTapController>(g.transform.parent.parent.gameObject, a);
            (g = Obj("Painel")).AddComponent<tk2dSprite>();
            // RandomFlash starts with an empty target array.
            g.AddComponent<RandomFlash>().Targets = new GameObject[0];
            var light = Kid(g, "BaseSprite/InteractPosition", "BaseSprite/FundoLuz1", "BaseSprite/Luz1");
            light.AddComponent<tk2dSprite>();
            light.AddComponent<ColorPulser>();
            panel = Switch<PositionSwitchController>(g, a);
        });
        Step();
        // Before any use, the lever shows lab[3] and the panel's light is off.
        Assert.Equal(("manivelaElevador_LuzVerm", false), (Sprite(lever, "LuzSpirte"), On(panel, "BaseSprite/Luz1")));
        // Each Interact returns true. Commands arrive between 0.3 and 0.4 s, and the lever's
        // command carries its SwitchId 4 and state true.
        foreach (var s in new SwitchControllerBase[] { lever, hydro, tap, panel }) Assert.True(s.Interact());
        Run(0.3f);
        Assert.Empty(door.Got);
        Run(0.1f);
        Assert.Equal(new Dict { { "id", 4 }, { "state", true } }, door.Got[0]);
        Assert.Equal((1, "manivelaElevador_LuzVerde", 5f), (lever.State, Sprite(lever, "LuzSpirte"), lever.transform.Find("Manopla").position.x));
        Assert.Equal(lever.transform.Find("DeactivatePosition"), lever.GetInteractionTransform(Vector3.zero));
        // A, shared by hydro, tap and panel, gets three true states, and the first carries
        // @ignoreCheckpoint.
        Assert.Equal((3, true), (a.Got.Count(c => (bool)c["state"]), (bool)a.Got[0]["@ignoreCheckpoint"]));
        Assert.Equal((true, true), (On(panel, "BaseSprite/Luz1"), panel.GetComponent<RandomFlash>().IsActive));
        var registro = tap.transform.Find("Base/RegistroSprite");
        Assert.Equal(1f, registro.localScale.x);
        Assert.NotEqual(0, hydro.transform.Find("Base").localPosition.y);
        // Each of the four switches plays Manivela once.
        Assert.Equal(4, Sounds.Count(s => s == "Manivela"));
        // Interact(false) turns the lever off, which sends state false as the door recorder's
        // second command.
        lever.Interact(false);
        hydro.Interact();
        Run(0.4f);
        Assert.Equal((false, false), ((bool)door.Got[1]["state"], (bool)a.Got[3]["state"]));
        // Another Interact(false), then two Interact calls with ExecuteOnce set, add one command
        // in all and leave the lever at state 0.
        lever.Interact(false);
        lever.ExecuteOnce = true;
        for (int i = 0; i < 2; i++) { lever.Interact(); Run(0.4f); }
        Assert.Equal((3, 0), (door.Got.Count, lever.State));
    }

    [Fact]
    public void ButtonAndAirportLeverWaitUntilTheirTargetIsDone()
    {
        ButtonController button = null;
        AirportSwitchController lever = null;
        BaggageCarouselController belt = null, other = null;
        // sw is the button's command parameters, so pressing it sends SwitchActive to its belt.
        var sw = new[] { new CommandParameter { Key = "Action", StringValue = "SwitchActive" } };
        Load(() =>
        {
            var g = Obj("Botao");
            Kid(g, "Fundo/LuzVermelha/LuzSprite", "Fundo/LuzVerde/LuzSprite", "Base/BotaoBase/InteractPosition", "Fundo/Indicador").AddComponent<TransformPulser>();
            (button = Switch<ButtonController>(g, null, (belt = Carousel()).gameObject)).WaitForFeedback = true;
            button.ActivateCommandParameters = sw;
            (g = Lever("Alavanca", "manivelaAlavancaVerdeOn", "manivelaAlavancaVermelhaOn", "manivelaLuzVerde", "manivelaLuzVermelha")).AddComponent<tk2dSprite>();
            Kid(g, "Frente").AddComponent<tk2dSprite>();
            // The lever drives the second belt with SwitchDirection.
            lever = Switch<AirportSwitchController>(g, null, (other = Carousel()).gameObject);
            (lever.DeactivateOnFeedback, lever.InitialState) = (true, SwitchControllerBase.SwitchStates.Activated);
            lever.CommandParameters = new[] { new CommandParameter { Key = "Action", StringValue = "SwitchDirection" } };
        });
        Run(2);
        // After the first two seconds, the lever reads state 0.
        Assert.Equal(0, lever.State);
        Assert.True(button.Interact() && lever.Interact());
        Run(0.5f);
        // While its belt works, the button reports IsWaiting, shows LuzVerde but not LuzVermelha,
        // and pulses. The lever is at 1 and refuses another Interact.
        Assert.Equal((true, false, true, false), (button.IsWaiting, belt.IsActive, On(button, "Fundo/LuzVerde/LuzSprite"), On(button, "Fundo/LuzVermelha/LuzSprite")));
        Assert.True(button.GetComponentInChildren<TransformPulser>().IsActive);
        Assert.Equal((1, "manivelaLuzVerde", false), (lever.State, Sprite(lever, "LuzSpirte"), lever.Interact()));
        // Once the belts finish, the button stops waiting with its belt at state 0. The lever
        // drops to 0 with its belt at state 1 and accepts Interact again.
        Run(2);
        Assert.Equal((false, 0), (button.IsWaiting, belt.State));
        Assert.Equal((0, 1, "manivelaLuzVermelha"), (lever.State, other.State, Sprite(lever, "LuzSpirte")));
        Assert.True(lever.Interact());
    }

    [Fact]
    public void OnePositionLeverWithADurationSendsOnlyItsIdAndSpringsBack()
    {
        OnePositionSwitchController timed = null, plain = null;
        Recorder a = null, b = null;
        Load(() =>
        {
            // With a Duration of 1, timed sends only its id 2 and no state. plain sends state
            // true.
            timed = Switch<OnePositionSwitchController>(Lever("Temporizada", lab), a = Rec("A"));
            (timed.Duration, timed.SwitchId) = (1, 2);
            plain = Switch<OnePositionSwitchController>(Lever("Simples", lab), b = Rec("B"));
        });
        Step();
        timed.Interact();
        plain.Interact();
        Run(0.4f);
        Assert.Equal(new Dict { { "id", 2 } }, a.Got.Single());
        Assert.Equal((true, "manivelaElevador_LuzVerde"), ((bool)b.Got.Single()["state"], Sprite(timed, "LuzSpirte")));
        // After the one-second duration, timed's light turns back, and a second Interact sends id
        // 2 again.
        Run(1);
        Assert.Equal("manivelaElevador_LuzVerm", Sprite(timed, "LuzSpirte"));
        timed.Interact();
        Run(0.4f);
        Assert.Equal(2, a.Got.Count);
    }
}

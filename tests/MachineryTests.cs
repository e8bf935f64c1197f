using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Fentenix;
using UnityEngine;
using Xunit;
using Dict = System.Collections.Generic.Dictionary<string, object>;

// Builds one level in code, as the engine would load it, with what every level holds.
internal static class Lvl
{
    public static void Load(Action build, string scene = "Level")
    {
        EngineHost.Reset();
        AudioController.Played.Clear();
        // One clock drives the tweens, and none is left from an earlier test.
        Managers.RegisterManagers();
        var ticker = Managers.Get<TweenerManager>().UnityTicker;
        TweenNano.defaultTicker = ticker;
        TweenNano._isInitialized = true;
        ticker.Tick -= TweenNano._updateRoot;
        ticker.Tick += TweenNano._updateRoot;
        var last = TweenNano.delayedCall(1e9, null);
        while (last._prev != null) last._prev.kill();
        last.kill();
        Managers.Get<ControllerManager>().ClearCache();
        Scene(scene, build);
        EngineHost.LoadScene(scene);
    }

    public static void Scene(string name, Action build)
    {
        EngineHost.RegisterScene(name, () =>
        {
            Obj("Managers").AddComponent<Managers>();
            var controllers = Obj("Controllers");
            Obj("CharactersController", controllers);
            var cam = Obj("CameraController", controllers);
            cam.SetActive(false);
            cam.AddComponent<CameraController>();
            Obj("MainCamera", cam).AddComponent<Camera>();
            Obj("HudCamera", cam).AddComponent<Camera>();
            build();
        });
    }

    public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        if (parent) g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    // The child at a path of names, made where missing.
    public static GameObject Kid(GameObject parent, string path)
    {
        foreach (var name in path.Split('/'))
        {
            var t = parent.transform.Find(name);
            parent = t ? t.gameObject : Obj(name, parent);
        }
        return parent;
    }

    public static T Sprite<T>(GameObject g, params string[] names) where T : tk2dBaseSprite
    {
        var s = g.AddComponent<T>();
        s.Collection = new tk2dSpriteCollectionData(names);
        return s;
    }

    public static BoxCollider Box(GameObject g, float w, float h, bool trigger = false)
    {
        var b = g.AddComponent<BoxCollider>();
        b.size = new Vector3(w, h, 10);
        b.isTrigger = trigger;
        return b;
    }

    // A figure standing where it is put, with the parts Character looks up.
    public static T Figure<T>(float x, float y) where T : Character
    {
        var g = Obj(typeof(T).Name, null, x, y);
        g.tag = "Player";
        g.AddComponent<tk2dSprite>();
        g.AddComponent<tk2dSpriteAnimator>();
        Kid(g, "Particulas/Principal").AddComponent<ParticleSystem>();
        Kid(g, "Particulas/Seta");
        Kid(g, "Buttons");
        Kid(g, "BalloonPosition");
        Box(g, 20, 40);
        g.AddComponent<Rigidbody>().useGravity = false;
        var c = g.AddComponent<T>();
        c.StartActive = true;
        return c;
    }

    public static string Sprite(GameObject g) => g.GetComponent<tk2dBaseSprite>().CurrentSprite.name;
}

// A target that keeps every command it is given.
public class Recorder : MonoBehaviour, ICommand
{
    public readonly List<IDictionary<string, object>> Got = new List<IDictionary<string, object>>();
    public void Execute(object state) => Got.Add(state as IDictionary<string, object>);
}

public class MachineryTests
{
    static Dict Cmd(params object[] kv)
    {
        var d = new Dict();
        for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
        return d;
    }

    static DoorControler door;
    static Transform doorSprite;
    static ParticleSystem dust;

    static GameObject Door()
    {
        var g = Lvl.Obj("Porta");
        Lvl.Obj("Opened", g, 0, 100);
        Lvl.Obj("Closed", g);
        doorSprite = Lvl.Obj("PortaSprite", g).transform;
        dust = Lvl.Obj("PoeiraPorta", g).AddComponent<ParticleSystem>();
        door = g.AddComponent<DoorControler>();
        return g;
    }

    [Fact]
    public void DoorOpensOnCommandAndClosesOnTheNext()
    {
        Lvl.Load(() => Door());
        EngineHost.Step(0.02f);
        door.Execute(null);
        EngineHost.Run(1);
        Assert.Equal(0, door.State);
        Assert.True(doorSprite.position.y > 0 && doorSprite.position.y < 100);
        EngineHost.Run(1.1f);
        Assert.Equal(1, door.State);
        Assert.Equal(new Vector3(0, 100, 0), doorSprite.position);
        Assert.False(dust.isPlaying);
        Assert.Equal(new[] { "PortaPedra", "Batida" }, AudioController.Played);
        door.Execute(Cmd("@ignoreCheckpoint", true));
        EngineHost.Run(2.1f);
        Assert.Equal(0, door.State);
        Assert.Equal(Vector3.zero, doorSprite.position);
    }

    [Fact]
    public void SlidingDoorOpensItsWayAtOnceAndReportsWhenStill()
    {
        SlidingDoorControler slide = null;
        GameObject wall = null, green = null;
        Lvl.Load(() =>
        {
            var g = Lvl.Obj("PortaDeslizante");
            Lvl.Kid(g, "PortaMove/PortaMoveSobe");
            wall = Lvl.Kid(g, "Colisao");
            green = Lvl.Kid(g, "LuzAtivo");
            Lvl.Kid(g, "LuzDesativo");
            slide = g.AddComponent<SlidingDoorControler>();
            slide.ActiveLightDoor = Lvl.Obj("LuzPortaAtiva").transform;
            slide.DeactiveLightDoor = Lvl.Obj("LuzPortaDesativa").transform;
        });
        EngineHost.Step(0.02f);
        AudioController.Played.Clear();
        Assert.True(wall.activeSelf);
        Assert.False(green.activeSelf);
        slide.Execute(Cmd());
        Assert.False(wall.activeSelf);
        Assert.True(green.activeSelf);
        Assert.False(slide.DeactiveLightDoor.gameObject.activeSelf);
        EngineHost.Run(2.1f);
        Assert.Equal(1, slide.State);
        Assert.Equal(new[] { "PortaPedra", "Batida" }, AudioController.Played);
    }

    [Fact]
    public void ElevatorGoesToTheStopOrStateItIsGivenElseToTheNext()
    {
        ElevatorControler lift = null;
        Transform cabin = null;
        tk2dTiledSprite chain = null;
        Lvl.Load(() =>
        {
            var g = Lvl.Obj("Elevador");
            cabin = Lvl.Kid(g, "Base").transform;
            Lvl.Obj("Min", g, 0, 200);
            Lvl.Obj("Max", g, 0, 0);
            chain = Lvl.Obj("Corrente", g, 0, 300).AddComponent<tk2dTiledSprite>();
            lift = g.AddComponent<ElevatorControler>();
            lift.CustomStops = new[] { Lvl.Obj("Meio", g, 0, 100).transform };
        });
        EngineHost.Step(0.02f);
        Assert.Equal(200, cabin.position.y, 3);
        lift.Execute(Cmd("stop", 2));
        EngineHost.Run(2.1f);
        Assert.Equal(0, cabin.position.y, 3);
        Assert.Equal(300, chain.dimensions.y, 3);
        Assert.Equal(2, lift.State);
        Assert.Equal(new[] { "Corrente", "Batida" }, AudioController.Played);
        lift.Execute(Cmd("state", false));
        EngineHost.Run(2.1f);
        Assert.Equal(200, cabin.position.y, 3);
        Assert.Equal(0, lift.State);
        lift.Execute(null);
        EngineHost.Run(2.1f);
        Assert.Equal(100, cabin.position.y, 3);
        Assert.Equal(1, lift.State);
    }

    [Fact]
    public void BridgeBoardsMeetWhenClosedAndDrawBackWhenOpened()
    {
        BridgeControler bridge = null;
        var edges = new List<Transform>();
        var tiles = new List<tk2dTiledSprite>();
        Lvl.Load(() =>
        {
            var g = Lvl.Obj("Ponte");
            foreach (var (side, x) in new[] { ("RampaEsquerda", 0f), ("RampaDireita", 100f) })
            {
                var board = Lvl.Obj(side, g, x);
                var edge = Lvl.Kid(board, "PontePonta");
                Lvl.Box(edge, 1, 1);
                Lvl.Obj("ContactPoint", edge, 5);
                Lvl.Kid(edge, "PonteSprite");
                edges.Add(edge.transform);
                tiles.Add(Lvl.Kid(board, "PonteTiled").AddComponent<tk2dTiledSprite>());
            }
            bridge = g.AddComponent<BridgeControler>();
        });
        EngineHost.Step(0.02f);
        Assert.All(edges, e => Assert.Equal(new Vector3(45, 0, 0), e.localPosition));
        Assert.All(tiles, t => Assert.Equal(new Vector2(45, 30), t.dimensions));
        Assert.Equal(new Vector3(45, 19, 500), ((BoxCollider)edges[1].GetComponent<Collider>()).size);
        bridge.Execute(null);
        EngineHost.Run(2.1f);
        Assert.Equal(1, bridge.State);
        Assert.All(edges, e => Assert.Equal(Vector3.zero, e.localPosition));
        Assert.All(tiles, t => Assert.Equal(new Vector2(0, 30), t.dimensions));
        Assert.Equal(new[] { "PortaPedra", "Batida" }, AudioController.Played);
    }

    [Fact]
    public void JailHoldsItsFigureUntilACommandFreesIt()
    {
        JailController jail = null;
        Mini mini = null;
        Lvl.Load(() =>
        {
            var g = Lvl.Obj("Gaiola");
            Lvl.Sprite<tk2dSprite>(g, "Lab_GaiolaFechada", "Lab_GaiolaAberta");
            Lvl.Obj("LockPosition", g, 10, 20);
            jail = g.AddComponent<JailController>();
            mini = Lvl.Figure<Mini>(300, 0);
            jail.Target = mini.gameObject;
        });
        EngineHost.Run(0.1f);
        Assert.True(mini.IsLocked);
        Assert.False(mini.rigidbody.useGravity);
        Assert.Equal(new Vector3(10, 20, 0), mini.transform.position);
        Assert.Equal("Lab_GaiolaFechada", Lvl.Sprite(jail.gameObject));
        jail.Execute(null);
        EngineHost.Step(0.02f);
        Assert.False(mini.IsLocked);
        Assert.True(mini.rigidbody.useGravity);
        Assert.Equal(1, jail.State);
        Assert.Equal("Lab_GaiolaAberta", Lvl.Sprite(jail.gameObject));
        jail.Execute(null);
        Assert.Equal(0, jail.State);
        Assert.Equal("Lab_GaiolaFechada", Lvl.Sprite(jail.gameObject));
    }

    static BaggageCarouselController Carousel()
    {
        var g = Lvl.Obj("Esteira");
        g.tag = "MovingPlatform";
        Lvl.Box(g, 1, 1);
        var arrows = Lvl.Sprite<tk2dTiledSprite>(Lvl.Kid(g, "Setas"), "seta");
        arrows.Collection.spriteDefinitions[0].untrimmedBoundsData[1] = new Vector3(20, 10, 0);
        Lvl.Kid(g, "Base").AddComponent<tk2dSlicedSprite>().dimensions = new Vector2(200, 20);
        Lvl.Sprite<tk2dSprite>(Lvl.Kid(g, "Aparelho/Luz"), "luzVermelha", "luzVerde");
        Lvl.Kid(g, "Parafuso");
        Lvl.Kid(g, "ColliderSobe");
        Lvl.Kid(g, "ColliderDesce");
        return g.AddComponent<BaggageCarouselController>();
    }

    [Fact]
    public void CarouselSwitchesDirectionAndStopsOnCommandAndCarriesACrate()
    {
        BaggageCarouselController belt = null;
        CrateController crate = null;
        Lvl.Load(() =>
        {
            belt = Carousel();
            crate = Crate(100, 15);
        });
        EngineHost.Run(2);
        Assert.Equal(-50, belt.Force, 0);
        Assert.Equal(-1, belt.State);
        float x = crate.transform.position.x;
        EngineHost.Run(1);
        Assert.InRange(crate.transform.position.x, x - 55, x - 45);

        int done = 0;
        belt.Execute(Cmd("Action", "SwitchDirection", "@onComplete", (Action<object>)(_ => done++)));
        EngineHost.Run(0.5f);
        Assert.Equal(0, done);
        EngineHost.Run(2);
        Assert.Equal(1, done);
        Assert.Equal(1, belt.State);
        Assert.Equal(50, belt.Force, 0);
        Assert.Contains("Esteira", AudioController.Played);

        belt.Execute(Cmd("Action", "SwitchActive", "@onComplete", (Action<object>)(_ => done++)));
        Assert.Equal(0, belt.Force);
        EngineHost.Run(3);
        Assert.Equal(2, done);
        Assert.Equal(0, belt.State);
        x = crate.transform.position.x;
        EngineHost.Run(0.5f);
        Assert.Equal(x, crate.transform.position.x, 3);
    }

    static CrateController Crate(float x, float y)
    {
        var g = Lvl.Obj("Caixa", null, x, y);
        Lvl.Box(g, 20, 20);
        g.AddComponent<Rigidbody>();
        Lvl.Kid(g, "CaixaSprite").AddComponent<tk2dClippedSprite>();
        Lvl.Kid(g, "Sombra").AddComponent<tk2dSprite>();
        var candy = Lvl.Kid(g, "Bonus/Doce");
        Lvl.Box(candy, 10, 10, true);
        candy.AddComponent<TransformPulser>();
        candy.AddComponent<CandyController>().enabled = false;
        Lvl.Obj("LeftInteractionPoint", g, -30);
        Lvl.Obj("RightInteractionPoint", g, 30);
        return g.AddComponent<CrateController>();
    }

    [Fact]
    public void CrateSmashedFromTheLeftBreaksAndShowsItsCandy()
    {
        CrateController crate = null;
        Lvl.Load(() => crate = Crate(100, 0));
        EngineHost.Run(0.2f);
        var bonus = crate.transform.Find("Bonus").gameObject;
        var candy = bonus.transform.Find("Doce");
        Assert.False(bonus.activeSelf);
        Assert.Equal(crate.transform.Find("LeftInteractionPoint"), crate.GetInteractionTransform(new Vector3(50, 0)));
        Assert.Equal(1f, crate.GetInteractionDirection(new Vector3(50, 0)));
        Assert.True(crate.Interact(new Vector3(50, 0, 0)));
        Assert.False(crate.collider.enabled);
        EngineHost.Run(0.3f);
        Assert.Equal(1, crate.State);
        Assert.False(crate.transform.Find("CaixaSprite").gameObject.activeSelf);
        Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), crate.transform.Find("CaixaSprite").GetComponent<tk2dClippedSprite>().ClipRect);
        Assert.True(bonus.activeSelf);
        Assert.False(candy.GetComponent<Collider>().enabled);
        EngineHost.Run(0.5f);
        Assert.True(candy.GetComponent<Collider>().enabled);
        Assert.True(candy.GetComponent<TransformPulser>().IsActive);
    }

    static ClawController claw;
    static Transform clawBase, body, members;

    static void Claw()
    {
        var g = Lvl.Obj("Garra");
        var move = Lvl.Kid(g, "Move");
        Lvl.Kid(move, "Corrente").AddComponent<tk2dTiledSprite>();
        Lvl.Kid(move, "Roldana");
        clawBase = Lvl.Kid(move, "Base").transform;
        var b = Lvl.Kid(clawBase.gameObject, "CorpoGarra/CorpoGarraSprite");
        b.AddComponent<TriggerAcessor>();
        Lvl.Box(b, 10, 10, true);
        body = b.transform;
        var m = Lvl.Kid(clawBase.gameObject, "CorpoGarra/MembrosGarra");
        m.AddComponent<TriggerAcessor>();
        Lvl.Box(m, 10, 10, true);
        m.transform.localPosition = new Vector3(0, -50, 0);
        members = m.transform;
        foreach (var part in new[] { "GarraEsquerda/Frente", "GarraEsquerda/Fundo", "GarraDireita/Frente", "GarraDireita/Fundo" })
            Lvl.Kid(m, part).transform.localEulerAngles = new Vector3(0, 0, 180);
        for (int i = 0; i < 3; i++) Lvl.Obj("Stop" + i, Lvl.Kid(g, "Stops"), i * 100, -100);
        var bau = Lvl.Kid(g, "Baus/Bau");
        bau.tag = "Grabbable";
        bau.AddComponent<Rigidbody>();
        claw = g.AddComponent<ClawController>();
        claw.SpawnObjects = bau.transform.parent;
        claw.MoveSound = "Move";
        claw.StopSound = "Stop";
        claw.ErrorSound = "Erro";
    }

    static int clawDone;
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
        clawDone = 0;
        Lvl.Load(Claw);
        Assert.Equal(0, claw.State);
        Claw("MoveNext");
        EngineHost.Run(1.1f);
        Assert.Equal(1, claw.State);
        Assert.Equal(1, clawDone);
        Assert.Equal(new[] { "Move", "Stop" }, AudioController.Played);
        Claw("MovePrevious");
        EngineHost.Run(1.1f);
        Assert.Equal(0, claw.State);
        Claw("MovePrevious");
        EngineHost.Run(2.1f);
        Assert.Equal(2, claw.State);

        Claw("MoveNextCycle");
        EngineHost.Run(1.5f);
        Assert.Equal(1, claw.State);
        Assert.Equal(4, clawDone);
        Assert.Equal(1, clawBase.childCount - 1);
        Claw("MoveNextSimpleCycle");
        EngineHost.Run(3.2f);
        Assert.Equal(1, claw.State);
        Claw("MovePreviousCycle");
        EngineHost.Step(0.02f);
        Assert.Equal(0, claw.State);
        Claw("MovePreviousCycle");
        EngineHost.Run(1.2f);
        Assert.Equal(1, claw.State);
        Assert.Equal(7, clawDone);
    }

    [Fact]
    public void ClawGrabsWhatItsBodyAndMembersTouchThenDropsIt()
    {
        clawDone = 0;
        Lvl.Load(Claw);
        var box = Lvl.Obj("Caixote", null, 500, 500);
        box.tag = "Grabbable";
        Lvl.Box(box, 5, 5);
        box.AddComponent<Rigidbody>().useGravity = false;
        Claw("Grab");
        Claw("MoveNext");
        Assert.Contains("Erro", AudioController.Played);
        EngineHost.Run(0.3f);
        box.transform.position = body.position;
        EngineHost.Step(0.02f);
        box.transform.position = members.position;
        EngineHost.Step(0.02f);
        Assert.Equal(clawBase, box.transform.parent);
        EngineHost.Run(1);
        Assert.Equal(2, clawDone);
        Assert.Equal(0, claw.State);

        Claw("DropObject", "Index", 2);
        Assert.Equal(2, clawDone);
        Claw("DropObject");
        Assert.Null(box.transform.parent);
        Assert.True(box.GetComponent<Rigidbody>().useGravity);
        EngineHost.Run(0.5f);
        Assert.Equal(3, clawDone);
    }

    [Fact]
    public void ClawSpawnsReleasesAndAnswersEveryOtherAction()
    {
        clawDone = 0;
        Lvl.Load(Claw);
        Claw("Spawn");
        Assert.Equal(1, clawDone);
        var spawned = clawBase.GetComponentInChildren<Rigidbody>();
        Assert.Equal("Bau(Clone)", spawned.name);
        Assert.False(spawned.useGravity);
        Claw("ReleaseClaw");
        Assert.True(spawned.useGravity);
        EngineHost.Run(1.3f);
        Assert.Equal(2, clawDone);
        Claw("None");
        Assert.Equal(3, clawDone);
        Claw(null);
        EngineHost.Run(1.4f);
        Assert.Equal(3, clawDone);
        EngineHost.Run(0.2f);
        Assert.Equal(4, clawDone);
        Claw("Dance");
        EngineHost.Run(1.8f);
        Assert.Equal(5, clawDone);
        Claw("MoveNext");
        Claw("ReleaseClaw");
        Assert.Equal(6, clawDone);
        Assert.Contains("Erro", AudioController.Played);
    }

    static CommandHubController hub;
    static Recorder[] outs;

    static void Hub()
    {
        outs = new[] { Lvl.Obj("A").AddComponent<Recorder>(), Lvl.Obj("B").AddComponent<Recorder>() };
        hub = Lvl.Obj("Hub").AddComponent<CommandHubController>();
        hub.Targets = outs.Select(o => o.transform).ToArray();
        hub.NumberOfActivators = 2;
        hub.IsActive = true;
        hub.DefaultActivatorStates = new[] { false, true };
        hub.DefaultCommandValues = new CommandHubController.Row { Columns = new[] { 9, 9 } };
        hub.CommandValuesTable = new[] { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 0, 1 }, new[] { 1, 1 } }
            .Select(c => new CommandHubController.Row { Columns = c }).ToArray();
    }

    [Fact]
    public void HubSendsTheStopsOfItsTruthTableRowToEachTarget()
    {
        Lvl.Load(Hub);
        EngineHost.Step(0.02f);
        Assert.Equal(2, hub.State);
        hub.Execute(Cmd("id", 1, "state", true));
        Assert.Equal(3, hub.State);
        Assert.Equal(new object[] { 1, 1 }, outs.Select(o => o.Got.Last()["stop"]));
        Assert.True((bool)outs[0].Got.Last()["hub"]);
        hub.Execute(Cmd("id", 2, "state", false));
        Assert.Equal(new object[] { 1, 0 }, outs.Select(o => o.Got.Last()["stop"]));
        hub.Execute(Cmd("id", 0, "state", false));
        Assert.Equal(new object[] { 9, 9 }, outs.Select(o => o.Got.Last()["stop"]));
        hub.Execute(Cmd("id", 3, "state", true));
        Assert.Equal(1, hub.State);
        Assert.Equal(4, outs[1].Got.Count);
        hub.Execute("not a package");
        Assert.Equal(4, outs[1].Got.Count);
    }

    [Fact]
    public void HubDrivesAnElevatorToTheStopOfItsRow()
    {
        ElevatorControler lift = null;
        Transform cabin = null;
        Lvl.Load(() =>
        {
            Hub();
            var g = Lvl.Obj("Elevador");
            cabin = Lvl.Kid(g, "Base").transform;
            Lvl.Obj("Min", g, 0, 200);
            Lvl.Obj("Max", g, 0, 0);
            lift = g.AddComponent<ElevatorControler>();
            lift.CustomStops = new Transform[0];
            hub.Targets[1] = g.transform;
        });
        EngineHost.Step(0.02f);
        hub.Execute(Cmd("id", 2, "state", true));
        EngineHost.Run(2.1f);
        Assert.Equal(1, lift.State);
        Assert.Equal(0, cabin.position.y, 3);
    }

    [Fact]
    public void MuxPassesEachCommandToTheTargetItsIdSelectsWhileActive()
    {
        CommandMuxController mux = null;
        Lvl.Load(() =>
        {
            Hub();
            mux = Lvl.Obj("Mux").AddComponent<CommandMuxController>();
            mux.Targets = hub.Targets;
            mux.IsActive = true;
        });
        mux.Execute(Cmd("id", 2, "state", true));
        Assert.Empty(outs[0].Got);
        Assert.True((bool)outs[1].Got.Single()["state"]);
        mux.Execute(Cmd("id", 1, "state", false));
        Assert.False((bool)outs[0].Got.Single()["state"]);
        mux.Execute(Cmd("id", 0, "state", false));
        mux.Execute(Cmd("id", 1, "state", true));
        mux.Execute(Cmd("id", 5, "state", true));
        Assert.Single(outs[0].Got);
        mux.Execute(Cmd("id", 0, "state", true));
        mux.Execute(Cmd("id", 1, "state", true));
        Assert.Equal(2, outs[0].Got.Count);
    }

    [Fact]
    public void AutoCommandFiresItsTargetsEveryInterval()
    {
        Recorder a = null, b = null;
        Lvl.Load(() =>
        {
            a = Lvl.Obj("A").AddComponent<Recorder>();
            b = Lvl.Obj("B").AddComponent<Recorder>();
            var auto = Lvl.Obj("Auto").AddComponent<AutoCommandController>();
            auto.Target = a.transform;
            auto.Targets = new[] { b.transform };
            auto.ExecutionInterval = 1;
        });
        EngineHost.Run(0.9f);
        Assert.Empty(a.Got);
        EngineHost.Run(2.2f);
        Assert.Equal(3, a.Got.Count);
        Assert.Equal(3, b.Got.Count);
    }

    static WeightScaleControler scale;
    static Recorder first, second;

    static void Scale()
    {
        var g = Lvl.Obj("Balanca");
        Lvl.Box(g, 100, 20, true);
        g.AddComponent<TriggerActivator>();
        Lvl.Sprite<tk2dSprite>(Lvl.Kid(g, "BalancaFundo/BalancaMostrador"),
            "Lab_BalancaMostradorBranco", "Lab_BalancaMostradorVermelho", "Lab_BalancaMostradorAmarelo", "Lab_BalancaMostradorVerde");
        Lvl.Kid(g, "BalancaFundo/BalancaAgulha");
        Lvl.Kid(g, "BalancaPrato").AddComponent<tk2dSprite>();
        Lvl.Kid(g, "BalancaPrato/BarraCor").AddComponent<tk2dSprite>();
        Lvl.Kid(g, "BalancaPrato/Barra").AddComponent<tk2dSprite>();
        first = Lvl.Obj("Porta").AddComponent<Recorder>();
        second = Lvl.Obj("Ponte").AddComponent<Recorder>();
        scale = g.AddComponent<WeightScaleControler>();
        scale.Target = first.gameObject;
        scale.Targets = new[] { second.gameObject };
        scale.MaximumWeight = Assets.Scripts.Model.Weights.Mini | Assets.Scripts.Model.Weights.Ini;
    }

    [Fact]
    public void ScaleFiresItsTargetsWhenTheFullWeightStandsOnItAndAgainWhenItLeaves()
    {
        Mini mini = null;
        Ini ini = null;
        Mo mo = null;
        Lvl.Load(() =>
        {
            Scale();
            mini = Lvl.Figure<Mini>(-30, 0);
            ini = Lvl.Figure<Ini>(300, 0);
            mo = Lvl.Figure<Mo>(600, 0);
        });
        EngineHost.Run(1.1f);
        Assert.Empty(first.Got);
        Assert.Contains("ManivelaPosicao", AudioController.Played);
        Assert.Equal("Lab_BalancaMostradorAmarelo", Lvl.Sprite(scale.transform.Find("BalancaFundo/BalancaMostrador").gameObject));
        ini.transform.position = new Vector3(30, 0, 0);
        EngineHost.Run(1.1f);
        Assert.Single(first.Got);
        Assert.NotNull(first.Got[0]["Gears"]);
        Assert.False(second.Got[0].ContainsKey("Gears"));
        Assert.Equal(1, scale.State);
        AudioController.Played.Clear();
        mo.transform.position = Vector3.zero;
        EngineHost.Run(1.1f);
        Assert.Single(first.Got);
        Assert.Empty(AudioController.Played);
        ini.transform.position = new Vector3(300, 0, 0);
        mo.transform.position = new Vector3(600, 0, 0);
        EngineHost.Run(1.1f);
        Assert.Equal(2, first.Got.Count);
        Assert.Equal(2, second.Got.Count);
        Assert.Equal(0, scale.State);
    }

    static T Switch<T>(GameObject g, Recorder target) where T : SwitchControllerBase
    {
        var s = g.AddComponent<T>();
        s.Target = target.gameObject;
        s.Targets = new GameObject[0];
        return s;
    }

    // A lever's box: positions, handle and lights, with the sprite names of the kind given.
    static GameObject Lever(string name, params string[] sprites)
    {
        var g = Lvl.Obj(name);
        foreach (var n in new[] { "ActivatePosition", "DeactivatePosition", "InteractPosition", "ActivatedLeaverTransform", "DeactivatedLeaverTransform" })
            Lvl.Kid(g, n);
        Lvl.Kid(g, "ActivatedLeaverTransform").transform.localPosition = new Vector3(5, 0, 0);
        Lvl.Sprite<tk2dSprite>(Lvl.Kid(g, "Manopla"), sprites[0], sprites[1]);
        Lvl.Sprite<tk2dSprite>(Lvl.Kid(g, "LuzSpirte"), sprites[2], sprites[3]);
        Lvl.Kid(g, "LuzSpirte/LuzAura").AddComponent<tk2dSprite>();
        return g;
    }

    [Fact]
    public void LeverSendsItsStateToItsTargetAndShowsIt()
    {
        SwitchController lever = null;
        Recorder door = null;
        GameObject light = null;
        Lvl.Load(() =>
        {
            var g = Lever("Alavanca", "Lab_ManivelaManoplaAtiva", "Lab_ManivelaManoplaDes", "manivelaElevador_LuzVerde", "manivelaElevador_LuzVerm");
            light = Lvl.Kid(g, "LuzSpirte");
            door = Lvl.Obj("Porta").AddComponent<Recorder>();
            lever = Switch<SwitchController>(g, door);
            lever.SwitchId = 4;
        });
        EngineHost.Step(0.02f);
        Assert.Equal("manivelaElevador_LuzVerm", Lvl.Sprite(light));
        Assert.True(lever.Interact());
        EngineHost.Run(0.3f);
        Assert.Empty(door.Got);
        EngineHost.Run(0.1f);
        Assert.Equal(4, door.Got[0]["id"]);
        Assert.True((bool)door.Got[0]["state"]);
        Assert.Equal(1, lever.State);
        Assert.Equal("manivelaElevador_LuzVerde", Lvl.Sprite(light));
        Assert.Equal(new Vector3(5, 0, 0), lever.transform.Find("Manopla").position);
        Assert.Equal(new[] { "Manivela" }, AudioController.Played);
        Assert.Equal(lever.transform.Find("DeactivatePosition"), lever.GetInteractionTransform(Vector3.zero));
        lever.Interact(false);
        EngineHost.Run(0.4f);
        Assert.False((bool)door.Got[1]["state"]);
        lever.Interact(false);
        lever.ExecuteOnce = true;
        lever.Interact();
        EngineHost.Run(0.4f);
        lever.Interact();
        EngineHost.Run(0.4f);
        Assert.Equal(3, door.Got.Count);
        Assert.Equal(0, lever.State);
    }

    [Fact]
    public void ButtonWaitsUntilEveryTargetReportsItIsDone()
    {
        ButtonController button = null;
        BaggageCarouselController belt = null;
        Lvl.Load(() =>
        {
            belt = Carousel();
            var g = Lvl.Obj("Botao");
            Lvl.Kid(g, "Fundo/LuzVermelha/LuzSprite");
            Lvl.Kid(g, "Fundo/LuzVerde/LuzSprite");
            Lvl.Kid(g, "Fundo/Indicador").AddComponent<TransformPulser>();
            Lvl.Kid(g, "Base/BotaoBase/InteractPosition");
            button = g.AddComponent<ButtonController>();
            button.Targets = new[] { belt.gameObject };
            button.WaitForFeedback = true;
            button.ActivateCommandParameters = new[] { new CommandParameter { Key = "Action", StringValue = "SwitchActive" } };
            button.DeactivateCommandParameters = new CommandParameter[0];
        });
        EngineHost.Run(2);
        Assert.True(button.Interact());
        EngineHost.Run(0.2f);
        Assert.True(button.IsWaiting);
        Assert.False(belt.IsActive);
        Assert.True(button.transform.Find("Fundo/LuzVerde/LuzSprite").gameObject.activeSelf);
        Assert.False(button.transform.Find("Fundo/LuzVermelha/LuzSprite").gameObject.activeSelf);
        Assert.True(button.transform.Find("Fundo/Indicador").GetComponent<TransformPulser>().IsActive);
        EngineHost.Run(1.5f);
        Assert.False(button.IsWaiting);
        Assert.Equal(0, belt.State);
    }

    [Fact]
    public void AirportLeverStaysDownUntilItsTargetIsDone()
    {
        AirportSwitchController lever = null;
        BaggageCarouselController belt = null;
        Lvl.Load(() =>
        {
            belt = Carousel();
            var g = Lever("Alavanca", "manivelaAlavancaVerdeOn", "manivelaAlavancaVermelhaOn", "manivelaLuzVerde", "manivelaLuzVermelha");
            g.AddComponent<tk2dSprite>();
            Lvl.Kid(g, "Frente").AddComponent<tk2dSprite>();
            lever = Switch<AirportSwitchController>(g, Lvl.Obj("Nada").AddComponent<Recorder>());
            lever.Targets = new[] { belt.gameObject };
            lever.DeactivateOnFeedback = true;
            lever.InitialState = SwitchControllerBase.SwitchStates.Activated;
            lever.CommandParameters = new[] { new CommandParameter { Key = "Action", StringValue = "SwitchDirection" } };
        });
        EngineHost.Run(2);
        Assert.Equal(0, lever.State);
        Assert.True(lever.Interact());
        EngineHost.Run(0.5f);
        Assert.Equal(1, lever.State);
        Assert.Equal("manivelaLuzVerde", Lvl.Sprite(lever.transform.Find("LuzSpirte").gameObject));
        Assert.False(lever.Interact());
        EngineHost.Run(2);
        Assert.Equal(0, lever.State);
        Assert.Equal(1, belt.State);
        Assert.Equal("manivelaLuzVermelha", Lvl.Sprite(lever.transform.Find("LuzSpirte").gameObject));
        Assert.True(lever.Interact());
    }

    [Fact]
    public void OnePositionLeverWithADurationSendsOnlyItsIdAndSpringsBack()
    {
        OnePositionSwitchController timed = null, plain = null;
        Recorder a = null, b = null;
        string[] names = { "Lab_ManivelaManoplaAtiva", "Lab_ManivelaManoplaDes", "manivelaElevador_LuzVerde", "manivelaElevador_LuzVerm" };
        Lvl.Load(() =>
        {
            a = Lvl.Obj("A").AddComponent<Recorder>();
            b = Lvl.Obj("B").AddComponent<Recorder>();
            timed = Switch<OnePositionSwitchController>(Lever("Temporizada", names), a);
            timed.Duration = 1;
            timed.SwitchId = 2;
            plain = Switch<OnePositionSwitchController>(Lever("Simples", names), b);
        });
        EngineHost.Step(0.02f);
        timed.Interact();
        plain.Interact();
        EngineHost.Run(0.4f);
        Assert.Equal(new Dict { { "id", 2 } }, a.Got.Single());
        Assert.True((bool)b.Got.Single()["state"]);
        Assert.Equal("manivelaElevador_LuzVerde", Lvl.Sprite(timed.transform.Find("LuzSpirte").gameObject));
        EngineHost.Run(1);
        Assert.Equal("manivelaElevador_LuzVerm", Lvl.Sprite(timed.transform.Find("LuzSpirte").gameObject));
        Assert.Equal(0, timed.State);
        timed.Interact();
        EngineHost.Run(0.4f);
        Assert.Equal(2, a.Got.Count);
    }

    [Fact]
    public void HydroTapAndPositionSwitchesSendTheirStateAndShowIt()
    {
        HydroSwitchController hydro = null;
        WaterTapController tap = null;
        PositionSwitchController position = null;
        Recorder a = null;
        Lvl.Load(() =>
        {
            a = Lvl.Obj("A").AddComponent<Recorder>();
            var g = Lvl.Obj("Registro");
            Lvl.Kid(g, "ActivatePosition");
            Lvl.Kid(g, "DeactivatePosition");
            Lvl.Kid(g, "Base/RegistroSprite").AddComponent<tk2dSprite>();
            hydro = Switch<HydroSwitchController>(g, a);
            g = Lvl.Obj("Torneira");
            Lvl.Kid(g, "ActivatePosition");
            Lvl.Kid(g, "DeactivatePosition");
            var anim = Lvl.Kid(g, "Base/RegistroSprite").AddComponent<tk2dSpriteAnimator>();
            anim.Library = new tk2dSpriteAnimation { clips = new[] { new tk2dSpriteAnimationClip { name = "Abre", frameCount = 5 } } };
            tap = Switch<WaterTapController>(g, a);
            g = Lvl.Obj("Painel");
            g.AddComponent<tk2dSprite>();
            g.AddComponent<RandomFlash>().Targets = new GameObject[0];
            Lvl.Kid(g, "BaseSprite/InteractPosition");
            Lvl.Kid(g, "BaseSprite/FundoLuz1");
            Lvl.Kid(g, "BaseSprite/Luz1").AddComponent<tk2dSprite>();
            Lvl.Kid(g, "BaseSprite/Luz1").AddComponent<ColorPulser>();
            position = Switch<PositionSwitchController>(g, a);
        });
        EngineHost.Step(0.02f);
        var luz = position.transform.Find("BaseSprite/Luz1").gameObject;
        Assert.False(luz.activeSelf);
        hydro.Interact();
        tap.Interact();
        position.Interact();
        EngineHost.Run(0.4f);
        Assert.Equal(3, a.Got.Count(c => (bool)c["state"]));
        Assert.True((bool)a.Got[0]["@ignoreCheckpoint"]);
        Assert.True(luz.activeSelf);
        Assert.True(position.GetComponent<RandomFlash>().IsActive);
        var registro = tap.transform.Find("Base/RegistroSprite");
        Assert.Equal("Abre", registro.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
        Assert.Equal(1, registro.localScale.x);
        var shaking = hydro.transform.Find("Base");
        Assert.NotEqual(0, shaking.localPosition.y);
        hydro.Interact();
        EngineHost.Run(0.4f);
        Assert.False((bool)a.Got[3]["state"]);
        Assert.Equal(new[] { "Manivela", "Manivela", "Manivela", "Manivela" }, AudioController.Played);
    }
}

/*
 * The scenes the host registers, built in code and named as the scripts look their parts up: the
 * level selector, the first level (a lever, a door, a candy and the end) and the second level (one
 * of every other level part). World units are screen pixels; the ground's top is at y 100 and the
 * first section fills the screen, so there a screen point is the world point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Controller;
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;
using SmoothMoves;
using UnityEngine;

static class Scenes
{
    /// <summary>
    /// The order fixes each level's index in Program's registration. The strings are also the scene
    /// names that the builders are registered under.
    /// </summary>
    public static readonly string[] Levels = { "labFase01", "labFase02" };
    /// <summary>
    /// Every TrackableBehaviour added through Add in the current scene, whose State show prints.
    /// Begin clears it at each scene build.
    /// </summary>
    public static readonly List<TrackableBehaviour> Parts = new List<TrackableBehaviour>();
    public static readonly List<GameObject> Shown = new List<GameObject>();
    // Effect objects, each listed by show with its position, z angle and sprite colour.
    public static readonly List<GameObject> Effects = new List<GameObject>();
    /// <summary>
    /// Incremented once per scene build in Begin. Program compares it with its last value to print
    /// level changes.
    /// </summary>
    public static int Loads;
    /// <summary>
    /// Layer numbers: Players goes only on the figures' Click boxes. Collisions goes on the solid
    /// ground, doors, lift base, conveyor and sliding-door boxes.
    /// </summary>
    const int Players = 8, Collisions = 9;
    // A figure steps up onto a switch's interaction point to use it.
    const float Step = 8;
    /// <summary>
    /// The HUD camera transform of the latest level. Hud sets it, and Common calls Hud before
    /// anything is parented to it.
    /// </summary>
    static Transform hud;

    public static void Register()
    {
        // Gravity is in pixels per second squared, since world units are screen pixels.
        Physics.gravity = new Vector3(0, -1000, 0);
        EngineHost.RegisterScene(LevelManager.LevelSelector, Selector);
        EngineHost.RegisterScene(Levels[0], FirstLevel);
        EngineHost.RegisterScene(Levels[1], SecondLevel);
        // Each registered resource path builds a fresh object per request. The trophy also gets
        // its TrophyController.
        Resources.Register("HUD/Trofeu", () => Go("Trofeu").Sprite().Add<TrophyController>().gameObject);
        Resources.Register("HUD/PretoFade", () => Go("PretoFade").Sprite());
        Resources.Register("PrefabsAnime/World_1/Festa", () => Go("Festa").Sprite());
        Resources.Register("SplashCai", () => Go("SplashCai").Add<ParticleSystem>().gameObject);
        Resources.Register("BordaAgua", () => Go("BordaAgua").Sprite());
    }

    // --- helpers ---

    static GameObject Go(string name, object parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        // The parent may be a Transform, a GameObject or any Component. Null or anything else
        // leaves the object at the root, and the position is local to the parent.
        g.transform.parent = parent as Transform ?? (parent as GameObject)?.transform ?? (parent as Component)?.transform;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static T Add<T>(this GameObject g, Action<T> set = null) where T : Component
    {
        // set runs right after AddComponent and before the Parts check, so each part is configured
        // when it is recorded.
        var c = g.AddComponent<T>();
        set?.Invoke(c);
        if (c is TrackableBehaviour t)
            Parts.Add(t);
        return c;
    }

    static GameObject Sprite(this GameObject g)
    {
        g.AddComponent<tk2dSprite>();
        return g;
    }

    // A box collider w by h above the object's origin (deep in z, so everything in the level touches).
    static GameObject Box(this GameObject g, float w, float h, bool trigger = true, int layer = 0, string tag = null)
    {
        var b = g.AddComponent<BoxCollider>();
        // Each box is 400 deep, so figures, levers and triggers at z 70 to 150 overlap. Raising
        // the centre by h/2 puts the box's bottom at the origin: Box(30, 60) on a lever at y 100
        // spans y 100 to 160.
        b.size = new Vector3(w, h, 400);
        b.center = new Vector3(0, h / 2, 0);
        b.isTrigger = trigger;
        g.layer = layer;
        // A null tag keeps the current tag, while the layer is always set, to 0 when none is
        // given.
        g.tag = tag ?? g.tag;
        return g;
    }

    // The child at a path of names, made (with a sprite) where missing.
    static GameObject K(this GameObject g, string path, float x = 0, float y = 0)
    {
        foreach (var n in path.Split('/'))
            g = g.transform.Find(n)?.gameObject ?? Go(n, g).Sprite();
        // A (0,0) offset leaves the child where it is, so a plain K(path) never moves an existing
        // child.
        if (x != 0 || y != 0)
            g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    static GameObject Off(this GameObject g)
    {
        g.SetActive(false);
        return g;
    }

    // Listed by show while active (with its text, if it has one).
    static GameObject Seen(this GameObject g)
    {
        Shown.Add(g);
        return g;
    }

    static GameObject Fx(this GameObject g)
    {
        Effects.Add(g);
        return g;
    }

    // Moves and turns to and fro, at its own pace from the start (no random phase).
    static void Pulse(TransformPulser p)
    {
        (p.PulsePosition, p.PulseRotation, p.UseRandomSeed) = (new Vector3(0, 10), new Vector3(0, 0, 30), false);
        // The pulse moves 10 units in y and turns 30 degrees about z, both at speed 0.5.
        p.PositionSpeed = p.RotationSpeed = new Vector3(0, 0.5f, 0.5f);
    }

    static tk2dUIItem Button(string name, object parent, GameObject target = null, string method = "")
    {
        // A click sends the method name to target. Without a target and with an empty method the
        // button carries no message.
        return Go(name, parent).Add<tk2dUIItem>(b => { b.sendMessageTarget = target; b.SendMessageOnClickMethodName = method; });
    }

    static void Ground(string name, float x1, float x2, float top, string tag = "Ground")
    {
        // The ground is a solid box 40 tall whose top is at top. Ground("Chao", -600, 1124, 100)
        // is centred at x 262, 1724 wide, and spans y 60 to 100.
        Go(name, null, (x1 + x2) / 2, top - 40).Box(x2 - x1, 40, false, Collisions, tag);
    }

    // --- scenes ---

    // Every scene has its Managers object, which relays the frames to the managers.
    static void Begin()
    {
        // The lists hold objects of the previous scene, so they are emptied before the new scene
        // adds any.
        Parts.Clear();
        Shown.Clear();
        Effects.Clear();
        Loads++;
        Go("Managers").Add<Managers>();
    }

    // A button per level, which loads it; Escape quits; BotaoRecarrega (2D Toolkit's demo reload) loads the selector again.
    static void Selector()
    {
        Begin();
        Go("Musica").Add<Musicas>(m => m.nomeClip = "Menu");
        // Escape handling comes from SaiRetornaCena with encerra set, and the reload button's
        // controller sits on the same object.
        var exit = Go("Cena").Add<SaiRetornaCena>(s => s.encerra = true).gameObject;
        Button("BotaoRecarrega", null, exit.Add<tk2dDemoReloadController>().gameObject, "Reload");
        foreach (var level in Levels)
        {
            // The button is made first, because its NovaCena goes on the button's own object and
            // only then can it be the message target.
            var b = Button(level, null, null, "proxima_Cena");
            b.sendMessageTarget = b.gameObject.Add<NovaCena>(n => n.proximaCena = level).gameObject;
        }
    }

    static void FirstLevel()
    {
        // One section, with Mini and Ini on the ground and the others off screen. Skill.Nothing is
        // passed, so no configured skill is disabled. Finishing leads to labFase02.
        Common("Laboratorio 1", Levels[1], 1, Skill.Nothing, (Weights.Mini, 100, 100), (Weights.Ini, 250, 100));
        // The door is built first so the lever can take it as its target.
        Lever<SwitchController>("Alavanca", 420, Door("Porta", 560));
        Candy(Go("Doce", null, 700, 110), 0, Candies.Lollypop);
        // Both the Mini and the Ini flags are set as the end's target characters.
        Trigger<EndLevelTriggerController>("TriggerFim", 880, 60, t => t.TargetCharacters = Weights.Mini | Weights.Ini);
    }

    static void SecondLevel()
    {
        // Three sections, with GimmeAHand the one skill disabled. Mini stands on the ledge at y
        // 140 and Mo at the jail's x of 330.
        var mo = Common("Laboratorio 2", LevelManager.LevelSelector, 3, Skill.GimmeAHand,
            (Weights.Mini, 60, 140), (Weights.Ini, 220, 100), (Weights.Mo, 330, 100));
        // section 0: a ledge (walking to its left end walks into a level reset), launch edges, the jail and its tap, a crate, balloon, finger pointer, tutorial, jump
        Ground("Plataforma", 0, 140, 140);
        Edges<LaunchController>("Lancamento", 130, 300);
        Trigger<ResetTriggerController>("TriggerQueda", 15, 30, t => t.ResetTo = ResetTriggerController.Options.Level);
        var jail = Go("Jaula", null, 330, 100).Sprite();
        jail.K("LockPosition");
        jail.Add<JailController>(j => j.Target = mo);
        // Lever has already made Base/RegistroSprite, so K finds it and only the animator is
        // added.
        Lever<WaterTapController>("Torneira", 420, jail).gameObject.K("Base/RegistroSprite").Add<tk2dSpriteAnimator>();
        Crate("Caixa", 500);
        var say = Balloon("Balao1", Weights.Mini, "#balloon_hello");
        Trigger<BalloonTriggerController>("TriggerBalao", 620, 30, t => t.TargetBalloon = say);
        // The finger is listed by show and set up with the skill it enables and a second balloon.
        var finger = Go("Dedo", null, 700, 200).Sprite().Seen().Add<FingerPointController>(f =>
        {
            f.SkillToEnable = Skill.GimmeAHand;
            f.NextBalloon = Balloon("Balao2", Weights.Ini, "#balloon_hand").GetComponent<BalloonController>();
        });
        // DeactivateOnTrigger is off for the finger and tutorial triggers, so they are not
        // deactivated when they fire.
        Trigger<CommandTriggerController>("TriggerDedo", 700, 30, t => { t.TargetCommand = finger.transform; t.DeactivateOnTrigger = false; });
        // hud here is the HUD camera that Common set just above.
        var tip = Button("BotaoTutorial", hud).gameObject.Seen();
        var panel = Go("PainelTutorial", hud).Seen();
        Button("BotaoFecha", panel);
        Trigger<TutorialTriggerController>("TriggerTutorial", 780, 30, t => { t.Button = tip.transform; t.Panel = panel.transform; t.DeactivateOnTrigger = false; });
        Edges<JumpController>("Pulo", 840, 920);
        // The trigger for section 1 is at x 1000, just short of that section's left edge at 1024
        // (its centre is 1536, its width 1024).
        Section(1, 1000, "Secao1", LevelTriggerController.Indicators.None);

        // section 1: ladder to a mezzanine, elevator and its switches, conveyor and its switches
        var ladder = Go("Escada", null, 1250, 100, 100).Box(30, 200).Add<LadderController>(l => l.Constraints = new LevelConstraint[0]).gameObject;
        ladder.K("Sprites/Baixo");
        ladder.K("Sprites/Cima", 0, 200);
        ladder.K("Sprites/Meio").Add<tk2dTiledSprite>();
        Ground("Mezanino", 1230, 1400, 300);
        var lift = Go("Elevador", null, 1480, 100);
        lift.K("Min", 0, 150);
        lift.K("Max");
        // The base's centre at -10 puts the 20-tall box from y 80 to 100, flush with the ground's
        // top.
        lift.K("Base").Box(80, 20, false, Collisions, "MovingPlatform").GetComponent<BoxCollider>().center = new Vector3(0, -10, 0);
        lift.K("Corrente").Add<tk2dTiledSprite>();
        lift.K("Roldana").Add<tk2dSpriteAnimator>();
        lift.Add<ElevatorControler>(e => e.CustomStops = new Transform[0]);
        var panelSwitch = Lever<PositionSwitchController>("Painel", 1570, lift).gameObject;
        // while held, its light pulses white to red and it flashes red (no random phase or times)
        panelSwitch.K("BaseSprite/Luz").Fx().Add<ColorPulser>(c => (c.Speed, c.PulseColor, c.UseRandomSeed) = (0.5f, Color.red, false));
        panelSwitch.K("BaseSprite/FundoLuz");
        panelSwitch.Sprite().Fx().Add<RandomFlash>(r =>
        {
            (r.Targets, r.FlashColor, r.BaseFlashDuration, r.BaseWaitDuration, r.FadeDuration) = (new GameObject[0], Color.red, 1, 1, 0);
            r.FlashDurationDeviation = r.WaitDurationDeviation = 0;
        });
        // The hub has one activator, off by default, and two value rows. The timed lever, with
        // SwitchId 1 and Duration 2, feeds it.
        var hub = Go("Hub", null, 1600, 100).Add<CommandHubController>(h =>
        {
            h.IsActive = true;
            h.Targets = new[] { lift.transform };
            h.NumberOfActivators = 1;
            h.DefaultActivatorStates = new[] { false };
            h.CommandValuesTable = new[] { Row(0), Row(1) };
            h.DefaultCommandValues = Row(0);
        });
        Lever<OnePositionSwitchController>("AlavancaTempo", 1640, hub.gameObject, s => { s.Duration = 2; s.SwitchId = 1; });
        var belt = Conveyor("Esteira", 1700, 200);
        // Pressed, the button sends SwitchActive to the conveyor. Left, it sends None.
        ClawButton("BotaoEsteira", 1940, belt, "SwitchActive", "None");
        Lever<AirportSwitchController>("AlavancaEsteira", 1990, belt, s =>
        {
            s.DeactivateOnFeedback = true;
            // The airport switch's one parameter is the SwitchDirection action.
            // DeactivateOnFeedback is set, and its root also gets a sprite and a Frente child.
            s.CommandParameters = new[] { Param("Action", "SwitchDirection") };
        }).gameObject.Sprite().K("Frente");
        // The trigger for section 2, at x 2030, uses the right indicator.
        Section(2, 2030, "Secao2", LevelTriggerController.Indicators.Right);

        // section 2: claw buttons, the claw hung at a figure's height over water, the mux's levers, bridge, scale and sliding door, the end
        var claw = Claw("Garra", 2380);
        // each button's action when pressed, then when left
        var actions = new[] { "Grab", "MoveNext", "DropObject", "MovePrevious", "ReleaseClaw", "Spawn", "MoveNextCycle", "MovePreviousCycle",
            "MoveNextSimpleCycle", "MovePreviousSimpleCycle", "DropAndCycle", "None" };
        // There are six buttons, one per action pair, 40 apart from x 2100: i = 0 is Grab/MoveNext
        // at 2100, and i = 10 is DropAndCycle/None at 2300. Only the first waits for feedback.
        for (int i = 0; i < actions.Length; i += 2)
            ClawButton("BotaoGarra" + (i / 2 + 1), 2100 + 40 * i / 2, claw, actions[i], actions[i + 1]).WaitForFeedback = i == 0;
        // The water is a 120 by 10 trigger under the claw, on layer 4 and tagged Water, spanning y
        // 100 to 110.
        Go("Agua", null, 2380, 100, 150).Box(120, 10, true, 4, "Water");
        var bridge = Bridge("Ponte", 2600);
        Lever<HydroSwitchController>("Registro", 2570, bridge);
        var door = SlidingDoor("PortaCorrer", 2840);
        var scale = Go("Balanca", null, 2760, 100).Box(60, 30);
        scale.Add<TriggerActivator>();
        scale.K("BalancaFundo/BalancaAgulha");
        scale.K("BalancaFundo/BalancaMostrador");
        scale.K("BalancaPrato/BarraCor");
        scale.K("BalancaPrato/Barra");
        // The scale drives the sliding door, with Weights.Mo as its maximum weight.
        scale.Add<WeightScaleControler>(w => { w.Target = door; w.Targets = new GameObject[0]; w.MaximumWeight = Weights.Mo; });
        // the mux, off until a figure holds its lever id 0; lever id 1 then goes on through it to the sliding door
        var mux = Go("Mux").Add<CommandMuxController>(m => m.Targets = new[] { door.transform }).gameObject;
        Lever<SwitchController>("AlavancaMux", 2470, mux);
        Lever<SwitchController>("AlavancaPortaMux", 2510, mux, s => s.SwitchId = 1);
        // the timed command opens or closes a door hung in the air over section 0 every 5 s
        var timed = Door("PortaRelogio", 850, 350);
        Go("Relogio").Add<AutoCommandController>(a => { a.Target = timed.transform; a.Targets = new Transform[0]; a.ExecutionInterval = 5; });
        // The reset trigger targets only Mini.
        Trigger<ResetTriggerController>("TriggerReset", 2900, 30, t => t.TargetCharacters = Weights.Mini);
        // The end targets the Ini and Mo flags and leads back to the menu.
        Trigger<EndLevelTriggerController>("TriggerFim", 2960, 30, t => { t.TargetCharacters = Weights.Ini | Weights.Mo; t.ShouldGoBackToMenu = true; });
        // The cliff is a 200-tall trigger at x 3040, facing right.
        Go("Penhasco", null, 3040, 100).Box(30, 200).Add<TriggerActivator>().gameObject.Add<CliffController>(c => c.CliffDirection = CliffController.CliffDirections.Right);

        // effects, without colliders (Fixo's body falls, and its PositionLocker puts it back)
        Go("Moinho", null, 300, 500).Sprite().Fx().Add<Rotation>(r => r.Speed = new Vector3(0, 0, 0.25f));
        Go("Pendulo", null, 400, 500).Sprite().Fx().Add<RotationLocker>(r => r.Gap = 10).gameObject.Add<Rotation>(r => r.Speed = new Vector3(0, 0, 0.1f));
        Go("Fixo", null, 500, 500).Sprite().Fx().Add<PositionLocker>().gameObject.Add<Rigidbody>();
        // Pisca gets a bare Renderer, visible for 1 s and hidden for 1 s.
        Go("Pisca", null, 600, 500).Fx().Add<Renderer>().gameObject.Add<ShowHideTime>(s => s.TimeStayHided = s.TimeStayVisible = 1);
        // The two HUD buttons send SpinLeft and StopSpinning to Giro's demo controller.
        var spinner = Go("Giro", null, 700, 500).Sprite().Add<tk2dDemoButtonController>().gameObject;
        Button("BotaoGira", hud, spinner, "SpinLeft");
        Button("BotaoPara", hud, spinner, "StopSpinning");
        var bone = Go("Boneco", null, 100, 600).Add<BoneAnimation>();
        Go("Teste", null, 100, 600).Fx().Add<Teste>(t => t.Ini = bone);
        Go("Caster").Add<BoxCaster>();
    }

    // What both levels hold: managers, controllers with the figures, camera, sections, HUD, the name
    // intro, scene exits, Facebook, music and the ground. Returns the figure Mo.
    static GameObject Common(string title, string next, int sections, Skill disabled, params (Weights who, float x, float y)[] start)
    {
        // Begin runs first, so the lists are cleared before the first part is recorded.
        Begin();
        Go("Tweener").Add<TweenerControler>();
        var controllers = Go("Controllers");
        var chars = Go("CharactersController", controllers).Add<CharactersController>(c => c.InitialSelectedCharacter = Weights.Mini);
        var mo = Figures(chars.gameObject, start);
        var sectionsGo = Go("SectionsController", controllers);
        sectionsGo.Add<SectionsController>();
        for (int i = 0; i < sections; i++)
        {
            int id = i;
            // Each section is 1024 by 768 with its centre at 512 + 1024·i. Only section 0 starts
            // unlocked: id 1 is centred at 1536.
            Go("Secao" + i, sectionsGo, 512 + 1024 * i, 384).Add<Section>(s => { s.id = id; s.locked = id > 0; s.Size = new Vector2(1024, 768); });
        }
        var cam = Go("CameraController", controllers);
        cam.Add<CameraController>();
        // The main camera starts centred on section 0, at z -1000, in front of every object.
        var main = Go("MainCamera", cam, 512, 384, -1000);
        main.tag = "MainCamera";
        main.Add<Camera>();
        // The far camera is the main camera's parallax layer, at half speed.
        var far = Go("FundoCamera", cam, 512, 384, -1000).Add<Camera>();
        main.Add<tk2dParallaxCamera>(p => p.layers = new[] { new tk2dParallaxLayer { camera = far, speed = 0.5f } });
        var hudCam = Go("HudCamera", cam, 512, -5000, -1000);
        hudCam.Add<Camera>();
        Go("InputController", controllers).Add<InputController>();
        // Every Skill but Nothing gets a config, enabled unless it equals disabled.
        Go("SkillManager", controllers).Add<SkillManager>(s => s.skills = Enum.GetValues<Skill>().Where(k => k != Skill.Nothing)
            .Select(k => new SkillManager.SkillConfig { Skill = k, Enabled = k != disabled }).ToArray());
        // Hud must run before the Find below, since it sets hud and makes MenuPausa/Painel.
        // Otherwise the Find has nothing to return.
        Hud(hudCam.transform);

        var exits = Go("Cena");
        exits.Add<NovaCena>(n => { n.cenaRetorno = LevelManager.LevelSelector; n.proximaCena = next; });
        exits.Add<SaiRetornaCena>(s => { s.retorna = true; s.cenaRetorna = LevelManager.LevelSelector; });
        var menu = hud.Find("MenuPausa/Painel");
        Button("BotaoReinicia", menu, exits, "reinicia");
        Button("BotaoSelecao", menu, exits, "cena_Retorno");
        Button("BotaoProxima", menu, exits, "proxima_Cena");
        Button("BotaoVolta", menu, exits, "voltaCena");

        // The level name object is inactive until its trigger, and listed by show while active.
        var name = Go("NomeFase", hud).Off().Seen();
        name.K("ExplodeFolha").Add<ParticleSystem>();
        name.K("Offset");
        name.K("Texto").Add<tk2dTextMesh>();
        Go("TriggerNomeFase").Add<LevelNameTriggerController>(l => { l.LevelName = title; l.NameObject = name; l.FallTime = 1; l.RotateTime = 0.5f; });
        Go("FacebookController").Add<FacebookController>();
        Go("Musica").Add<Musicas>(m => m.nomeClip = "Laboratorio");
        // LoadingController puts the fade overlay under the HUD camera.
        var fade = Go("CameraLoading", null, 512, -9000, -1000);
        fade.Add<Camera>();
        fade.Add<LoadingController>(l => l.cameraHUD = hudCam.transform);
        // The ground spans all sections plus margins: -600 to 1124 for one section, and -600 to
        // 3172 for three.
        Ground("Chao", -600, 1024 * sections + 100, 100);
        return mo;
    }

    static void Hud(Transform cam)
    {
        hud = cam;
        Go("MandalaSelecao", cam).Off().Seen().Add<MandalaController>();
        Go("Minimap", cam).Add<MinimapController>();
        var menu = Go("MenuPausa", cam);
        menu.Add<GameMenuController>();
        var panel = Go("Painel", menu).Off().Seen();
        Go("Curtir", panel).Add<tk2dUIItem>().gameObject.Add<LikeButtonController>();
        var languages = Go("Idiomas", panel);
        Button("Btn-en", languages);
        Button("Btn-pt", languages);
        languages.Add<PanLanguageSwitcher>();
        Button("BotaoPausa", cam, menu, "ToggleMenu");
        Button("GoLeftIndicator", cam).gameObject.Off().Seen();
        Button("GoRightIndicator", cam).gameObject.Off().Seen();
        // The end menu is made inactive, under AnchorMiddleCenter.
        var end = Go("AnchorMiddleCenter", cam).K("MenuFinalFase").Off().Seen();
        end.K("TelaCinza");
        end.K("ExplodeFolha").Add<ParticleSystem>();
        end.K("AreaNome/NomeText").Add<tk2dTextMesh>();
        end.K("AreaColetaveis/StartPoint");
        // EndPoint lies 400 to the right of StartPoint.
        end.K("AreaColetaveis/EndPoint", 400);
        end.K("AreaColetaveis/Pontos").Seen().Add<tk2dTextMesh>();
        end.K("AnimationContainer");
        end.K("NewRecord").Off().Seen();
        foreach (var b in new[] { "BotaoContinue", "BotaoRestart", "BotaoSai", "BotaoFacebook" })
            end.K("AreaBotoes/" + b).Add<tk2dUIItem>();
        end.K("AreaBotoes/BotaoFacebook").Add<ShareScoreController>();
    }

    // The eight figures under the CharactersController; those in start stand there (Mo in the jail).
    static GameObject Figures(GameObject parent, (Weights who, float x, float y)[] start)
    {
        GameObject mo = null;
        void Figure<T>(string name, Weights weight, float w, float h, Action<T> set, params Func<GameObject, Component>[] buttons) where T : Character
        {
            // A figure missing from start gets the default tuple, whose who is 0. It is then
            // placed at (-300,100) and does not start active.
            var spot = start.FirstOrDefault(s => s.who == weight);
            var g = Go(name, parent, spot.who == 0 ? -300 : spot.x, spot.who == 0 ? 100 : spot.y, 70 + (int)weight);
            g.tag = "Player";
            g.Sprite().Add<tk2dSpriteAnimator>();
            g.Box(w, h, false, 2).Add<Rigidbody>(); // Ignore Raycast: a click hits the Click child, or what is behind
            g.K("Offset");
            g.K("Particulas/Principal").Add<ParticleSystem>();
            g.K("Particulas/Seta");
            g.K("BalloonPosition", w / 2, h + 10);
            // Click is a trigger the size of the figure, on the Players layer and 50 units nearer
            // the camera.
            g.K("Click").Box(w, h, true, Players).transform.localPosition = new Vector3(0, 0, -50);
            for (int i = 0; i < buttons.Length; i++)
            {
                // The buttons are centred above the head, 40 apart: for two buttons x is -20 and
                // 20, at y h + 25. They start inactive and are named after their component's type,
                // for example SwallowButton.
                var b = Go("", g.K("Buttons"), 40 * i - 20 * (buttons.Length - 1), h + 25, -100).Box(30, 30).Sprite().Off();
                b.name = buttons[i](b).GetType().Name;
            }
            g.Add<T>(c => { c.StartActive = spot.who != 0; set?.Invoke(c); });
            if (weight == Weights.Mo)
                mo = g;
        }
        UngroupInfo U(Weights w, float x) => new UngroupInfo { Weight = w, Offset = new Vector3(x, 0, 0) };
        void Group(string name, float w, float h, params UngroupInfo[] info)
        {
            // The group's weight is the union of its parts' weights. For MiniIniMo the four
            // entries give Mini | Ini | Mo.
            var both = info.Aggregate(Weights.None, (s, u) => s | u.Weight);
            // Only a group whose combined weight is exactly Ini | Mo also gets a Group button.
            Figure<GroupedCharacter>(name, both, w, h, c => c.GroupInfo = info, both == (Weights.Ini | Weights.Mo) ? new[] { B<UngroupButton>(), B<GroupButton>() } : new[] { B<UngroupButton>() });
        }
        Figure<Mini>("Mini", Weights.Mini, 30, 50, null, B<SwallowButton>(), B<GimmeAHandButton>());
        Figure<Ini>("Ini", Weights.Ini, 40, 80, null, B<GroupButton>(), B<SwallowButton>());
        Group("MiniIni", 40, 130, U(Weights.Mini, -35), U(Weights.Ini, 0));
        Figure<Mo>("Mo", Weights.Mo, 60, 100, null, B<GroupButton>());
        Group("MiniMo", 60, 150, U(Weights.Mini, -45), U(Weights.Mo, 0));
        Group("IniMo", 60, 180, U(Weights.Ini, -50), U(Weights.Mo, 0));
        Group("MiniIniMo", 60, 230, U(Weights.Mini, -45), U(Weights.Mini | Weights.Ini, -50), U(Weights.Ini | Weights.Mo, 0), U(Weights.Mo, 0));
        Figure<FatMo>("FatMo", Weights.FatMo, 70, 110, null, B<SpitButton>(), B<KickButton>());
        return mo;
    }

    /// <summary>
    /// B defers the AddComponent until Figure has made the button's object.
    /// </summary>
    static Func<GameObject, Component> B<T>() where T : CharacterButtonBase => g => g.Add<T>();

    // --- level parts ---

    // A switch of any kind at x (on the ground), aimed at target, with the children every kind looks up.
    static T Lever<T>(string name, float x, GameObject target, Action<T> set = null) where T : SwitchControllerBase
    {
        // The lever stands on the ground at z 100, as a 30 by 60 trigger.
        var g = Go(name, null, x, 100, 100).Box(30, 60);
        foreach (var path in new[] { "ActivatePosition", "DeactivatePosition", "InteractPosition", "BaseSprite/InteractPosition" })
            g.K(path, 0, Step);
        foreach (var path in new[] { "ActivatedLeaverTransform", "DeactivatedLeaverTransform", "Manopla", "LuzSpirte/LuzAura", "Base/RegistroSprite" })
            g.K(path);
        // The one target is set first, so set may replace it or add other fields.
        return g.Add<T>(s => { s.Targets = new[] { target }; set?.Invoke(s); });
    }

    static ButtonController ClawButton(string name, float x, GameObject target, string press, string release)
    {
        var g = Go(name, null, x, 100, 100).Box(30, 40);
        g.K("Fundo/LuzVermelha/LuzSprite");
        g.K("Fundo/LuzVerde/LuzSprite");
        g.K("Fundo/Indicador").Add<TransformPulser>(Pulse);
        g.K("Base/BotaoBase/InteractPosition", 0, Step);
        return g.Add<ButtonController>(b =>
        {
            b.Targets = new[] { target };
            b.ActivateCommandParameters = new[] { Param("Action", press) };
            b.DeactivateCommandParameters = new[] { Param("Action", release) };
        });
    }

    /// <summary>
    /// Param builds a string parameter.
    /// </summary>
    static CommandParameter Param(string key, string value) => new CommandParameter { Key = key, StringValue = value };

    /// <summary>
    /// Row builds one value row for a CommandHubController.
    /// </summary>
    static CommandHubController.Row Row(params int[] columns) => new CommandHubController.Row { Columns = columns };

    static GameObject Door(string name, float x, float y = 100)
    {
        var g = Go(name, null, x, y);
        g.K("Closed");
        // Opened is 220 above Closed. The solid 30 by 200 PortaSprite box blocks the way.
        g.K("Opened", 0, 220);
        g.K("PortaSprite").Box(30, 200, false, Collisions);
        g.Add<DoorControler>();
        return g;
    }

    static void Candy(GameObject g, int id, Candies type)
    {
        g.Sprite().Box(30, 30).Add<CandyController>(c => { c.CandyId = id; c.CandyType = type; });
    }

    static T Trigger<T>(string name, float x, float w, Action<T> set = null) where T : TriggerControllerBase
    {
        // Every trigger sits at y 100, z 150, with its Area child a w by 200 box.
        var g = Go(name, null, x, 100, 150);
        Go("Area", g).Box(w, 200).Add<TriggerActivator>();
        // The empty constraints and the Any activation are set before set runs, so set can
        // override them.
        return g.Add<T>(t => { t.Constraints = new LevelConstraint[0]; t.ActivationType = TriggerControllerBase.TriggerType.Any; set?.Invoke(t); });
    }

    // A level trigger at x: it unlocks the section (at once, or from the go-right indicator) and
    // walks the figures in it to their places in that section.
    static void Section(int id, float x, string name, LevelTriggerController.Indicators indicator)
    {
        var t = Trigger<LevelTriggerController>("Trigger" + name, x, 30, l =>
        {
            (l.SectionId, l.Indicator, l.DeactivateOnIndicator) = (id, indicator, true);
            // Only the trigger for section 1 selects a figure, Mini.
            l.CharacterToSelect = id == 1 ? Weights.Mini : Weights.None;
        });
        var area = t.transform.Find("Area").gameObject;
        // The spots are named after the Weights value, for example "Mini", and lie right of the
        // trigger: 60 for Mini, 100 for Ini, 150 for Mo and FatMo.
        foreach (var (who, dx) in new[] { (Weights.Mini, 60), (Weights.Ini, 100), (Weights.Mo, 150), (Weights.FatMo, 150) })
            area.K(who.ToString(), dx, 0);
    }

    static Transform Balloon(string name, Weights who, string key)
    {
        var g = Go(name);
        Go("Texto", g).Sprite().Seen().Add<tk2dTextMesh>();
        // The balloon holds one entry for who, with a 2 s timeout.
        g.Add<BalloonController>(b => b.Entries = new[] { new BalloonEntry { Target = who, LocalizationKey = key, Timeout = 2 } });
        return g.transform;
    }

    static void Edges<T>(string name, float left, float right) where T : MonoBehaviour
    {
        var g = Go(name, null, left, 100, 150);
        g.K("LeftEdge").Box(20, 100).Add<TriggerActivator>();
        // The right edge is offset by right - left, so it lands at world x right.
        g.K("RightEdge", right - left).Box(20, 100).Add<TriggerActivator>();
        g.Add<T>();
    }

    static void Crate(string name, float x)
    {
        // The crate is a solid, rigid 50 by 50 box, with interaction points 50 to each side.
        var g = Go(name, null, x, 100, 100).Box(50, 50, false);
        g.Add<Rigidbody>();
        g.K("CaixaSprite").Add<tk2dClippedSprite>();
        g.K("Sombra");
        g.K("LeftInteractionPoint", -50);
        g.K("RightInteractionPoint", 50);
        // The crate's candy is id 1, a Banana, and pulses.
        var candy = g.K("Bonus/Doce", 0, 20);
        candy.Fx().Add<TransformPulser>(Pulse);
        Candy(candy, 1, Candies.Banana);
        g.Add<CrateController>(c => c.FallSound = "CaixaCai");
    }

    static GameObject Conveyor(string name, float x, float width)
    {
        // The belt is a solid box 4 high, tagged MovingPlatform, inactive until switched.
        var g = Go(name, null, x, 100).Box(width, 4, false, Collisions, "MovingPlatform");
        g.K("Setas").Add<tk2dTiledSprite>(s => s.Collection = Tile());
        g.K("Base").Add<tk2dSlicedSprite>(s => s.dimensions = new Vector2(width, 20));
        g.K("Aparelho/Luz");
        foreach (var n in new[] { "Parafuso", "ColliderSobe", "ColliderDesce" })
            g.K(n);
        g.Add<BaggageCarouselController>(b => b.IsActive = false);
        return g;
    }

    static tk2dSpriteCollectionData Tile()
    {
        var c = new tk2dSpriteCollectionData("seta");
        // The one tile is given 20 by 20 untrimmed bounds.
        c.spriteDefinitions[0].untrimmedBoundsData = new[] { Vector3.zero, new Vector3(20, 20, 0) };
        return c;
    }

    // The claw hangs with its body at a figure's height (its drop is a tween the stand-ins don't run): a figure
    // walking in during a Grab touches the body, is walked to the claw's middle and there touches the members.
    static GameObject Claw(string name, float x)
    {
        var g = Go(name, null, x, 145, 100);
        g.K("Move/Corrente").Add<tk2dTiledSprite>();
        g.K("Move/Roldana");
        // The body sits at y 145, so its sprite trigger spans 145 to 175 and the members 115 to
        // 145. Mini, 50 tall from y 100, reaches 150 and touches the body.
        var body = g.K("Move/Base/CorpoGarra");
        body.K("CorpoGarraSprite").Box(40, 30).Add<TriggerAcessor>();
        var members = body.K("MembrosGarra", 0, -30).Box(10, 30);
        members.Add<TriggerAcessor>();
        foreach (var p in new[] { "GarraEsquerda/Frente", "GarraEsquerda/Fundo", "GarraDireita/Frente", "GarraDireita/Fundo" })
            members.K(p);
        g.K("Stops/A", 0, -300);
        g.K("Stops/B", 200, -300);
        var chests = g.K("Baus");
        // The chest sits 30 below the claw, at y 115, as a solid box tagged Grabbable.
        var chest = chests.K("Bau", 0, -30).Box(30, 30, false, 0, "Grabbable");
        chest.Add<Rigidbody>();
        chest.Add<WaterSplashCollision>(w => w.box = true);
        chest.Add<ParticulaSaiAgua>(p =>
        {
            p.EfeitoSobe = chest.K("Sobe");
            p.EfeitoDesce = chest.K("Desce");
            p.OndaBorda = chest.K("Onda");
            p.posicaoAlto = 160;
        });
        chest.K("Sobe").Add<ParticleSystem>();
        chest.K("Desce").Add<ParticleSystem>();
        g.Add<ClawController>(c =>
        {
            c.SpawnObjects = chests.transform;
            c.SpawnAtStart = true;
            (c.DropSound, c.DropStopSound, c.MoveSound, c.OpenClawSound, c.CloseClawSound, c.StopSound, c.ErrorSound) = ("Garra", "GarraPara", "GarraMove", "GarraAbre", "GarraFecha", "Batida", "Erro");
        });
        return g;
    }

    static GameObject Bridge(string name, float x)
    {
        var g = Go(name, null, x, 100);
        foreach (var (side, dx) in new[] { ("RampaEsquerda", 0), ("RampaDireita", 100) })
        {
            // Each ramp has a PontePonta box tagged Ground, with its ContactPoint 5 to the right.
            // The ramps are 100 apart.
            g.K(side, dx).K("PontePonta").Box(10, 19, false, 0, "Ground").K("ContactPoint", 5);
            g.K(side + "/PonteTiled").Add<tk2dTiledSprite>();
        }
        g.Add<BridgeControler>();
        return g;
    }

    static GameObject SlidingDoor(string name, float x)
    {
        var g = Go(name, null, x, 100);
        g.K("PortaMove/PortaMoveSobe");
        g.K("Colisao").Box(30, 200, false, Collisions);
        foreach (var n in new[] { "LuzAtivo", "LuzDesativo" })
            g.K(n);
        // The light transforms are made by K inside set, so they exist before the controller is
        // recorded.
        g.Add<SlidingDoorControler>(d => { d.ActiveLightDoor = g.K("LuzPortaAtiva").transform; d.DeactiveLightDoor = g.K("LuzPortaDesativa").transform; });
        return g;
    }
}

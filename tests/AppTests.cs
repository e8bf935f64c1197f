/*
 * Checks the game's managers and small scene scripts against the engine library. Each test builds
 * a scene through Lvl's helpers, advances frames with Step, Run or EngineHost.Step, and asserts on
 * what the scripts changed. Scene changes requested through LevelManager or the buttons take
 * effect only on the next Step. Clicks go through tk2dUIItem.SimulateClick, printed text is
 * captured by swapping Console.Out, and sounds are read back from AudioController.Played.
 */
using System;
using System.IO;
using Assets.Scripts.Managers;
using UnityEngine;
using Xunit;
using static Lvl;

public class AppTests
{
    /// <summary>
    /// The old writer is put back in finally, so a throwing act still leaves Console.Out as it was.
    /// The result is every character written while act ran.
    /// </summary>
    static string Output(Action act)
    {
        var (w, old) = (new StringWriter(), Console.Out);
        Console.SetOut(w);
        try { act(); }
        finally { Console.SetOut(old); }
        return w.ToString();
    }

    /// <summary>
    /// The item is looked up by name at each click, so after a scene load the click reaches the
    /// button that the new scene built.
    /// </summary>
    static void Click(string item) => GameObject.Find(item).GetComponent<tk2dUIItem>().SimulateClick();

    // A UI button that sends its click to a method of the target, as the scene's buttons do.
    static void Button(GameObject target, string method)
    {
        // The name is "Botao" plus the method, which is exactly the name that Click later looks
        // up.
        var item = Obj("Botao" + method).AddComponent<tk2dUIItem>();
        (item.sendMessageTarget, item.SendMessageOnClickMethodName) = (target, method);
    }

    /// <summary>
    /// The selector and both levels are built with the same builder. Registering labFase01 at index
    /// 0 and labFase02 at index 1 makes labFase02 the last level, which the first test relies on
    /// when LoadNextLevel from it falls back to the selector.
    /// </summary>
    static void Levels(Action build)
    {
        Load(build, LevelManager.LevelSelector);
        Scene("labFase01", build);
        Scene("labFase02", build);
        Managers.Get<LevelManager>().RegisterLevel(0, "labFase01");
        Managers.Get<LevelManager>().RegisterLevel(1, "labFase02");
    }

    [Fact]
    public void LevelManagerLoadsTheNextLevelReloadsAndReturnsToTheSelector()
    {
        // Every scene built here gets a "Marca" object, so its death or rebirth shows whether a
        // scene was really reloaded.
        Levels(() => Obj("Marca"));
        var levels = Managers.Get<LevelManager>();
        EngineHost.LoadScene("labFase01");
        var (mark, cam) = (GameObject.Find("Marca"), Managers.Get<ControllerManager>().Camera);
        levels.LoadNextLevel();
        // The load is not done yet: right after LoadNextLevel the level name is still labFase01
        // until the next Step.
        Assert.Equal("labFase01", Application.loadedLevelName);
        Step();
        // After the step the name is labFase02, LastLoadedLevelIndex is 1 (the index labFase02 was
        // registered with) and the old Marca is destroyed. The next assert shows that the
        // controller camera was replaced by a live new one.
        Assert.Equal(("labFase02", 1, false), (Application.loadedLevelName, levels.LastLoadedLevelIndex, (bool)mark));
        Assert.True(Managers.Get<ControllerManager>().Camera && !cam);
        mark = GameObject.Find("Marca");
        levels.ReloadLevel();
        Step();
        // A reload keeps the level name but destroys the old Marca and builds a fresh one.
        Assert.Equal(("labFase02", false, true), (Application.loadedLevelName, (bool)mark, (bool)GameObject.Find("Marca")));
        levels.LoadLevelSelector();
        Step();
        Assert.Equal(LevelManager.LevelSelector, Application.loadedLevelName);
        // After the last level, the next is the selector.
        EngineHost.LoadScene("labFase02");
        levels.LoadNextLevel();
        Step();
        Assert.Equal(LevelManager.LevelSelector, Application.loadedLevelName);
    }

    [Fact]
    public void SceneButtonsGoToTheirScenes()
    {
        NovaCena exit = null;
        Levels(() =>
        {
            exit = Obj("Saida").AddComponent<NovaCena>();
            (exit.proximaCena, exit.cenaRetorno) = ("labFase02", "labFase01");
            var back = Obj("Volta").AddComponent<SaiRetornaCena>();
            back.cenaRetorna = LevelManager.LevelSelector;
            Button(exit.gameObject, "proxima_Cena");
            Button(exit.gameObject, "cena_Retorno");
            Button(back.gameObject, "voltaCena");
            Button(Obj("Demo").AddComponent<tk2dDemoReloadController>().gameObject, "Reload");
        });
        // Each button loads its scene anew, so the exit it was built with is gone.
        foreach (var (button, then) in new[] { ("proxima_Cena", "labFase02"), ("cena_Retorno", "labFase01"), ("Reload", "labFase01"), ("voltaCena", LevelManager.LevelSelector) })
        {
            var old = exit;
            Click("Botao" + button);
            Step();
            // The exit from before the click must be dead, which shows the scene was loaded again
            // rather than kept.
            Assert.Equal((then, false), (Application.loadedLevelName, (bool)old));
        }
    }

    [Fact]
    public void EscapeTogglesThePauseMenuOrQuits()
    {
        SaiRetornaCena escape = null;
        GameObject panel = null;
        Load(() =>
        {
            var menu = Obj("MenuPausa", GameObject.Find("Controllers").transform.Find("CameraController/HudCamera").gameObject);
            menu.AddComponent<GameMenuController>();
            panel = Obj("Painel", menu);
            (escape = Obj("Escape").AddComponent<SaiRetornaCena>()).retorna = true;
        });
        // Escape is held for two steps and released for one, so each call is one distinct press.
        // With the panel open, Time.timeScale must be 0; with it closed, it must be 1.
        void Press(bool open)
        {
            Input.SetKey(KeyCode.Escape, true);
            Step();
            Step();
            Input.SetKey(KeyCode.Escape, false);
            Step();
            Assert.Equal((open, open ? 0 : 1), (panel.activeSelf, Time.timeScale));
        }
        Press(true);
        Press(false);
        // With encerra false, Escape only toggles the menu. After encerra is set, the next press
        // still opens the panel and also requests quitting.
        Assert.False(EngineHost.QuitRequested);
        escape.encerra = true;
        Press(true);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void PulsersSwingColorAndPositionAndResumeWhereTheyStopped()
    {
        ColorPulser color = null;
        TransformPulser pulse = null;
        Load(() =>
        {
            var g = Obj("Luz");
            g.AddComponent<tk2dSprite>();
            color = g.AddComponent<ColorPulser>();
            (color.PulseColor, color.Speed, color.UseRandomSeed) = (Color.red, 1, false);
            pulse = Obj("Indicador", null, 0, 10).AddComponent<TransformPulser>();
            (pulse.UseRandomSeed, pulse.PulsePosition, pulse.PositionSpeed) = (false, new Vector3(0, 2, 0), new Vector3(0, 1, 0));
        });
        // Each step is a quarter turn: the green of white fades to red and back, y swings from 11 through 12, 11 and 10.
        foreach (var (green, y) in new[] { (1f, 11f), (0.5f, 12f), (0f, 11f), (0.5f, 10f) })
        {
            EngineHost.Step(0.25f);
            Assert.Equal((green, y), (MathF.Round(color.GetComponent<tk2dSprite>().color.g, 3), MathF.Round(pulse.transform.localPosition.y, 3)));
        }
        // With both pulsers inactive, a further quarter step leaves the last values, green 0.5 and
        // y 10, unchanged.
        color.IsActive = pulse.IsActive = false;
        EngineHost.Step(0.25f);
        Assert.Equal((0.5f, 10f), (MathF.Round(color.GetComponent<tk2dSprite>().color.g, 3), MathF.Round(pulse.transform.localPosition.y, 3)));
        pulse.IsActive = true;
        EngineHost.Step(1);
        EngineHost.Step(0.25f);
        Assert.Equal(12, pulse.transform.localPosition.y, 3);
    }

    [Fact]
    public void RandomFlashWaitsFlashesFadesAndWaitsAgain()
    {
        tk2dSprite a = null, b = null;
        Load(() =>
        {
            a = Obj("A").AddComponent<tk2dSprite>();
            (b = Obj("B").AddComponent<tk2dSprite>()).color = Color.gray;
            var flash = Obj("Leds").AddComponent<RandomFlash>();
            (flash.Targets, flash.FlashColor) = (new[] { a.gameObject, b.gameObject, Obj("SemSprite") }, Color.red);
            (flash.BaseWaitDuration, flash.WaitDurationDeviation, flash.FlashDurationDeviation) = (1, 0, 0);
        });
        // With a wait of 1 second and no deviation, nothing has flashed at 0.9 seconds: b still
        // shows its own gray.
        Run(0.9f);
        Assert.Equal(Color.gray, b.color);
        Run(0.2f);
        // By 1.1 seconds both sprites are red. The target without a tk2dSprite stays in the list
        // without making the run fail.
        Assert.Equal((Color.red, Color.red), (a.color, b.color));
        Run(0.7f);
        // After the flash each sprite returns to its own colour: a to white and b to gray, not to
        // a shared colour.
        Assert.Equal((Color.white, Color.gray), (a.color, b.color));
    }

    [Fact]
    public void RotatorsAndLockersTurnHoldAndPullBack()
    {
        Transform spin = null, locked = null, held = null, demo = null;
        Load(() =>
        {
            (spin = Obj("Engrenagem").transform).gameObject.AddComponent<Rotation>().Speed = new Vector3(0, 0, 0.5f);
            (locked = Obj("Pendulo").transform).gameObject.AddComponent<RotationLocker>();
            (held = Obj("Preso", Obj("Pai"), 5, 5).transform).gameObject.AddComponent<PositionLocker>();
            (demo = Obj("Demo").transform).gameObject.AddComponent<tk2dDemoButtonController>();
            Button(demo.gameObject, "SpinRight");
        });
        Step();
        // These changes are made after the first step, so the lockers have already taken their
        // hold and must now pull back.
        locked.localEulerAngles = new Vector3(0, 0, 40);
        held.localPosition = Vector3.zero;
        held.parent.position = new Vector3(100, 0, 0);
        Click("BotaoSpinRight");
        EngineHost.Step(0.5f);
        // The locker pulls 40 degrees back to 38 within the half second, Rotation turns the gear,
        // and the clicked SpinRight turns the demo around y to 358.
        Assert.Equal((93.6f, 38f, 358f), (MathF.Round(spin.eulerAngles.z, 3), MathF.Round(locked.localEulerAngles.z, 3), MathF.Round(demo.eulerAngles.y, 3)));
        // The parent moved to x 100 and the child was moved to its parent's origin, yet
        // PositionLocker puts it back at its local offset (5, 5), giving world (105, 5, 0).
        Assert.Equal(new Vector3(105, 5, 0), held.position);
        locked.localEulerAngles = new Vector3(0, 0, 350);
        Step();
        // An angle of 350, unlike 40, is left where it was after a step.
        Assert.Equal(350, locked.localEulerAngles.z, 3);
    }

    [Fact]
    public void ShowHideTimeAlternatesTheRenderer()
    {
        Renderer r = null;
        Load(() =>
        {
            r = Obj("Placa").AddComponent<Renderer>();
            var s = r.gameObject.AddComponent<ShowHideTime>();
            (s.StartHided, s.TimeStayHided, s.TimeStayVisible) = (true, 1, 0.5f);
        });
        // The steps add up: at 1 second the renderer is still hidden, at 1.1 it is shown, and at
        // 1.6, after its 0.5 visible seconds, it is hidden again.
        foreach (var (time, shown) in new[] { (1f, false), (0.1f, true), (0.5f, false) })
        {
            Run(time);
            Assert.Equal(shown, r.enabled);
        }
    }

    [Fact]
    public void SplashesPlayWhenAThingFallsIntoWaterAndStopWhenItLeaves()
    {
        ParticulaSaiAgua fx = null;
        GameObject thing = null, water = null;
        Load(() =>
        {
            (water = Obj("Agua")).tag = "Water";
            // The centre offset of -50 on a box 100 high puts the water's top at the object's own
            // height.
            Box(water, 1000, 100, true).center = new Vector3(0, -50, 0);
            Box(thing = Obj("Barril", null, 0, 100), 10, 10);
            var body = thing.AddComponent<Rigidbody>();
            (body.useGravity, body.drag) = (false, 1);
            thing.AddComponent<WaterSplashCollision>().barrel = true;
            fx = thing.AddComponent<ParticulaSaiAgua>();
            (fx.EfeitoSobe, fx.EfeitoDesce, fx.OndaBorda, fx.posicaoAlto) = (Obj("Sobe"), Obj("Desce"), Obj("Onda"), 20);
            fx.EfeitoSobe.AddComponent<ParticleSystem>();
            fx.EfeitoDesce.AddComponent<ParticleSystem>();
        });
        // The two prefabs are registered after the scene is built but before the first Step, which
        // is when the splash and the edge wave are first instantiated.
        Resources.Register("SplashCai", () => { var g = new GameObject("SplashCai"); g.AddComponent<ParticleSystem>(); return g; });
        Resources.Register("BordaAgua", () => new GameObject("BordaAgua"));
        bool Playing(GameObject g) => g.GetComponent<ParticleSystem>().isPlaying;
        // The barrel is placed directly and then one step runs, so contact messages see it inside
        // or outside the water without gravity.
        void Move(float y) { thing.transform.position = new Vector3(30, y, 0); Step(); }
        Step();
        Move(-10);
        var (splash, wave) = (GameObject.Find("SplashCai(Clone)"), water.transform.Find("BordaAgua(Clone)"));
        // Entering the water plays the upward effect, raises the drag from 1 to 10, spawns a
        // splash and an edge wave under the water object, and plays "Splash2".
        Assert.Equal((true, 10f), (Playing(fx.EfeitoSobe), thing.GetComponent<Rigidbody>().drag));
        Assert.Equal((new Vector3(30, 20, 0), new Vector3(30, 10, 0)), (splash.transform.position, wave.position));
        Assert.Equal(new[] { "Splash2" }, AudioController.Played);
        Move(100);
        // Leaving stops the upward effect, sets OndaBorda active, destroys the wave instance and
        // brings the drag back to 1.
        Assert.Equal((false, true, false, 1f), (Playing(fx.EfeitoSobe), fx.OndaBorda.activeSelf, (bool)wave, thing.GetComponent<Rigidbody>().drag));
        Move(-10);
        // The second entry plays the downward effect instead.
        Assert.True(Playing(fx.EfeitoDesce));
    }

    [Fact]
    public void TesteWalksItsFigureSevenHundredUnitsThenIdles()
    {
        Load(() => Obj("Teste", null, 100, 0).AddComponent<Teste>().Ini = Obj("Ini").AddComponent<SmoothMoves.BoneAnimation>());
        var walker = GameObject.Find("Teste").transform;
        Step();
        // One step moves the walker from 100 to 102.5. At 2.5 per step, this step plus 279 more
        // make 280 steps of 2.5 units, which is 700 units and lands exactly on 800, where it then
        // stays.
        Assert.Equal(102.5f, walker.position.x);
        Run(279 * 0.02f);
        Assert.Equal(800f, walker.position.x);
    }

    [Fact]
    public void MusicStartsWithTheScene()
    {
        Load(() => Obj("Musica").AddComponent<Musicas>().nomeClip = "TemaLab");
        Step();
        // Exactly one clip is played, and it is the name given in nomeClip, after a single step.
        Assert.Equal(new[] { "TemaLab" }, AudioController.Played);
    }

    [Fact]
    public void SharingLogsInThenFeedsAndTheLikeButtonOpensThePage()
    {
        FacebookController facebook = null;
        Load(() =>
        {
            facebook = Obj("FacebookController").AddComponent<FacebookController>();
            var name = Obj("TriggerNomeFase").AddComponent<LevelNameTriggerController>();
            (name.LevelName, name.enabled) = ("Laboratorio 1", false);
            Obj("BotaoCompartilhar").AddComponent<tk2dUIItem>().gameObject.AddComponent<ShareScoreController>().Score = 300;
            Obj("BotaoCurtir").AddComponent<tk2dUIItem>().gameObject.AddComponent<LikeButtonController>();
        });
        Assert.True(facebook.enabled);
        // The step runs inside Output, so anything the controllers print on start is captured
        // along with what the share click prints.
        var shared = Output(() => { Step(); Click("BotaoCompartilhar"); });
        Assert.Contains("login result: ", shared);
        Assert.Contains("Feed callback: ", shared);
        Assert.Contains("OpenURL https://social.example/game-page/", Output(() => Click("BotaoCurtir")));
    }

    [Fact]
    public void LoadingPutsItsFadeUnderTheHudCamera()
    {
        Transform hud = null;
        Load(() => Obj("Carregando").AddComponent<LoadingController>().cameraHUD = hud = Obj("HUD", null, 50, 50).transform);
        Resources.Register("HUD/PretoFade", () => { var g = new GameObject("PretoFade"); g.AddComponent<tk2dSprite>(); return g; });
        Step();
        var fade = GameObject.Find("PretoFade(Clone)");
        // The fade clone is parented to the HUD transform and placed at its position of (50, 50).
        Assert.Equal((hud, hud.position), (fade.transform.parent, fade.transform.position));
        // The object in the scene is an instance, not the registered prefab itself.
        Assert.NotSame(Resources.Load("HUD/PretoFade"), fade);
    }
}

using System;
using System.IO;
using Assets.Scripts.Managers;
using UnityEngine;
using Xunit;

public class AppTests
{
    static string Output(Action act)
    {
        var w = new StringWriter();
        var old = Console.Out;
        Console.SetOut(w);
        try { act(); }
        finally { Console.SetOut(old); }
        return w.ToString();
    }

    // A UI button that sends its click to a method of the target, as the scene's buttons do.
    static tk2dUIItem Button(GameObject target, string method)
    {
        var item = Lvl.Obj("Botao" + method).AddComponent<tk2dUIItem>();
        item.sendMessageTarget = target;
        item.SendMessageOnClickMethodName = method;
        return item;
    }

    static void Levels(Action<string> build)
    {
        Lvl.Load(() => build(LevelManager.LevelSelector), LevelManager.LevelSelector);
        Lvl.Scene("labFase01", () => build("labFase01"));
        Lvl.Scene("labFase02", () => build("labFase02"));
        var levels = Managers.Get<LevelManager>();
        levels.RegisterLevel(0, "labFase01");
        levels.RegisterLevel(1, "labFase02");
    }

    [Fact]
    public void LevelManagerLoadsTheNextLevelReloadsAndReturnsToTheSelector()
    {
        Levels(_ => Lvl.Obj("Marca"));
        var levels = Managers.Get<LevelManager>();
        EngineHost.LoadScene("labFase01");
        var mark = GameObject.Find("Marca");
        levels.LoadNextLevel();
        Assert.Equal("labFase01", Application.loadedLevelName);
        EngineHost.Step(0.02f);
        Assert.Equal("labFase02", Application.loadedLevelName);
        Assert.Equal(1, levels.LastLoadedLevelIndex);
        Assert.False(mark);
        mark = GameObject.Find("Marca");
        levels.ReloadLevel();
        EngineHost.Step(0.02f);
        Assert.Equal("labFase02", Application.loadedLevelName);
        Assert.False(mark);
        Assert.True(GameObject.Find("Marca"));
        levels.LoadNextLevel();
        EngineHost.Step(0.02f);
        Assert.Equal("labFase02", Application.loadedLevelName);
        levels.LoadLevelSelector();
        EngineHost.Step(0.02f);
        Assert.Equal(LevelManager.LevelSelector, Application.loadedLevelName);
    }

    [Fact]
    public void SceneButtonsGoToTheirScenes()
    {
        NovaCena exit = null;
        Levels(level =>
        {
            exit = Lvl.Obj("Saida").AddComponent<NovaCena>();
            exit.proximaCena = "labFase02";
            exit.faseBonus = "SeletorFasesMundial";
            exit.cenaRetorno = "labFase01";
            var back = Lvl.Obj("Volta").AddComponent<SaiRetornaCena>();
            back.cenaRetorna = "SeletorFasesMundial";
            Button(exit.gameObject, "proxima_Cena");
            Button(exit.gameObject, "cena_Retorno");
            Button(back.gameObject, "voltaCena");
            Button(Lvl.Obj("Demo").AddComponent<tk2dDemoReloadController>().gameObject, "Reload");
        });
        void Click(string button, string then)
        {
            GameObject.Find("Botao" + button).GetComponent<tk2dUIItem>().SimulateClick();
            EngineHost.Step(0.02f);
            Assert.Equal(then, Application.loadedLevelName);
        }
        Click("cena_Retorno", "labFase01");
        Click("proxima_Cena", "labFase02");
        Click("Reload", "labFase02");
        exit.proximaBonus = true;
        Click("proxima_Cena", "SeletorFasesMundial");
        Click("cena_Retorno", "labFase01");
        Click("voltaCena", "SeletorFasesMundial");
    }

    [Fact]
    public void EscapeTogglesThePauseMenuOrQuits()
    {
        SaiRetornaCena escape = null;
        GameObject panel = null;
        Lvl.Load(() =>
        {
            var menu = Lvl.Obj("MenuPausa", GameObject.Find("Controllers").transform.Find("CameraController/HudCamera").gameObject);
            menu.AddComponent<GameMenuController>();
            panel = Lvl.Obj("Painel", menu);
            escape = Lvl.Obj("Escape").AddComponent<SaiRetornaCena>();
            escape.retorna = true;
        });
        void Press()
        {
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.Step(0.02f);
            EngineHost.Step(0.02f);
            Input.SetKey(KeyCode.Escape, false);
            EngineHost.Step(0.02f);
        }
        Press();
        Assert.True(panel.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Press();
        Assert.False(panel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.False(EngineHost.QuitRequested);
        escape.encerra = true;
        Press();
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void PulsersSwingColorAndPositionAndResumeWhereTheyStopped()
    {
        ColorPulser color = null;
        TransformPulser pulse = null;
        Lvl.Load(() =>
        {
            var g = Lvl.Obj("Luz");
            g.AddComponent<tk2dSprite>();
            color = g.AddComponent<ColorPulser>();
            color.PulseColor = Color.red;
            color.Speed = 1;
            color.UseRandomSeed = false;
            pulse = Lvl.Obj("Indicador", null, 0, 10).AddComponent<TransformPulser>();
            pulse.UseRandomSeed = false;
            pulse.PulsePosition = new Vector3(0, 2, 0);
            pulse.PositionSpeed = new Vector3(0, 1, 0);
        });
        var sprite = color.GetComponent<tk2dSprite>();
        EngineHost.Step(0.25f);
        Assert.Equal(1, sprite.color.g, 3);
        Assert.Equal(11, pulse.transform.localPosition.y, 3);
        EngineHost.Step(0.25f);
        Assert.Equal(12, pulse.transform.localPosition.y, 3);
        EngineHost.Step(0.25f);
        Assert.Equal(0, sprite.color.g, 3);
        EngineHost.Step(0.25f);
        Assert.Equal(10, pulse.transform.localPosition.y, 3);
        color.IsActive = pulse.IsActive = false;
        EngineHost.Step(0.25f);
        Assert.Equal(0.5f, sprite.color.g, 3);
        Assert.Equal(10, pulse.transform.localPosition.y, 3);
        pulse.IsActive = true;
        EngineHost.Step(1);
        Assert.Equal(11, pulse.transform.localPosition.y, 3);
        EngineHost.Step(0.25f);
        Assert.Equal(12, pulse.transform.localPosition.y, 3);
    }

    [Fact]
    public void RandomFlashWaitsFlashesFadesAndWaitsAgain()
    {
        RandomFlash flash = null;
        tk2dSprite a = null, b = null;
        Lvl.Load(() =>
        {
            a = Lvl.Obj("A").AddComponent<tk2dSprite>();
            b = Lvl.Obj("B").AddComponent<tk2dSprite>();
            b.color = Color.gray;
            flash = Lvl.Obj("Leds").AddComponent<RandomFlash>();
            flash.Targets = new[] { a.gameObject, b.gameObject, Lvl.Obj("SemSprite") };
            flash.FlashColor = Color.red;
            flash.BaseWaitDuration = 1;
            flash.WaitDurationDeviation = 0;
            flash.FlashDurationDeviation = 0;
        });
        EngineHost.Run(0.9f);
        Assert.Equal(Color.gray, b.color);
        EngineHost.Run(0.2f);
        Assert.Equal(Color.red, a.color);
        Assert.Equal(Color.red, b.color);
        EngineHost.Run(0.7f);
        Assert.Equal(Color.white, a.color);
        Assert.Equal(Color.gray, b.color);
    }

    [Fact]
    public void RotatorsAndLockersTurnHoldAndPullBack()
    {
        Transform spin = null, locked = null, held = null, demo = null;
        Lvl.Load(() =>
        {
            spin = Lvl.Obj("Engrenagem").transform;
            spin.gameObject.AddComponent<Rotation>().Speed = new Vector3(0, 0, 0.5f);
            locked = Lvl.Obj("Pendulo").transform;
            locked.gameObject.AddComponent<RotationLocker>();
            held = Lvl.Obj("Preso", Lvl.Obj("Pai"), 5, 5).transform;
            held.gameObject.AddComponent<PositionLocker>();
            demo = Lvl.Obj("Demo").transform;
            demo.gameObject.AddComponent<tk2dDemoButtonController>();
            Button(demo.gameObject, "SpinRight");
        });
        EngineHost.Step(0.02f);
        locked.localEulerAngles = new Vector3(0, 0, 40);
        held.localPosition = Vector3.zero;
        held.parent.position = new Vector3(100, 0, 0);
        GameObject.Find("BotaoSpinRight").GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.Step(0.5f);
        Assert.Equal(93.6f, spin.eulerAngles.z, 3);
        Assert.Equal(38, locked.localEulerAngles.z, 3);
        Assert.Equal(new Vector3(105, 5, 0), held.position);
        Assert.Equal(358, demo.eulerAngles.y, 3);
        locked.localEulerAngles = new Vector3(0, 0, 350);
        EngineHost.Step(0.02f);
        Assert.Equal(350, locked.localEulerAngles.z, 3);
    }

    [Fact]
    public void ShowHideTimeAlternatesTheRenderer()
    {
        Renderer r = null;
        Lvl.Load(() =>
        {
            var g = Lvl.Obj("Placa");
            r = g.AddComponent<Renderer>();
            var s = g.AddComponent<ShowHideTime>();
            s.StartHided = true;
            s.TimeStayHided = 1;
            s.TimeStayVisible = 0.5f;
        });
        EngineHost.Run(1);
        Assert.False(r.enabled);
        EngineHost.Run(0.1f);
        Assert.True(r.enabled);
        EngineHost.Run(0.5f);
        Assert.False(r.enabled);
    }

    static GameObject Water(float top)
    {
        var w = Lvl.Obj("Agua", null, 0, top);
        w.tag = "Water";
        Lvl.Box(w, 1000, 100, true).center = new Vector3(0, -50, 0);
        return w;
    }

    [Fact]
    public void SplashesPlayWhenAThingFallsIntoWaterAndStopWhenItLeaves()
    {
        ParticulaSaiAgua particles = null;
        GameObject thing = null, water = null;
        Lvl.Load(() =>
        {
            water = Water(0);
            thing = Lvl.Obj("Barril", null, 0, 100);
            Lvl.Box(thing, 10, 10);
            var body = thing.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 1;
            thing.AddComponent<WaterSplashCollision>().barrel = true;
            particles = thing.AddComponent<ParticulaSaiAgua>();
            particles.EfeitoSobe = Lvl.Obj("Sobe");
            particles.EfeitoSobe.AddComponent<ParticleSystem>();
            particles.EfeitoDesce = Lvl.Obj("Desce");
            particles.EfeitoDesce.AddComponent<ParticleSystem>();
            particles.OndaBorda = Lvl.Obj("Onda");
            particles.posicaoAlto = 20;
        });
        Resources.Register("SplashCai", () => { var g = new GameObject("SplashCai"); g.AddComponent<ParticleSystem>(); return g; });
        Resources.Register("BordaAgua", () => new GameObject("BordaAgua"));
        EngineHost.Step(0.02f);
        thing.transform.position = new Vector3(30, -10, 0);
        EngineHost.Step(0.02f);
        Assert.True(particles.EfeitoSobe.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(new[] { "Splash2" }, AudioController.Played);
        var splash = GameObject.Find("SplashCai(Clone)");
        Assert.Equal(new Vector3(30, 20, 0), splash.transform.position);
        Assert.True(splash.GetComponent<ParticleSystem>().isPlaying);
        var wave = water.transform.Find("BordaAgua(Clone)");
        Assert.Equal(new Vector3(30, 10, 0), wave.position);
        Assert.Equal(10, thing.GetComponent<Rigidbody>().drag);
        thing.transform.position = new Vector3(30, 100, 0);
        EngineHost.Step(0.02f);
        Assert.False(particles.EfeitoSobe.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(particles.OndaBorda.activeSelf);
        Assert.False(wave);
        Assert.Equal(1, thing.GetComponent<Rigidbody>().drag);
        thing.transform.position = new Vector3(30, -10, 0);
        EngineHost.Step(0.02f);
        Assert.True(particles.EfeitoDesce.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void TesteWalksItsFigureSevenHundredUnitsThenIdles()
    {
        SmoothMoves.BoneAnimation bones = null;
        Lvl.Load(() =>
        {
            bones = Lvl.Obj("Ini").AddComponent<SmoothMoves.BoneAnimation>();
            Lvl.Obj("Teste", null, 100, 0).AddComponent<Teste>().Ini = bones;
        });
        EngineHost.Step(0.02f);
        Assert.Equal("AndaTeste", bones.CurrentAnimation);
        Assert.Equal(102.5f, GameObject.Find("Teste").transform.position.x);
        EngineHost.Run(279 * 0.02f);
        Assert.Equal(800, GameObject.Find("Teste").transform.position.x);
        Assert.Equal("IdleTeste", bones.CurrentAnimation);
    }

    [Fact]
    public void MusicStartsWithTheSceneAtFullVolume()
    {
        Lvl.Load(() => Lvl.Obj("Musica").AddComponent<Musicas>().nomeClip = "TemaLab");
        AudioController.SetGlobalVolume(0.2f);
        EngineHost.Step(0.02f);
        Assert.Equal(new[] { "TemaLab" }, AudioController.Played);
        Assert.Equal(1, AudioController.GlobalVolume);
    }

    [Fact]
    public void SharingLogsInThenFeedsAndTheLikeButtonOpensThePage()
    {
        Lvl.Load(() =>
        {
            Lvl.Obj("FacebookController").AddComponent<FacebookController>();
            var name = Lvl.Obj("TriggerNomeFase").AddComponent<LevelNameTriggerController>();
            name.LevelName = "Laboratorio 1";
            name.enabled = false;
            var share = Lvl.Obj("BotaoCompartilhar");
            share.AddComponent<tk2dUIItem>();
            share.AddComponent<ShareScoreController>().Score = 300;
            Lvl.Obj("BotaoCurtir").AddComponent<tk2dUIItem>();
            GameObject.Find("BotaoCurtir").AddComponent<LikeButtonController>();
        });
        var facebook = GameObject.Find("FacebookController").GetComponent<FacebookController>();
        Assert.True(facebook.enabled);
        var shared = Output(() =>
        {
            EngineHost.Step(0.02f);
            GameObject.Find("BotaoCompartilhar").GetComponent<tk2dUIItem>().SimulateClick();
        });
        Assert.Contains("login result: ", shared);
        Assert.Contains("Feed callback: ", shared);
        Assert.Contains("OpenURL https://social.example/game-page/",
            Output(() => GameObject.Find("BotaoCurtir").GetComponent<tk2dUIItem>().SimulateClick()));

        FacebookController second = null;
        EngineHost.RegisterScene("Outra", () => second = Lvl.Obj("FacebookController").AddComponent<FacebookController>());
        EngineHost.LoadScene("Outra");
        EngineHost.Step(0.02f);
        Assert.True(facebook);
        Assert.False(second);
    }

    [Fact]
    public void LoadingPutsItsFadeUnderTheHudCamera()
    {
        Transform hud = null;
        Lvl.Load(() =>
        {
            hud = Lvl.Obj("HUD", null, 50, 50).transform;
            Lvl.Obj("Carregando").AddComponent<LoadingController>().cameraHUD = hud;
        });
        Resources.Register("HUD/PretoFade", () => { var g = new GameObject("PretoFade"); g.AddComponent<tk2dSprite>(); return g; });
        EngineHost.Step(0.02f);
        var fade = GameObject.Find("PretoFade(Clone)");
        Assert.Equal(hud, fade.transform.parent);
        Assert.Equal(hud.position, fade.transform.position);
        Assert.NotSame(Resources.Load("HUD/PretoFade"), fade);
    }

    [Fact]
    public void BoxCasterCountsWhatABoxAtAPlaceWouldTouch()
    {
        BoxCaster caster = null;
        BoxCollider subject = null;
        Lvl.Load(() =>
        {
            var g = Lvl.Obj("Caster");
            g.AddComponent<Rigidbody>().isKinematic = true;
            caster = g.AddComponent<BoxCaster>();
            subject = Lvl.Box(Lvl.Obj("Caixa", null, 500, 500), 20, 20);
            Lvl.Box(Lvl.Obj("A", null, 5, 5), 4, 4);
            Lvl.Box(Lvl.Obj("B", null, 15, 15), 4, 4);
            Lvl.Box(Lvl.Obj("C", null, 105, 5), 4, 4);
        });
        EngineHost.Step(0.02f);
        Assert.Equal(2, caster.CheckCollisions(subject, Vector3.zero));
        EngineHost.Step(0.02f);
        Assert.Equal(1, caster.CheckCollisions(subject, new Vector3(100, 0, 0)));
        Assert.Equal(1, caster.CheckCollisions(subject, new Vector3(90, -5, 0)));
        Assert.Equal(0, caster.CheckCollisions(subject, new Vector3(-100, 0, 0)));
    }
}

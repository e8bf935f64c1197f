/*
 * Exercises camera panning, section unlocking, the level-name intro, trophies and the end score,
 * the end panel buttons, checkpoint restore of a candy, balloon entries and a finger pointer, all
 * on one level that Lvl.Level builds with Build. Build runs inside the registered scene every time
 * that scene loads, and it counts its runs in builds. The restart test uses that count to confirm
 * the level was built again. Start loads the level and runs two seconds. Drag and Place then drive
 * the pointer or Mini's position, and each advances the engine host afterwards.
 */
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using UnityEngine;
using Xunit;
using static Lvl;

// Camera, sections and HUD: the shared level with the HUD (pause menu, mandala, level name intro,
// end panel), a candy, a balloon, and triggers that unlock the second section, end the level and show the balloon.
public class HudTests
{
    private GameObject mandala, title, balloon, candy;
    private Transform endPanel;
    /// <summary>
    /// xUnit creates a new instance for each test, so this count starts at 0 in every test.
    /// </summary>
    private int builds;

    private void Build(GameObject level)
    {
        // Resources are registered on each build because Lvl.Load's Fresh.Start empties the
        // registered builders before the scene is built.
        builds++;
        Resources.Register("HUD/Trofeu", () => { var g = new GameObject("Trofeu"); g.AddComponent<tk2dSprite>(); g.AddComponent<TrophyController>(); return g; });
        Resources.Register("PrefabsAnime/World_1/Festa", () => new GameObject("Festa"));
        var hud = GameObject.Find("HudCamera");
        Kid(hud, "MenuPausa").AddComponent<GameMenuController>();
        Kid(hud, "MenuPausa/Painel").SetActive(false);
        (mandala = Kid(hud, "MandalaSelecao")).AddComponent<MandalaController>();
        mandala.SetActive(false);

        candy = Obj("Bala", level, 300);
        Box(candy, 30, 30, true);
        candy.AddComponent<CandyController>().CandyType = Candies.Banana;
        var b = (balloon = Obj("Balao", level)).AddComponent<BalloonController>();
        Kid(balloon, "Texto").AddComponent<tk2dTextMesh>();
        // Two entries, each with a Timeout of 1. The balloon test expects Mini's raw "#hello"
        // first, then Ini's text passed through Loc.Get.
        b.Entries = new[] { Entry(Weights.Mini, "#hello"), Entry(Weights.Ini, "#facebook_share_title") };

        title = Kid(hud, "AnchorMiddleCenter/NomeFase");
        Kid(title, "ExplodeFolha").AddComponent<ParticleSystem>();
        Kid(title, "Offset", "Texto").AddComponent<tk2dTextMesh>();
        title.SetActive(false);
        var intro = Obj("TriggerNomeFase", level).AddComponent<LevelNameTriggerController>();
        (intro.LevelName, intro.NameObject, intro.FallTime, intro.RotateTime) = ("Fase", title, 0.5f, 0.5f);

        Obj("FacebookController").AddComponent<FacebookController>();
        Kid(hud, "BotaoFacebook").AddComponent<tk2dUIItem>().gameObject.AddComponent<ShareScoreController>();
        var end = Kid(hud, "AnchorMiddleCenter/MenuFinalFase");
        Kid(end, "TelaCinza").AddComponent<tk2dSprite>();
        Kid(end, "ExplodeFolha").AddComponent<ParticleSystem>();
        Kid(end, "AreaColetaveis/StartPoint", "AreaColetaveis/EndPoint", "AnimationContainer", "NewRecord", "AreaNome/NomeText").AddComponent<tk2dTextMesh>();
        Kid(end, "AreaColetaveis/Pontos").AddComponent<tk2dTextMesh>();
        foreach (var n in new[] { "BotaoContinue", "BotaoRestart", "BotaoSai" }) Kid(end, "AreaBotoes/" + n).AddComponent<tk2dUIItem>();
        (endPanel = end.transform).gameObject.SetActive(false);

        // Placed at x 600 for Mini, with a Mini place at dx 0 and assigned to section 1, which is
        // the section Lvl.Level builds locked. The trigger test expects standing here to unlock
        // it.
        Trigger<LevelTriggerController>(level, 600, Weights.Mini, (Weights.Mini, 0)).SectionId = 1;
        Trigger<EndLevelTriggerController>(level, 1500, Weights.Mini);
        // At x -600, well left of the figures' starting x values, so this trigger fires only when
        // a test places Mini there.
        Trigger<BalloonTriggerController>(level, -600, Weights.Mini).TargetBalloon = balloon.transform;
    }

    private static BalloonEntry Entry(Weights target, string key) => new BalloonEntry { Target = target, LocalizationKey = key, Timeout = 1 };

    private ControllerManager Start()
    {
        var cm = Level(Build);
        // These two seconds let the level-name intro finish. The intro test reads its result
        // straight after Start.
        EngineHost.Run(2);
        return cm;
    }

    private static void Drag(float dx)
    {
        // Presses at (500, 400), then moves in ten equal steps of dx/10, one 0.02 s frame each, so
        // the input sees a drag rather than a click. Two seconds run after release before the
        // caller reads the camera.
        Input.SetMousePosition(new Vector3(500, 400, 0));
        Input.SetMouseButton(0, true);
        EngineHost.Step(0.02f);
        for (int i = 1; i <= 10; i++)
        {
            Input.SetMousePosition(new Vector3(500 + dx * i / 10, 400, 0));
            EngineHost.Step(0.02f);
        }
        Input.SetMouseButton(0, false);
        EngineHost.Run(2);
    }

    private static void Place(float x)
    {
        // z 70 keeps Mini's box overlapping the 10-deep boxes of objects on the Level object at z
        // 75. The 0.1 s run gives triggers and collisions at that spot some frames.
        Managers.Get<ControllerManager>().Characters.Get(Weights.Mini).Position = new Vector3(x, 0, 70);
        EngineHost.Run(0.1f);
    }

    [Fact]
    public void DraggingPansTheCameraAndStopsAtTheUnlockedSectionsEdge()
    {
        var cam = Start().Camera;
        Drag(-300);
        // A leftward drag of 300 moves the camera right by 300. Larger drags stop at ±512, which
        // keeps half of a 1024 view inside the first section's span of -1024 to 1024.
        Assert.Equal(300, cam.CameraPosition.x, 0);
        Drag(-2000);
        Assert.Equal(1024 - 512, cam.CameraPosition.x, 0);
        Drag(3000);
        Assert.Equal(-1024 + 512, cam.CameraPosition.x, 0);
    }

    [Fact]
    public void ALevelTriggerUnlocksItsSectionAndMovesTheCameraThere()
    {
        var cam = Start().Camera;
        Place(600);
        EngineHost.Run(1);
        // One second after the trigger the camera is still travelling. After five more it rests on
        // the second section's centre, 2048. Dragging then stops at 3072 - 512, the far edge of
        // both unlocked sections.
        Assert.InRange(cam.CameraPosition.x, 1, 2000);
        EngineHost.Run(5);
        Assert.Equal(2048, cam.CameraPosition.x, 0);
        Drag(-3000);
        Assert.Equal(3072 - 512, cam.CameraPosition.x, 0);
    }

    [Fact]
    public void TheLevelNameIntroShowsTheNameThenTheMandala()
    {
        Start();
        // After Start's two seconds, the intro has written the name, hidden the title again and
        // shown the mandala.
        Assert.Equal(("Fase", false, true), (title.transform.Find("Texto").GetComponent<tk2dTextMesh>().text, title.activeSelf, mandala.activeSelf));
    }

    [Fact]
    public void ACollectedCandyLightsItsTrophyAndCountsInTheEndScore()
    {
        var cm = Start();
        var trophy = cm.GameMenu.Trophies.Single().GetComponent<tk2dSprite>();
        // The only trophy starts gray. Collecting the candy at x 300 hides the candy and turns the
        // trophy white. Reaching the end trigger at 1500 shows the end panel and hides the pause
        // menu and the mandala. After five seconds the score text reads 200.
        Assert.Equal(Color.gray, trophy.color);
        Place(300);
        Assert.False(candy.activeSelf);
        Assert.Equal(Color.white, trophy.color);
        Place(1500);
        Assert.Equal((true, false, false), (endPanel.gameObject.activeSelf, cm.GameMenu.gameObject.activeSelf, mandala.activeSelf));
        EngineHost.Run(5);
        Assert.Equal("200", endPanel.Find("AreaColetaveis/Pontos").GetComponent<tk2dTextMesh>().text);
    }

    [Fact]
    public void TheEndPanelsRestartReloadsTheLevelAndBackGoesToTheSelector()
    {
        Start();
        EngineHost.RegisterScene(LevelManager.LevelSelector, () => { });
        // Each pass walks Mini onto the end trigger and clicks one button. Restart reloads
        // "Level", which runs Build a second time. The exit button loads the selector scene,
        // registered here with an empty builder, so builds stays at 2.
        foreach (var (button, scene) in new[] { ("BotaoRestart", "Level"), ("BotaoSai", LevelManager.LevelSelector) })
        {
            Place(1500);
            endPanel.Find("AreaBotoes/" + button).GetComponent<tk2dUIItem>().SimulateClick();
            EngineHost.Step(0.02f);
            Assert.Equal((scene, 2), (Application.loadedLevelName, builds));
        }
    }

    [Fact]
    public void ACheckpointBringsBackACandyCollectedAfterIt()
    {
        var cm = Start();
        var trophy = cm.GameMenu.Trophies.Single().GetComponent<tk2dSprite>();
        // The checkpoint is set before the candy is taken, so loading it must return the candy
        // unconsumed and its trophy to gray.
        Managers.Get<CheckpointManager>().SetCheckpoint();
        Place(300);
        Assert.True(Managers.Get<CheckpointManager>().LoadCheckpoint());
        Assert.True(candy.activeSelf);
        Assert.False(candy.GetComponent<CandyController>().WasConsumed);
        Assert.Equal(Color.gray, trophy.color);
    }

    [Fact]
    public void ABalloonTriggerShowsEachEntryAtItsFigureInTurn()
    {
        var cm = Start();
        var text = balloon.transform.Find("Texto");
        Assert.False(text.gameObject.activeSelf);
        // With Mini on the trigger at -600, the text shows under Mini's BalloonContainer with the
        // first key. One Timeout later it moves to Ini's container with the second key localized.
        // One more second after that, the text hides.
        Place(-600);
        Assert.True(text.gameObject.activeSelf);
        Assert.Equal(cm.Characters.Get(Weights.Mini).BalloonContainer, balloon.transform.parent);
        Assert.Equal("#hello", text.GetComponent<tk2dTextMesh>().text);
        EngineHost.Run(1);
        Assert.Equal(cm.Characters.Get(Weights.Ini).BalloonContainer, balloon.transform.parent);
        Assert.Equal(Loc.Get("#facebook_share_title"), text.GetComponent<tk2dTextMesh>().text);
        EngineHost.Run(1);
        Assert.False(text.gameObject.activeSelf);
    }

    [Fact]
    public void AFingerPointerShowsItselfAndEnablesItsSkillThenShowsItsNextBalloon()
    {
        var skills = Start().Skill;
        // The skill is disabled first so that the first Execute can be seen enabling it.
        skills.SetEnabled(Skill.GimmeAHand, false);
        var finger = Obj("Dedo").AddComponent<FingerPointController>();
        (finger.NextBalloon, finger.SkillToEnable) = (balloon.GetComponent<BalloonController>(), Skill.GimmeAHand);
        // One frame lets the new component start before it is executed.
        EngineHost.Step(0.02f);
        finger.Execute(null);
        Assert.True(finger.gameObject.activeSelf && skills.IsEnabled(Skill.GimmeAHand));
        Assert.False(balloon.transform.Find("Texto").gameObject.activeSelf);
        // The second Execute removes the finger, which its bool conversion reports after the next
        // frame, and it shows the next balloon's text.
        finger.Execute(null);
        EngineHost.Step(0.02f);
        Assert.False(finger);
        Assert.True(balloon.transform.Find("Texto").gameObject.activeSelf);
    }
}

using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;
using UnityEngine;
using Xunit;

// Camera, sections and HUD (issue 5): a level with two sections (the second locked), the HUD, a candy, a balloon and triggers.
public class HudTests
{
    private GameObject menu, painel, mandala, balloon, candy;
    private Transform endPanel;

    private static GameObject Obj(string name, Transform parent, Vector3 pos, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.position = pos;
        g.SetActive(active);
        return g;
    }

    private static T Add<T>(string name, Transform parent, Vector3 pos) where T : Component => Obj(name, parent, pos).AddComponent<T>();

    private static void Figure<T>(Transform parent, string name, float x, bool active, params Weights[] group) where T : Character
    {
        var pos = new Vector3(x, 0, 70);
        var g = Obj(name, parent, pos);
        g.AddComponent<tk2dSprite>();
        g.AddComponent<tk2dSpriteAnimator>();
        g.AddComponent<BoxCollider>().size = new Vector3(50, 100, 10);
        g.AddComponent<Rigidbody>().useGravity = false;
        var p = Obj("Particulas", g.transform, pos).transform;
        Add<ParticleSystem>("Principal", p, pos);
        Obj("Seta", p, pos);
        Obj("Buttons", g.transform, pos);
        Obj("BalloonPosition", g.transform, pos + new Vector3(20, 80, 0));
        var c = g.AddComponent<T>();
        c.StartActive = active;
        if (c is GroupedCharacter gc) gc.GroupInfo = group.Select(w => new UngroupInfo { Weight = w }).ToArray();
    }

    private static T Trigger<T>(string name, float x) where T : TriggerControllerBase
    {
        var t = Add<T>(name, null, new Vector3(x, 0, 70));
        t.TargetCharacters = Weights.Mini;
        t.Constraints = new LevelConstraint[0];
        var box = Add<TriggerActivator>("Activator", t.transform, t.transform.position).gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(100, 200, 50);
        Obj("Mini", box.transform, t.transform.position);
        return t;
    }

    private void Build()
    {
        Obj("Managers", null, Vector3.zero).AddComponent<Managers>();
        var ctl = Obj("Controllers", null, Vector3.zero).transform;
        var cam = Add<CameraController>("CameraController", ctl, Vector3.zero).transform;
        Add<Camera>("MainCamera", cam, new Vector3(-2000, 0, -500)).gameObject.tag = "MainCamera";
        var hud = Add<Camera>("HudCamera", cam, new Vector3(0, 10000, -500)).transform;
        var sections = Obj("SectionsController", ctl, Vector3.zero).AddComponent<SectionsController>().transform;
        for (int i = 0; i < 2; i++)
        {
            var s = Add<Section>("S" + i, sections, new Vector3(2048 * i, 0, 0));
            s.id = i;
            s.locked = i == 1;
            s.Size = new Vector2(2048, 768);
        }
        Add<InputController>("InputController", ctl, Vector3.zero);
        Add<SkillManager>("SkillManager", ctl, Vector3.zero).skills = new SkillManager.SkillConfig[0];
        var chars = Add<CharactersController>("CharactersController", ctl, Vector3.zero).transform;
        Figure<Mini>(chars, "Mini", 0, true);
        Figure<Ini>(chars, "Ini", -200, true);
        Figure<GroupedCharacter>(chars, "MiniIni", 0, false, Weights.Mini, Weights.Ini);
        Figure<Mo>(chars, "Mo", -300, true);
        Figure<GroupedCharacter>(chars, "MiniMo", 0, false, Weights.Mini, Weights.Mo);
        Figure<GroupedCharacter>(chars, "IniMo", 0, false, Weights.Ini, Weights.Mo);
        Figure<GroupedCharacter>(chars, "MiniIniMo", 0, false, Weights.Mini, Weights.Ini, Weights.Mo);
        Figure<FatMo>(chars, "FatMo", 0, false);

        var at = hud.position;
        menu = Add<GameMenuController>("MenuPausa", hud, at).gameObject;
        painel = Obj("Painel", menu.transform, at, false);
        mandala = Obj("MandalaSelecao", hud, at, false);
        mandala.AddComponent<MandalaController>();
        Add<Assets.Scripts.Controller.MinimapController>("Minimap", hud, at);
        Add<tk2dUIItem>("GoLeftIndicator", hud, at);
        Add<tk2dUIItem>("GoRightIndicator", hud, at);
        Add<SaiRetornaCena>("SaiRetornaCena", null, Vector3.zero).retorna = true;

        var c = Add<CandyController>("Bala", null, new Vector3(300, 0, 70));
        c.CandyType = Candies.Banana;
        var box = c.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(30, 30, 10);
        candy = c.gameObject;

        var b = Add<BalloonController>("Balao", null, Vector3.zero);
        Add<tk2dTextMesh>("Texto", b.transform, Vector3.zero);
        b.Entries = new[] { Entry(Weights.Mini, "#hello"), Entry(Weights.Ini, "#facebook_share_title") };
        balloon = b.gameObject;

        var anchor = Obj("AnchorMiddleCenter", hud, at).transform;
        var title = Obj("NomeFase", anchor, at, false);
        Add<ParticleSystem>("ExplodeFolha", title.transform, at);
        Obj("Offset", title.transform, at);
        Add<tk2dTextMesh>("Texto", title.transform, at);
        var intro = Add<LevelNameTriggerController>("TriggerNomeFase", null, Vector3.zero);
        intro.LevelName = "Fase";
        intro.NameObject = title;
        intro.FallTime = intro.RotateTime = 0.5f;

        Obj("FacebookController", null, Vector3.zero).AddComponent<FacebookController>();
        Add<tk2dUIItem>("BotaoFacebook", hud, at).gameObject.AddComponent<ShareScoreController>();
        endPanel = Obj("MenuFinalFase", anchor, at, false).transform;
        Add<tk2dSprite>("TelaCinza", endPanel, at);
        Add<ParticleSystem>("ExplodeFolha", endPanel, at);
        Add<tk2dTextMesh>("NomeText", Obj("AreaNome", endPanel, at).transform, at);
        var area = Obj("AreaColetaveis", endPanel, at).transform;
        Obj("StartPoint", area, at);
        Obj("EndPoint", area, at + new Vector3(400, 0, 0));
        Add<tk2dTextMesh>("Pontos", area, at);
        Obj("AnimationContainer", endPanel, at);
        Obj("NewRecord", endPanel, at, false);
        var buttons = Obj("AreaBotoes", endPanel, at).transform;
        foreach (var n in new[] { "BotaoContinue", "BotaoRestart", "BotaoSai" }) Add<tk2dUIItem>(n, buttons, at);

        Trigger<LevelTriggerController>("LevelTrigger", 600).SectionId = 1;
        Trigger<EndLevelTriggerController>("EndTrigger", 1500);
        Trigger<BalloonTriggerController>("BalloonTrigger", -600).TargetBalloon = balloon.transform;
    }

    private static BalloonEntry Entry(Weights target, string key) => new BalloonEntry { Target = target, LocalizationKey = key, Timeout = 1 };

    private ControllerManager Start()
    {
        Fresh.Start();
        Resources.Register("HUD/Trofeu", () => { var g = new GameObject("Trofeu"); g.AddComponent<tk2dSprite>(); g.AddComponent<TrophyController>(); return g; });
        Resources.Register("PrefabsAnime/World_1/Festa", () => new GameObject("Festa"));
        EngineHost.RegisterScene("fase", Build);
        EngineHost.LoadScene("fase");
        Managers.Get<LevelManager>().RegisterLevel(0, "fase2");
        EngineHost.Run(2);
        return Managers.Get<ControllerManager>();
    }

    private static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineHost.Step(0.02f);
        Input.SetKey(key, false);
        EngineHost.Step(0.02f);
    }

    private static void Drag(float dx)
    {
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

    private static void Place(ControllerManager cm, float x)
    {
        cm.Characters.Get(Weights.Mini).Position = new Vector3(x, 0, 70);
        EngineHost.Run(0.1f);
    }

    [Fact]
    public void DraggingPansTheCameraAndStopsAtTheUnlockedSectionsEdge()
    {
        var cam = Start().Camera;
        Drag(-300);
        Assert.Equal(-212, cam.CameraPosition.x, 0);
        Drag(-2000);
        Assert.Equal(1024 - 512, cam.CameraPosition.x, 0);
        Drag(3000);
        Assert.Equal(-1024 + 512, cam.CameraPosition.x, 0);
    }

    [Fact]
    public void ALevelTriggerUnlocksItsSectionAndMovesTheCameraThere()
    {
        var cm = Start();
        Place(cm, 600);
        Assert.Equal(4096, cm.Sections.Boundaries.width);
        EngineHost.Run(1);
        Assert.InRange(cm.Camera.CameraPosition.x, 0, 2000);
        EngineHost.Run(5);
        Assert.Equal(2048, cm.Camera.CameraPosition.x, 0);
        Drag(-3000);
        Assert.Equal(3072 - 512, cm.Camera.CameraPosition.x, 0);
    }

    [Fact]
    public void EscapeTogglesThePauseMenu()
    {
        Start();
        Press(KeyCode.Escape);
        Assert.True(painel.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Press(KeyCode.Escape);
        Assert.False(painel.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheLevelNameIntroEndsWithTheMenuClosedAndTheMandalaShown()
    {
        Start();
        Assert.True(menu.activeSelf);
        Assert.False(painel.activeSelf);
        Assert.True(mandala.activeSelf);
    }

    [Fact]
    public void ACollectedCandyLightsItsTrophyAndCountsInTheEndScore()
    {
        var cm = Start();
        var trophy = cm.GameMenu.Trophies.Single().GetComponent<tk2dSprite>();
        Assert.Equal(Color.gray, trophy.color);
        Place(cm, 300);
        Assert.False(candy.activeSelf);
        Assert.Equal(Color.white, trophy.color);
        Place(cm, 1500);
        Assert.True(endPanel.gameObject.activeSelf);
        Assert.False(menu.activeSelf);
        Assert.False(mandala.activeSelf);
        EngineHost.Run(5);
        Assert.Equal("200", endPanel.FindChild("AreaColetaveis").FindChild("Pontos").GetComponent<tk2dTextMesh>().text);
    }

    [Fact]
    public void ACheckpointBringsBackACandyCollectedAfterIt()
    {
        var cm = Start();
        var trophy = cm.GameMenu.Trophies.Single().GetComponent<tk2dSprite>();
        Managers.Get<CheckpointManager>().SetCheckpoint();
        Place(cm, 300);
        Assert.True(Managers.Get<CheckpointManager>().LoadCheckpoint());
        Assert.True(candy.activeSelf);
        Assert.False(candy.GetComponent<CandyController>().WasConsumed);
        Assert.Equal(Color.gray, trophy.color);
    }

    [Fact]
    public void ABalloonTriggerShowsEachEntryAtItsFigureInTurn()
    {
        var cm = Start();
        var text = balloon.transform.FindChild("Texto");
        Assert.False(text.gameObject.activeSelf);
        Place(cm, -600);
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
    public void AFingerPointerShowsItselfThenItsNextBalloon()
    {
        Start();
        var finger = Obj("Dedo", null, Vector3.zero).AddComponent<FingerPointController>();
        finger.NextBalloon = balloon.GetComponent<BalloonController>();
        EngineHost.Step(0.02f);
        finger.Execute(null);
        Assert.True(finger.gameObject.activeSelf);
        Assert.False(balloon.transform.FindChild("Texto").gameObject.activeSelf);
        finger.Execute(null);
        EngineHost.Step(0.02f);
        Assert.False(finger);
        Assert.True(balloon.transform.FindChild("Texto").gameObject.activeSelf);
    }

    [Fact]
    public void SectionBoundsCoverOnlyUnlockedSectionsAndKeepTheCameraInside()
    {
        var cm = Start();
        Assert.Equal(new Rect(-1024, -384, 2048, 768), cm.Sections.Boundaries);
        Assert.Equal(-512, cm.Camera.CameraPosition.x, 0);
        cm.Camera.MoveTo(1, 500, 1, false);
        Assert.Equal(new Vector3(512, 0, -500), cm.Camera.CameraPosition);
        cm.Sections.UnlockSection(1);
        cm.Sections.UnlockSection(7);
        Assert.Equal(new Rect(-1024, -384, 4096, 768), cm.Sections.Boundaries);
        cm.Camera.MoveTo(1, 500, 0.5f, false);
        Assert.Equal(new Vector3(2048, 0, -500), cm.Camera.CameraPosition);
    }
}

/*
 * Runs the end-of-level sequence when its trigger executes. Start finds the HUD end panel and its
 * children by name, caches controllers and the trophy prefab, and wires the three buttons to level
 * navigation. Execute builds one trophy per menu trophy and sums the scores of consumed candies.
 * It then records the result through SaveManager, logs an analytics event and unlocks the next
 * level. After hiding the game menu and mandala, it chains tweens: a background fade, a panel zoom
 * with particles, an epic animation plus trophy animations once the zoom ends, and a delayed score
 * count-up that may reveal a new-record marker.
 */
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Fentenix.Easing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Bottle;
using Random = UnityEngine.Random;

public class EndLevelTriggerController : TriggerControllerBase
{
	public float ZoomInDuration = 1.0f;
	public float BackgroundFadeDuration = 5.0f;
	public bool ShouldGoBackToMenu = false;

	private string levelDescName;
	private CameraController cameraController;
	private GameMenuController gameMenuController;
	private MandalaController mandalaController;
	private GameObject trophyPrefab;
	private List<TrophyController> trophies;

	//Elements
	private Transform endLevelPanel;
	private Transform trophiesPanel;
	private Transform trophiesPanelStart;
	private Transform trophiesPanelEnd;
	private Transform animContainer;
	private tk2dBaseSprite bg;
	private ParticleSystem particles;
	/// <summary>
	/// Tweened from 0 to 1 by Execute; the background alpha is half of it, so the fade ends at 0.5.
	/// </summary>
	private float progress = 0;


	//Name
	private Transform namePanel;
	private tk2dTextMesh nameTextMesh;

	//Score
	private tk2dTextMesh scoreTextMesh;
	/// <summary>
	/// Tweened from 0 to 1 to drive the score count-up, and reset to 0 in Execute before each run.
	/// </summary>
	private float scoreProgress = 0;

	protected override void Start()
	{
		base.Start();

		cameraController = Managers.Get<ControllerManager>().Camera;
		gameMenuController = Managers.Get<ControllerManager>().GameMenu;
		mandalaController = Managers.Get<ControllerManager>().Mandala;

		trophies = new List<TrophyController>();

		trophyPrefab = Resources.Load("HUD/Trofeu") as GameObject;

		// Every element here is looked up by child name under the HUD camera's AnchorMiddleCenter,
		// so renaming an object in that hierarchy leaves a null that the next FindChild or
		// GetComponent call dereferences.
		var anchorMiddleCenter = cameraController.HudCamera.transform.FindChild("AnchorMiddleCenter");

		endLevelPanel = anchorMiddleCenter.FindChild("MenuFinalFase");

		var bgGo = endLevelPanel.FindChild("TelaCinza");
		bg = bgGo.GetComponent<tk2dSprite>();

		var explodeGo = endLevelPanel.FindChild("ExplodeFolha");
		particles = explodeGo.particleSystem;

		namePanel = endLevelPanel.FindChild("AreaNome");

		var nameTextMeshGo = namePanel.FindChild("NomeText");
		nameTextMesh = nameTextMeshGo.GetComponent<tk2dTextMesh>();

		trophiesPanel = endLevelPanel.FindChild("AreaColetaveis");
		trophiesPanelStart = trophiesPanel.FindChild("StartPoint");
		trophiesPanelEnd = trophiesPanel.FindChild("EndPoint");

		var scoreTextMeshGo = trophiesPanel.FindChild("Pontos");
		scoreTextMesh = scoreTextMeshGo.GetComponent<tk2dTextMesh>();

		animContainer = endLevelPanel.FindChild("AnimationContainer");
		
		var buttonsPanel = endLevelPanel.FindChild("AreaBotoes");
		(buttonsPanel.FindChild("BotaoContinue")).GetComponent<tk2dUIItem>().OnClick += OnContinueButtonClick;
		(buttonsPanel.FindChild("BotaoRestart")).GetComponent<tk2dUIItem>().OnClick += OnRestartButtonClick;
		(buttonsPanel.FindChild("BotaoSai")).GetComponent<tk2dUIItem>().OnClick += OnBackButtonClick;

		// The level title comes from the LevelNameTriggerController on the object named
		// TriggerNomeFase; without that object levelDescName stays null.
		GameObject nameTriggerGameObject = GameObject.Find("TriggerNomeFase");
		if (nameTriggerGameObject != null)
		{
			levelDescName = nameTriggerGameObject.GetComponent<LevelNameTriggerController>().LevelName;
		}
	}

	private void OnRestartButtonClick()
	{
		Managers.Get<LevelManager>().ReloadLevel();
	}

	private void OnBackButtonClick()
	{
		Managers.Get<LevelManager>().LoadLevelSelector();
	}

	private void OnContinueButtonClick()
	{
		if (ShouldGoBackToMenu)
			Managers.Get<LevelManager>().LoadLevelSelector();
		else
			Managers.Get<LevelManager>().LoadNextLevel();
	}

	protected override void Execute()
	{
		nameTextMesh.text = levelDescName;
		nameTextMesh.Commit();

		CreateTrophies();

		// Only consumed candies count, and each scores the stored per-type value under the key
		// Candy: plus its CandyType, so a type with no stored value adds 0.
		var candies = trophies.Where(t =>  t.Candy.WasConsumed)
							.Select(t => new CandyInfo() 
			             						{	Id = t.Candy.CandyId, 
			             							Score = ProjectPrefs.GetInt("Candy:" + t.Candy.CandyType, 0)})
			             						.ToArray();
		var score = 0;
		foreach (var candy in candies)
			score += candy.Score;

		var saveManager = Managers.Get<SaveManager>();
		var levelManager = Managers.Get<LevelManager>();
		var world = PlayerPrefs.GetInt("World", 1);
		var levelName = Application.loadedLevelName;
		// SetScore's result supplies the score given to the share controller and the Best flag
		// that later shows NewRecord; the local sum feeds analytics and the count-up text.
		var newScore = saveManager.SetScore(levelName, candies);

		// The world number is zero-padded to three digits, so world 2 in level X gives Finish
		// Level:002:X.
		var name = string.Format("Finish Level:{0:D3}:{1}", world, levelName);

		GA.API.Design.NewEvent(name, score);

		saveManager.UnlockLevel(levelManager.GetNextLevelName());
						


		// Tweens are cleared before the sequence starts so that earlier ones do not keep animating
		// these fields.
		KillAllTweens();

		gameMenuController.HideMenu();

		mandalaController.HideMandala();

		// The panel starts at zero scale and is grown to full size by the zoom tween below.
		endLevelPanel.localScale = Vector3.zero;
		endLevelPanel.gameObject.SetActive(true);

		var shareController = GameObject.Find("BotaoFacebook").GetComponent<ShareScoreController>();
		shareController.Score = newScore.Score;

		// The background starts as fully transparent black, and the particles fire at 70% of the
		// zoom, which is 0.7 s with the default 1 s.
		bg.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		DelayedCall(0.7 * ZoomInDuration, (p) => 
		                    {                     
                                particles.Play();
		                    });

		bg.gameObject.SetActive(true);
		To(this, BackgroundFadeDuration, new
		{
			progress = 1,
			ease = Quad.easeInOut,
			onUpdate = new Action<object>(p => bg.color = new Color(0.0f, 0.0f, 0.0f, progress * 0.5f))
		});

		// The epic animation and the trophy animations wait until the panel has finished zooming
		// in.
		To(endLevelPanel, ZoomInDuration, new
		{
			localScale = Vector3.one,
			ease = CustomBounceOut.ease,
			onComplete = new Action<object>(p => {
				ShowEpicAnimation(world);
				AnimateTrophies();
			})
		});


		scoreTextMesh.text = "0";
		scoreTextMesh.Commit();

		// Count-up timing scales with the number of consumed candies. Three candies give a 6 s
		// count that starts after ZoomInDuration + 3 s, which is 4 s with the default zoom; with
		// no candies, scoreTime is 0.
		var count = candies.Count();
		var scoreTime = count * 2;
		var last = 0;
		scoreProgress = 0;
		To(this, scoreTime, new
		{
			scoreProgress = 1,
			ease = Linear.ease,
			delay = ZoomInDuration + count,
			onUpdate = new Action<object>(p => 
			{
				// Applies a fifth-power ease-out to a linear tween. At scoreProgress 0.5,
				// realProgress is 1 - 0.5^5 = 0.96875, so a score of 200 shows 193 halfway
				// through.
				var realProgress = 1.0f - Mathf.Pow(1.0f - scoreProgress, 5.0f);
				var currentScore = Mathf.FloorToInt(score * realProgress);
			
				scoreTextMesh.text = currentScore.ToString(CultureInfo.InvariantCulture);
				scoreTextMesh.Commit();

				// The Score sound plays only on updates where the displayed number rose.
				if (last < currentScore)
					AudioController.Play("Score");

				last = currentScore;
			}),
			onComplete = new Action<object>(p => 
			{
				if (newScore.Best)
					endLevelPanel.FindChild("NewRecord").gameObject.SetActive(true);
			})
		});
	}

	private void ShowEpicAnimation(int world) 
	{
		// Picks a random prefab from the world's PrefabsAnime folder. Random.Range with ints
		// excludes its upper bound, so the index falls in 0..Length-1, and the folder needs at
		// least one prefab.
		var animations = Resources.LoadAll(string.Format("PrefabsAnime/World_{0}/",world));
		var index      = Random.Range(0, animations.Length);
		
		var anime = Instantiate(animations[index]) as GameObject;
		anime.transform.parent = animContainer;
		anime.transform.localScale = Vector3.one;
		anime.transform.localPosition = new Vector3(-920, -360, 165);
	}

	private void CreateTrophies()
	{
		// Clones one trophy per trophy in the game menu, gives it the same candy, and then lays
		// them all out.
		foreach(var trophy in gameMenuController.Trophies)
		{
			var t = CreateTrophy();
			t.SetCandy(trophy.Candy);
			trophies.Add(t);
		}
		PositionTrophies();
	}

	private TrophyController CreateTrophy()
	{
		var trophy = Instantiate(trophyPrefab) as GameObject;

		if (trophy == null)
			return null;
		
		trophy.transform.parent 		= trophiesPanel;
		trophy.transform.localPosition	= trophiesPanelStart.localPosition;

		return trophy.GetComponent<TrophyController>();
	}

	private void PositionTrophies()
	{
		// Layout splits the start-end span into Count+1 segments and places each trophy at
		// CandyId+1 of them, lifted 40 units. With 3 trophies and CandyIds 0..2 they land at 1/4,
		// 2/4 and 3/4, leaving both ends empty.
		var count 		= trophies.Count + 1;
		var start		= trophiesPanelStart.localPosition;
		var end			= trophiesPanelEnd.localPosition;

		var ordered 	= trophies.OrderBy(t => t.Candy.CandyId);
		
		foreach (var item in ordered)
		{
			var position = item.Candy.CandyId;
			item.transform.localPosition = GetPositionBetween(start, end, count, position + 1) + new Vector3(0, 40, 0);
		}
	}

	private Vector3 GetPositionBetween(Vector3 a, Vector3 b, int seguiments, int position)
	{
		// Linear interpolation from a to b: position 1 of 4 segments gives 0.75·a + 0.25·b.
		float t = (float)position / (float)seguiments;
		float u = 1.0f - t;

		return t * b + u * a;
	}

	protected void AnimateTrophies(object param = null)
	{		
		var time = 0f;
		// Only trophies whose candy state is Achived animate, in CandyId order. Each Animate call
		// starts from the previous call's returned value less 0.5, which chains the animations.
		var candies = trophies.Where(p => p.Candy.State == (int)CandyController.TrophyState.Achived)
							  .OrderBy	(p => p.Candy.CandyId);

		foreach (var candy in candies)
			time = candy.Animate(0.3f,time) - 0.5f;
	}

}

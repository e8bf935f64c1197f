/*
 * Unlocks a level section when its trigger executes, either at once or, when an Indicator side is
 * set, after the player clicks the matching HUD arrow. Unlocking logs a puzzle-finished analytics
 * event, unlocks SectionId, and optionally moves the camera and sets a checkpoint. It then sends
 * each target character found in the trigger walking to its destination, retargeting a walk
 * already in progress instead of replacing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters.CharacterStates;
using UnityEngine;

public class LevelTriggerController : TriggerControllerBase
{
	public enum Indicators
	{
		None,
		Left,
		Right
	}

	public int SectionId;
	public bool DeactivateOnIndicator;
	public bool ShouldMoveCamera = true;
	public bool ShouldSetCheckpoint = true;
	public float TransitionSpeed = 500;
	public Indicators Indicator;
	/// <summary>
	/// Passed to CameraController.MoveTo together with the section, and kept between 0 and 1 in the
	/// inspector.
	/// </summary>
	[Range (0, 1)]
	public float CameraHeight = 0.5f;

	private SectionsController sectionsController;
	private CameraController cameraController;
	private CheckpointManager checkpointManager;
	private ControllerManager controllerManager;

	private tk2dUIItem goLeft;
	private tk2dUIItem goRight;
	private tk2dUIItem goItem;

	protected override void Start ()
	{
		base.Start ();

		controllerManager = Managers.Get<ControllerManager> ();
		charactersController = controllerManager.Characters;
		sectionsController = controllerManager.Sections;
		cameraController = controllerManager.Camera;
		checkpointManager = Managers.Get<CheckpointManager> ();
		goLeft = controllerManager.GetHudComponent<tk2dUIItem> ("GoLeftIndicator");
		goRight = controllerManager.GetHudComponent<tk2dUIItem> ("GoRightIndicator");

		// goItem stays null for Indicators.None, a case that Execute never routes to
		// ShowIndicator.
		if (Indicator == Indicators.Left)
			goItem = goLeft;
		if (Indicator == Indicators.Right)
			goItem = goRight;
	}

	protected override void Execute ()
	{
		if (Indicator == Indicators.None)
			UnlockLevel ();
		else
			ShowIndicator ();
	}

	protected void ShowIndicator ()
	{
		goItem.gameObject.SetActive (true);
		// OnIndicatorClick and OnInvalidate both hide the button and remove this handler.
		goItem.OnClick += OnIndicatorClick;
	}

	private void OnIndicatorClick ()
	{
		goItem.gameObject.SetActive (false);
		goItem.OnClick -= OnIndicatorClick;
		UnlockLevel ();

		// Se a section já está liberada, se for o caso, desativa a trigger
		if (DeactivateOnIndicator)
			IsActive = false;
	}

	protected override void OnInvalidate ()
	{
		// Se já está desativada não faz nada
		if (!IsActive)
			return;

		// Se algum personagem que está na trigger é liberado pelo CC, retira o indicador
		goItem.gameObject.SetActive (false);
		goItem.OnClick -= OnIndicatorClick;
	}

	protected void UnlockLevel ()
	{
		var world		= PlayerPrefs.GetInt("World", 1);
		var levelName	= Application.loadedLevelName;

		// With world 1, level L and trigger object T, the event is Finish Puzzle:001:L:T, with the
		// seconds since level load as its value.
		var name = string.Format("Finish Puzzle:{0:D3}:{1}:{2}", world, levelName, this.name);
		GA.API.Design.NewEvent(name, Time.timeSinceLevelLoad);
		

		sectionsController.UnlockSection (SectionId);


		if (ShouldMoveCamera)
		{
			cameraController.MoveTo (SectionId, TransitionSpeed, CameraHeight, true);
		}

		if (ShouldSetCheckpoint)
		{
			checkpointManager.SetCheckpoint ();
			charactersController.ResetCheckpointCharacters();
		}
		
		var destinations = new Dictionary<Weights, Vector3>();

		// Only Weights values that share a bit with TargetCharacters are considered. For each one,
		// the first entry in currentWeights whose value has that bit supplies the destination, and
		// break stops at that match.
		var weights = Enum.GetValues(typeof(Weights)).Cast<Weights>().Where(c => (c & this.TargetCharacters) != 0);
		
		foreach (var weight in weights)
		{
			foreach (var kp in currentWeights)
			{
				if ((kp.Value & weight) != 0)
				{
					destinations.Add(weight, GetCharacterPosition(kp.Key.transform, weight));
					break;
				}
			}
		}

		foreach (var position in destinations)
		{
			// The first active character whose Weight overlaps the key is moved; a weight with no
			// active character is skipped.
			var character = charactersController.ActiveCharacters.FirstOrDefault(c => (position.Key & c.Weight) != 0);
			if(character == null)
				continue;

			if (this.ShouldSetCheckpoint)
				charactersController.SetCheckpointCharacter(character.Weight, position.Value);

			var destination = new CharacterWalking(character, position.Value, null);
			
			// A climbing character finishes climbing and then walks to the destination. A current
			// or stacked walk is retargeted, made non-interruptable and reset rather than
			// replaced. Any other state is replaced by a new walk.
			if ( character.CurrentStateType == typeof(MiniClimbing) )
			{
				var climb = character.PeekState() as MiniClimbing;
				climb.NextState = destination;
			}
			else if (character.CurrentStateType == typeof(CharacterWalking))
			{
				var currentDestination = character.PeekState() as CharacterWalking;
				currentDestination.Destination = position.Value;
				currentDestination.IsInterruptable = false;
				currentDestination.Reset();
			}
			else if (character.StackedStateType == typeof(CharacterWalking))
			{
				var currentDestination = character.PeekStackedState() as CharacterWalking;
				currentDestination.Destination = position.Value;
				currentDestination.IsInterruptable = false;
				currentDestination.Reset();
			}
			else
				character.SetState(destination, true);

		}
		
	}

}

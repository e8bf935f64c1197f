using System;
using System.Linq;

using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Assets.Scripts.Utils;

using GA.API;

using IDictionary = System.Collections.Generic.IDictionary<TriggerActivator, Assets.Scripts.Model.Weights>;

using UnityEngine;

public class TriggerControllerBase: MiniIniMoBehaviour
{
	/// <summary>
	/// Gets or sets the constraints.
	/// </summary>
	/// <value>The constraints.</value>
	[SerializeField] public LevelConstraint[] Constraints;
	/// <summary>
	/// The target character to activate/deactivate the trigger.
	/// </summary>
	[EnumMask, SerializeField] public Weights TargetCharacters = Weights.Mini | Weights.Ini | Weights.Mo;
	/// <summary>
	/// Gets or sets the character to activate.
	/// </summary>
	/// <value>The character to activate.</value>
	[SerializeField] public Weights CharacterToSelect;
	/// <summary>
	/// Gets or sets a value indicating whether to deactivate this trigger after it's fired.
	/// </summary>
	/// <value><c>true</c> if deactivate; otherwise, <c>false</c>.</value>
	[SerializeField] public bool DeactivateOnTrigger = true;
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="TriggerControllerBase"/> is active.
	/// </summary>
	/// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
	[SerializeField] public bool IsActive = true;
	/// <summary>
	/// Type of Trigger system activation. You can choose from ALL or ANY character types.
	/// </summary>
	public TriggerType ActivationType;

	protected IDictionary currentWeights;

	protected CharactersController charactersController;

	/// <summary>
	/// Whether the <see cref="Constraints"/> were valid at the last evaluation.
	/// </summary>
	private bool wereConstraintsValid;

	private bool executeNext;

	/// <summary>
	/// Gets called when the scene starts
	/// </summary>
	protected virtual void Start()
	{
		currentWeights = new System.Collections.Generic.Dictionary<TriggerActivator, Weights>();

		charactersController = Managers.Get<ControllerManager>().Characters;
		charactersController.CharacterSelected += OnCharacterSelected;

		foreach (Transform item in transform)
		{
			var t = item.GetComponent<TriggerActivator>();

			if (t == null) continue;

			t.TriggerEnter += OnTriggerActivatorEnter;
			t.TriggerStay += OnTriggerActivatorStay;
			t.TriggerExit += OnTriggerActivatorExit;
			currentWeights.Add(t, Weights.None);
		}

		foreach (var item in Constraints)
		{
			item.TrackableTarget.StateChanged += OnTrackableTargetStateChanged;
		}
	}

	private void OnCharacterSelected(CharacterEventArgs args)
	{
		var keys = currentWeights.Keys.ToArray();

		foreach (var item in keys)
		{
			currentWeights[item] = Weights.None;
		}
		executeNext = true;

		OnExecute();
	}

	/// <summary>
	/// Handles the state changed event of the trackable target.
	/// </summary>
	/// <param name="target"></param>
	/// <param name="newState"></param>
	protected virtual void OnTrackableTargetStateChanged(ITrackable target, int newState)
	{
		OnExecute();
	}

	protected virtual void OnTriggerActivatorEnter(TriggerActivator target, Character character)
	{
		currentWeights[target] |= character.Weight;
		OnExecute();
	}

	protected virtual void OnTriggerActivatorStay(TriggerActivator target, Character character)
	{
		currentWeights[target] |= character.Weight;
		if (executeNext)
		{
			OnExecute();
		}
	}

	/// <summary>
	/// Handles the "trigger exit" event of one of the <see cref="TriggerActivator"/> children.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="character">Character.</param>
	private void OnTriggerActivatorExit (TriggerActivator target, Character character)
	{
		currentWeights[target] &= ~character.Weight;
		OnExecute();
		executeNext = false;
	}

	/// <summary>
	/// Checks the constraints and returns if the target state has been reached.
	/// </summary>
	/// <returns><c>true</c>, if constraints were checked, <c>false</c> otherwise.</returns>
	public bool CheckConstraints()
	{
		// Iterate over all constraints and check if any of them is not valid.
		if (Constraints.Any(c => !c.IsValid)) return false;
		
		// Gets all active characters in all the children triggers.
		var charactersPresent = currentWeights.Aggregate(Weights.None, (w, i) => w | i.Value);
		var charactersMissing = TargetCharacters & ~charactersPresent;

		if (ActivationType == TriggerType.All)
		{
			if (charactersMissing != Weights.None) return false;
		}
		else if (charactersMissing == TargetCharacters) return false;

		return true;
	}

	public void OnExecute()
	{
		var areConstraintsValid = CheckConstraints();

		if (!IsActive || !areConstraintsValid)
		{
			if (wereConstraintsValid) OnInvalidate();

			wereConstraintsValid = areConstraintsValid;
			return;
		}
		
		if (!wereConstraintsValid)
		{
			Execute();

			// Check if we have to change to another character.
			if (CharacterToSelect != Weights.None &&
				charactersController.SelectCharacter(CharacterToSelect) == true)
			{
				// Logs the selection to GameAnalytics
				var eventId = String.Format("Select Character:Trigger:{0}", CharacterToSelect);
				Design.NewEvent(eventId, Time.timeSinceLevelLoad);
			}
		}

		if (DeactivateOnTrigger) IsActive = false;
		wereConstraintsValid = areConstraintsValid;
	}

	protected virtual void OnInvalidate() { }
	protected virtual void Execute()
	{
	}

	public Vector3 GetCharacterPosition(Transform target, Weights character)
	{
		var characterTransform = target.FindChild(character.ToString());
		if (characterTransform == null) return Vector3.zero;

		return characterTransform.position;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Type of Trigger system activation. You can choose from ALL or ANY character types.
	/// </summary>
	[SerializeField]
	public enum TriggerType
	{
		All, Any
	}
}

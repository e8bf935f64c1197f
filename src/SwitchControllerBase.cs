/*
 * Base for two-state switches that drive ICommand components. Setup gathers the first ICommand
 * from Target and from each of Targets, then snaps to InitialState without running them. A
 * commanded GoTo waits animationDelay, then animates, plays ActivateSound, runs the commands with
 * an id/state package and records the new state. SaveState and LoadState copy the state, enabled
 * flag and executed flag for checkpoints. Interact sets an explicit state from a bool argument or
 * toggles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;

[ExecuteInEditMode()]
public class SwitchControllerBase : TrackableBehaviour, IInteract
{

	public enum SwitchStates
	{
		Activated	= 1,
		Deactivated	= 0,
	}

	public bool ExecuteOnce;
	public bool IsEnabled = true;
	public string ActivateSound = "Manivela";
	
	public GameObject Target;
	public GameObject[] Targets;
	
	public SwitchStates InitialState;
	public int SwitchId;

	protected PoolableReference<AudioObject> activateAO;
	protected IList<ICommand> commands;
	protected SwitchStates currentState;
	/// <summary>
	/// Set once a commanded transition runs while ExecuteOnce is on; later transitions still
	/// animate and play the sound but skip the commands.
	/// </summary>
	protected bool executed;

	protected bool cpIsEnabled;
	protected bool cpExecuted;
	protected SwitchStates cpCurrentState;

	[HideInInspector]
	public bool Shake = true;
	protected float animationDelay = .35f; 

	protected virtual void Start()
	{
		activateAO = new PoolableReference<AudioObject>();

		Setup();
	}
	
	protected virtual void Update()
	{
	}

	protected virtual void Setup()
	{
		commands = new List<ICommand>();

		if (Target != null)
		{
			var command = Target.GetComponents<Component>().OfType<ICommand>().FirstOrDefault();
			if (command != null)
				commands.Add(command);
		}

		foreach (var t in Targets)
		{
			var command = t.GetComponents<Component>().OfType<ICommand>().FirstOrDefault();
			if (command != null)
				commands.Add(command);
		}

		GoTo(InitialState, false);
	}

	protected override void SaveState()
	{
		base.SaveState();

		cpCurrentState = currentState;
		cpIsEnabled = IsEnabled;
		cpExecuted = executed;
	}

	protected override void LoadState()
	{
		base.LoadState();

		KillAllTweens();

		executed = cpExecuted;
		IsEnabled = cpIsEnabled;
		GoTo(cpCurrentState, false);
	}

	public virtual void GoTo(SwitchStates state, bool executeCommand = true)
	{
		// A commanded move to the current state is ignored, but currentState only changes after
		// the delay, so calls within animationDelay compare against the old state. A non-commanded
		// call always applies, which lets Setup and LoadState force a state.
		if (state == currentState && executeCommand)
			return;
	
		if (executeCommand)
		{
			DelayedCall(animationDelay, (p) => 
			{
				Animate(state);
				Play(activateAO, ActivateSound);

				if (!executed)
				{
					var package = CreateCommandPackage(state);
					foreach (var command in commands)
						command.Execute(package);
				}
				
				currentState = state;
				State = (int) state;

				if (ExecuteOnce)
					executed = true;
			});
		}
		else
		{
			Animate(state, true);

			currentState = state;
			State = (int)state;
		}
		
	}

	protected virtual object CreateCommandPackage(SwitchStates state)
	{
		return new Dictionary<String, object>()
		{
			{	"id"		, SwitchId				},
			{	"state"		, state == SwitchStates.Activated	}
		};
	}

	public void GoToNext(bool executeCommand = true)
	{
		// Toggles by modulo: Deactivated (0) becomes 1, and Activated (1) becomes 0.
		SwitchStates state = (SwitchStates) (((int)currentState + 1) % 2);
		GoTo(state, executeCommand);
	}

	protected virtual void Animate(SwitchStates state, bool instant = false) 
	{}

	#region IInteract implementation

	public virtual InteractionClasses Class 
	{
		get { return InteractionClasses.HandSwitch; }
	}

	public virtual float GetInteractionDirection(Vector3 characterPosition)
	{
		return Single.NaN;
	}

	public virtual Transform GetInteractionTransform(Vector3 characterPosition)
	{
		return transform;
	}

	public virtual bool Interact(object param = null)
	{
		// A bool argument picks the state directly; any other argument, including null, toggles.
		// The method returns true either way.
		var state = param as bool?;
		if ( state != null )
			GoTo(state.Value ? SwitchStates.Activated : SwitchStates.Deactivated);
		else
			GoToNext();
		return true;
	}

	#endregion

}

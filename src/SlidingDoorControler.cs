/*
 * Two-state sliding door driven as a command. Start looks up its child parts by name: the moving
 * door, its rising bottom, the collider, the lights, gears matching Engrenagem-N and dust
 * particles. It then jumps instantly to StartingState. Execute toggles the door, optionally with
 * extra gears and particles, and can exclude the move from checkpoints. GoTo switches colliders
 * and lights at once, tweens the parts over Duration and plays the sounds. State is written only
 * when the tween completes, while currentState changes immediately. Checkpoint load stops motion
 * and sound, then restores the saved state instantly.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using Fentenix;
using Fentenix.Core;
using Fentenix.Easing;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Utils;
using System.Collections.Generic;

public class SlidingDoorControler : TrackableBehaviour, ICommand
{
	public enum DoorStates
	{
		Closed,
		Opened
	}

	/// <summary>
	/// Pooled handles for the looping movement sound and the final impact sound.
	/// </summary>
	protected PoolableReference<AudioObject> movingAO;
	protected PoolableReference<AudioObject> stopAO;
	
	protected Transform door;
	protected Transform doorBottom;
	protected Transform doorCollider;
	protected Transform activatedLight;
	protected Transform deactivatedLight;
	
	public Transform ActiveLightDoor;
	public Transform DeactiveLightDoor;
	
	protected Transform[] gears;
	protected ParticleSystem[] movementParticles;
	
	protected static readonly Ease easeOut = Linear.ease;
	protected static readonly Ease easeInOut = Linear.ease;

	/// <summary>
	/// Target of the latest move, set when the move starts rather than when it ends.
	/// </summary>
	protected DoorStates currentState;

	protected bool isTweening = false;

	[Range(0f, 5f)]
	public float Duration = 2.0f;

	public string MovingSound = "PortaPedra";
	public string StopSound = "Batida";

	public DoorStates StartingState;
	
	protected DoorStates cpState;
	protected bool cpIgnore;

	private void Start()
	{
		movingAO = new PoolableReference<AudioObject>();
		stopAO = new PoolableReference<AudioObject>();
				
		door = transform.FindChild("PortaMove");
		doorBottom = door.FindChild("PortaMoveSobe");
		doorCollider = transform.FindChild("Colisao");

		activatedLight = transform.FindChild("LuzAtivo");
		deactivatedLight = transform.FindChild("LuzDesativo");
		
		gears = transform.FindChildren(new Regex("Engrenagem-?\\d+"));
		movementParticles = transform.FindChildren(new Regex("PoeiraPorta.*")).Select(t => t.particleSystem).ToArray();
		
		GoTo(StartingState, true);
	}

	protected override void SaveState()
	{
		base.SaveState();
		
		// Example: a door that started Closed and was opened by an ignored command saves Closed.
		cpState = cpIgnore ? StartingState : currentState;
	}

	protected override void LoadState()
	{
		base.LoadState();

        // Sound and tweens stop before the instant jump, so a move in progress does not keep
        // running over the restored state.
        Stop(movingAO);
		KillAllTweens();
        
		GoTo(cpState, true);
	}

	protected void GoTo(DoorStates stop, bool instant = false, Transform[] customGears = null, ParticleSystem[] customMovementParticles = null)
	{
		// Instant moves use zero duration and skip the movement sound.
		double duration = instant ? 0.0 : Duration;

		Vector3 doorTarget = stop == DoorStates.Closed ? new Vector3(8.0f, -46.0f, 44.0f) : new Vector3(-3.0f, -42.0f, 66.0f);
		Vector3 doorBottomTarget = stop == DoorStates.Closed ? new Vector3(0.0f, -23.0f, 1.0f) : new Vector3(0.0f, -13.0f, 1.0f);
		
		// The collider and lights switch when the move starts: an opening door stops blocking at
		// once, and a closing one blocks at once.
		doorCollider.gameObject.SetActive(stop == DoorStates.Closed);
		activatedLight.gameObject.SetActive(stop == DoorStates.Opened);
		deactivatedLight.gameObject.SetActive(stop == DoorStates.Closed);
		ActiveLightDoor.gameObject.SetActive(stop == DoorStates.Opened);
		DeactiveLightDoor.gameObject.SetActive(stop == DoorStates.Closed);

		Ease ease = easeOut;
		
		// A move still in progress has its tweens killed and the new move uses easeInOut.
		if (isTweening)
		{
			ease = easeInOut;
			KillAllTweens();
		}
		
		isTweening = true;

		//Play the moving sound at start if not instant
		if(!instant)
		{
			Play(movingAO, MovingSound);
		}

		// Tween on this object carries only the start and completion callbacks for the whole move.
		To(
			this,
			duration,
			new
			{
				onStart = new Action<object>(
					(object param) =>  {
						//Play the particle
						foreach (ParticleSystem ps in movementParticles) {
							ps.Play();
							// Emission is switched on together with Play, and the completion
							// callback switches both off again.
							ps.enableEmission = true;
						}
						if (customMovementParticles != null)
						{
							foreach (ParticleSystem ps in customMovementParticles) {
								ps.Play();
								ps.enableEmission = true;
							}

						}
					}),
				onComplete = new Action<object>(
					(object param) => {
						//Executed when tweening is complete
						State = (int)stop;
						//Stop the moving sound
						Stop(movingAO);
						//Play the stop sound
						Play(stopAO, StopSound);
						
						foreach (ParticleSystem ps in movementParticles) {
							ps.Stop();
							ps.enableEmission = false;
						}
						if (customMovementParticles != null) {
							foreach (ParticleSystem ps in customMovementParticles) {
								ps.Stop();
								ps.enableEmission = false;
							}
						}
					})
			}
		);
		To(door, duration, new { z = doorTarget, ease = ease });
		To(doorBottom, duration, new { y = doorBottomTarget, ease = ease });

		// Gear tweens use the same duration and ease and go into activeTweens with the rest.
		TweenUtils.StartGearTweens(gears, activeTweens, duration, ease);
		
		if (customGears != null)
		{
			TweenUtils.StartGearTweens(customGears, activeTweens, duration, ease);
		}

		currentState = stop;
	}

	protected void GoToNext(bool instant = false, Transform[] customGears = null, ParticleSystem[] customMovementParticles = null)
	{
		// Toggle: Closed (0) becomes Opened (1), and Opened becomes 2 % 2 = 0 (Closed).
		int nextState = ((int)currentState + 1) % 2;

		GoTo((DoorStates)nextState, instant, customGears, customMovementParticles);
	}

	public void Execute(object data)
	{
		var dict = data as IDictionary<string, object>;
		
		Transform[] customGears = null;
		ParticleSystem[] customMovementParticles = null;
		if (data != null)
		{
			// Defaults to false when the key is absent. With null data it is left untouched, so an
			// earlier value carries over.
			cpIgnore = Convert.ToBoolean(dict.GetIfContains("@ignoreCheckpoint", false));
			// The as-casts turn values of the wrong type into null, which GoTo then skips.
			customGears = dict.GetIfContains("Gears", null) as Transform[];
			customMovementParticles = dict.GetIfContains("Particles", null) as ParticleSystem[];
		}
		
		GoToNext(false, customGears, customMovementParticles);
	}
}

/*
 * Drives a claw machine: a support slides between ordered stop transforms, a chain sprite and base
 * lengthen to drop the claw, and four claw pieces rotate to open and close. Commands arrive
 * through Execute as a dictionary and are routed by ExecuteAction. Each sequence is built by
 * chaining tweens: the end time one tween returns becomes the next tween's delay, and a ref
 * position, height or rotation carries the planned value forward. Trigger callbacks, guarded by
 * the isDroppingToGrab and isClosingToGrab flags, cut a grab short when the claw touches a valid
 * collider. SaveState and LoadState restore the stop index for checkpoints.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Utils;
using Fentenix;
using Fentenix.Easing;
using Fentenix.Core;

[ExecuteInEditMode]
public class ClawController : TrackableBehaviour, ICommand 
{
	public int InitialStop;
	public bool SpawnAtStart;
	public bool RandomSpawn;
	public Transform CustomStops;
	public Transform SpawnObjects;
	public float SpawnClawRotation = 10;
	/// <summary>
	/// Used only when RandomSpawn is false, for an independent uniform pick of a spawn template on
	/// each spawn.
	/// </summary>
	System.Random rand = new System.Random();

	public string DropSound;
	public string DropStopSound;
	public string MoveSound;
	public string OpenClawSound;
	public string CloseClawSound;
	public string StopSound;
	public string ErrorSound;
	protected PoolableReference<AudioObject> dropAO;
	protected PoolableReference<AudioObject> dropStopAO;
	protected PoolableReference<AudioObject> moveAO;
	protected PoolableReference<AudioObject> stopAO;
	protected PoolableReference<AudioObject> openClawAO;
	protected PoolableReference<AudioObject> closeClawAO;
	protected PoolableReference<AudioObject> errorAO;
	
	Transform frontLeftClaw;
	Transform backLeftClaw;
	Transform frontRightClaw;
	Transform backRightClaw;
	Transform clawSupport;
	Transform clawWrapper;
	Transform clawBase;
	Transform clawBody;
	Transform stopsContainer;
	Transform[] stops;
	Transform[] objects;
	/// <summary>
	/// Shuffle bag for RandomSpawn: it is refilled with a shuffled copy of objects when empty and
	/// consumed from the front, so every template appears once before any repeats.
	/// </summary>
	IList<Transform> randomObjects;
	int spawnIndex;

	GameObject grabbedObject;
	/// <summary>
	/// Parent the grabbed object had before GrabObject reparented it, restored by ReleaseObject;
	/// for a clone made by SpawnObject this is null, so a release leaves it at the scene root.
	/// </summary>
	Transform grabbedObjectParent;
	TriggerAcessor membersTriggers;
	TriggerAcessor bodyTrigger;
	tk2dTiledSprite chainSprite;

	int currentStopIndex;
	/// <summary>
	/// Completion callback of the current grab, held from DropToGrab until RetractAfterGrabbing
	/// hands it to the retract tween.
	/// </summary>
	Action<object> grabCallback;
	bool isDroppingToGrab;
	bool isClosingToGrab;
	/// <summary>
	/// isMoovingToStop stays true while any support tween started by MoveClawSupport is pending;
	/// moovesToStop counts them, so overlapping moves clear the flag only when the last one
	/// completes.
	/// </summary>
	bool isMoovingToStop;
	int moovesToStop;

	/// <summary>
	/// Stop index stored at checkpoint save; cpIgnore, set by each Execute call, makes the save
	/// record InitialStop instead of the current stop.
	/// </summary>
	int cpStop;
	bool cpIgnore;

	/// <summary>
	/// Resolves the claw's child hierarchy by fixed child names, subscribes both trigger handlers
	/// and runs Setup. Because the class runs in edit mode, this also runs in the editor, placing
	/// the claw at InitialStop while editing.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		dropAO = new PoolableReference<AudioObject>();
		dropStopAO = new PoolableReference<AudioObject>();
		moveAO = new PoolableReference<AudioObject>();
		openClawAO = new PoolableReference<AudioObject>();
		closeClawAO = new PoolableReference<AudioObject>();
		stopAO = new PoolableReference<AudioObject>();
		errorAO = new PoolableReference<AudioObject>();

		// Reference game objects
		clawSupport = transform.FindChild("Move");

		Transform corrente = clawSupport.FindChild("Corrente");
		chainSprite = corrente.GetComponent<tk2dTiledSprite>();

		Transform roldana = clawSupport.FindChild("Roldana");

		clawBase = clawSupport.FindChild("Base");
		clawWrapper = clawBase.FindChild("CorpoGarra");
		clawBody = clawWrapper.FindChild("CorpoGarraSprite");

		bodyTrigger = clawBody.GetComponent<TriggerAcessor>();
		bodyTrigger.TriggerEnter += OnBodyTriggerEnter;

		Transform membros = clawWrapper.FindChild("MembrosGarra");
		membersTriggers = membros.GetComponent<TriggerAcessor>();
		membersTriggers.TriggerEnter += OnMemberTriggerEnter;

		Transform garraEsq = membros.FindChild("GarraEsquerda");
		frontLeftClaw = garraEsq.FindChild("Frente");
		backLeftClaw = garraEsq.FindChild("Fundo");

		Transform garraDir = membros.FindChild("GarraDireita");
		frontRightClaw = garraDir.FindChild("Frente");
		backRightClaw = garraDir.FindChild("Fundo");

		stopsContainer = transform.FindChild("Stops");
		
		Setup();

		// Templates are hidden only in play mode, so they stay visible for editing; SpawnObject
		// clones them.
		if(Application.isPlaying && SpawnObjects != null)
		{
			SpawnObjects.gameObject.SetActive(false);
		}
	}

	void Update()
	{
	}

	/// <summary>
	/// While dropping, a crate, player or Grabbable object touching the claw body stops the descent
	/// and starts closing early, instead of waiting for DropClaw to reach the stop's depth. A
	/// Character is first handed the current stop's world position.
	/// </summary>
	void OnBodyTriggerEnter(TriggerAcessor acessor, Collider other)
	{
		if(!isDroppingToGrab)
		{
			return;
		}

		if(!CheckColliderTag(other))
		{
			Debug.Log("invalid collider " + other.name);
			return;
		}

		Character character = other.GetComponent<Character>();
		if(character != null)
		{
			character.HandleGrab(stops[currentStopIndex].position);
		}

		KillTweensOf("MoveClawBody");
		CloseToGrab();
	}

	/// <summary>
	/// While closing, a valid collider entering the claw members freezes the rotation where it is,
	/// attaches that object to the claw base and starts the retract.
	/// </summary>
	void OnMemberTriggerEnter(TriggerAcessor acessor, Collider other)
	{
		if(!isClosingToGrab)
		{
			return;
		}

		if(!CheckColliderTag(other))
		{
			Debug.Log("invalid collider " + other.name);
			return;
		}

		KillTweensOf("RotateClaw");
		GrabObject(other.gameObject);
		RetractAfterGrabbing();
	}

	/// <summary>
	/// State is the stop index written when each support move completes.
	/// </summary>
	protected override void SaveState()
	{
		base.SaveState();
		cpStop = cpIgnore ? InitialStop : State;
	}

	/// <summary>
	/// Sounds that may still be playing are stopped, then the claw is snapped up and to the saved
	/// stop with zero-duration tweens.
	/// </summary>
	protected override void LoadState()
	{
		base.LoadState();

		Stop(dropAO);
		Stop(moveAO);

		RetractClawInstant();
		GoTo(cpStop, instant: true);
	}
	
	private bool CheckColliderTag(Collider col)
	{
		bool isCrate = col.GetComponent<CrateController>() != null;
		bool isPlayer = col.gameObject.tag == "Player";
		bool isGrabbable = col.gameObject.tag == "Grabbable";
		return isCrate || isGrabbable || isPlayer;
	}

	/// <summary>
	/// Stops are sorted by name as strings, so "Stop10" comes before "Stop2"; every stop number
	/// used elsewhere is an index into this sorted array.
	/// </summary>
	void Setup()
	{
		Transform stopsParent = stopsContainer;
		if(CustomStops != null)
		{
			stopsParent = CustomStops;
		}

		stops = stopsParent
				.OfType<Transform>()
				.OrderBy(t => t.name)
				.ToArray();

		randomObjects = new List<Transform>();
		spawnIndex = 0;

		if(SpawnObjects == null)
		{
			objects = new Transform[0];
		}
		else
		{
			objects = SpawnObjects.OfType<Transform>().ToArray();
		}

		RetractClawInstant();
		if(SpawnAtStart)
		{
			SpawnObject();
		}
		GoTo(InitialStop, instant: true);
	}

	/// <summary>
	/// Unrecognised action names, including a null action, fall to Default; "None" only completes.
	/// </summary>
	void ExecuteAction(string action, IDictionary<string, object> dict, Action<object> onCompleteCallback)
	{
		switch (action)
		{
			case "MoveNext":
				MoveNext(onCompleteCallback);
				break;
			case "MovePrevious":
				MovePrevious(onCompleteCallback);
				break;
			case "MoveNextCycle":
				MoveNextCycle(onCompleteCallback, false);
				break;
			case "MovePreviousCycle":
				MovePreviousCycle(onCompleteCallback, false);
				break;
			case "MoveNextSimpleCycle":
				MoveNextCycle(onCompleteCallback, true);
				break;
			case "MovePreviousSimpleCycle":
				MovePreviousCycle(onCompleteCallback, true);
				break;
			case "DropAndCycle":
				DropAndCycle(onCompleteCallback);
				break;
			case "Grab":
				DropToGrab(onCompleteCallback);
				break;
			case "DropObject":
				DropObject(onCompleteCallback, dict);
				break;
			case "ReleaseClaw":
				SetClawZeroDegree(onCompleteCallback, dict);
				break;
			case "Spawn":
				Spawn(onCompleteCallback);
				break;
			case "WTF Bro?":
				WtfBro(onCompleteCallback);
				break;
			case "None":
				if(onCompleteCallback != null)
				{
					onCompleteCallback(null);
				}
				break;
			default:
				Default(onCompleteCallback);
				break;
		}
	}

	/// <summary>
	/// The body drops to height 100 at speed 500 (0.2 s from a retracted start), then rises over 1
	/// s while the claw waggles from that 0.2 s mark. Each swing takes angle span over speed, so
	/// -15 to 15 at 120 is 0.25 s. Only the final turn back to 0 reports completion.
	/// </summary>
	void Default(Action<object> onComplete)
	{
		float iRotation = float.NaN;
		float iHeight = float.NaN;
		float delay = 0;

		delay = MoveClawBody(ref iHeight, 100, delay, 500);
		MoveClawBody(ref iHeight, 0, delay, 100);

		delay = RotateClaw(ref iRotation, -15, delay, 60);
		delay = RotateClaw(ref iRotation, 15, delay, 120);
		delay = RotateClaw(ref iRotation, -15, delay, 120);
		delay = RotateClaw(ref iRotation, 15, delay, 120);
		
		RotateClaw(ref iRotation, 0, delay, 30, onComplete: onComplete);
	}

	/// <summary>
	/// Same waggle as Default without the body movement; Execute picks this when the dictionary has
	/// no Action key.
	/// </summary>
	void WtfBro(Action<object> onComplete)
	{
		float iRotation = float.NaN;
		float delay = 0;
		delay = RotateClaw(ref iRotation, -15, delay, 60);
		delay = RotateClaw(ref iRotation, 15, delay, 120);
		delay = RotateClaw(ref iRotation, -15, delay, 120);
		delay = RotateClaw(ref iRotation, 15, delay, 120);
		RotateClaw(ref iRotation, 0, delay, 30, onComplete: onComplete);
	}

	void Spawn(Action<object> onComplete)
	{
		SpawnObject();
		if(onComplete != null)
		{
			onComplete(null);
		}
	}

	/// <summary>
	/// A positive "Index" that differs from the current stop completes at once without acting,
	/// while 0 or a missing key (-1) skips the check. The drop is refused with the error sound
	/// while the support is moving. The object is released before the claw opens, so it falls under
	/// gravity as the claw rotates.
	/// </summary>
	void DropObject(Action<object> onComplete, IDictionary<string, object> dict)
	{
		int idx = (int)dict.GetIfContains("Index", -1);
		if(idx > 0 && currentStopIndex != idx)
		{
			if(onComplete != null)
			{
				onComplete(null);
			}
			return;
		}

		if(isMoovingToStop)
		{
			Play(errorAO, ErrorSound, transform);
			if(onComplete != null)
			{
				onComplete(null);
			}
			return;
		}

		float iRotation = float.NaN;
		
		ReleaseObject();
		Play(openClawAO, OpenClawSound, clawBody);
		OpenClaw(ref iRotation, 0, onComplete);
	}

	void SetClawZeroDegree(Action<object> onComplete, IDictionary<string, object> dict)
	{
		int idx = (int)dict.GetIfContains("Index", -1);
		if(idx > 0 && currentStopIndex != idx)
		{
			if(onComplete != null)
			{
				onComplete(null);
			}
			return;
		}

		if(isMoovingToStop)
		{
			Play(errorAO, ErrorSound, transform);
			if(onComplete != null)
			{
				onComplete(null);
			}
			return;
		}

		float iRotation = float.NaN;
		float delay = 0;
		
		// Any running rotation is stopped so the open tween starts from the angle the claw
		// currently shows, which is what the NaN iRotation reads.
		KillTweensOf("RotateClaw");
		
		Play(openClawAO, OpenClawSound, clawBody);
		delay = OpenClaw(ref iRotation, delay);

		DelayedCall(delay, _ => {
			Play(closeClawAO, CloseClawSound, clawBody);
		});
		// The held object is released and the claw turns back to 0 once opening ends, timed with
		// the close sound.
		ReleaseClaw(ref iRotation, delay, onComplete);
	}

	/// <summary>
	/// A held object is released and the claw returned to 0 first, then the claw opens, and the
	/// drop to the current stop's depth starts when opening ends. onComplete is kept in
	/// grabCallback and fires only after the retract. If nothing touches the body, reaching full
	/// depth calls CloseToGrab itself.
	/// </summary>
	void DropToGrab(Action<object> onComplete)
	{
		if(isMoovingToStop)
		{
			Play(errorAO, ErrorSound, transform);
			if(onComplete != null)
			{
				onComplete(null);
			}
			return;
		}

		float iRotation = float.NaN;
		float iHeight = float.NaN;
		float delay = 0;

		// Set before any tween so OnBodyTriggerEnter reacts during the whole open and drop.
		isDroppingToGrab = true;
		if(grabbedObject != null)
		{
			delay = ReleaseClaw(ref iRotation, delay);
		}
		grabCallback = onComplete;

		Play(openClawAO, OpenClawSound, clawBody);
		delay = OpenClaw(ref iRotation, delay);

		DelayedCall(delay, _ => {
			Play(dropAO, DropSound, clawBase);
		});
		delay = DropClaw(ref iHeight, delay, _ => CloseToGrab());
	}

	/// <summary>
	/// Both tween groups are killed so a drop cut short by the trigger stops at its current height.
	/// Closing from open (15) to -15 at speed 15 takes 2 s. If the member trigger catches something
	/// first, that handler retracts; otherwise the finished close retracts with nothing held.
	/// </summary>
	void CloseToGrab()
	{
		isClosingToGrab = true;
		isDroppingToGrab = false;

		float iRotation = float.NaN;

		KillTweensOf("RotateClaw");
		KillTweensOf("MoveClawBody");

		Stop(dropAO);
		Play(dropStopAO, DropStopSound, clawBase);
		Play(closeClawAO, CloseClawSound, clawBody);
		CloseClaw(ref iRotation, onComplete: _ => RetractAfterGrabbing());
	}

	/// <summary>
	/// grabCallback is copied into a local before the field is cleared, so the retract's completion
	/// still fires the caller's callback while the field is empty for the next grab.
	/// </summary>
	void RetractAfterGrabbing()
	{
		isClosingToGrab = false;
		float iHeight = float.NaN;
		Play(dropAO, DropSound, clawBase);
		Action<object> callback = grabCallback;
		RetractClaw(ref iHeight, onComplete: p => {
			Stop(dropAO);
			Play(dropStopAO, DropStopSound, clawBase);
			if(callback != null)
			{
				callback(p);
			}
		});
		grabCallback = null;
	}

	/// <summary>
	/// While a grab is dropping or closing, moves are refused: the error sound plays and onComplete
	/// is called after 0.4 s. GoToNext wraps from the last stop to 0.
	/// </summary>
	void MoveNext(Action<object> onComplete)
	{
		if(isDroppingToGrab || isClosingToGrab)
		{
			Play(errorAO, ErrorSound, transform);
			if(onComplete != null)
			{
				DelayedCall(0.4, onComplete);
			}
			return;
		}

		Play(moveAO, MoveSound, clawBase);
		GoToNext(onComplete: p => {
			Stop(moveAO);
			Play(stopAO, StopSound, clawBase);
			if(onComplete != null)
			{
				onComplete(p);
			}
		});
	}

	/// <summary>
	/// Mirror of MoveNext; GoToPrevious wraps from stop 0 to the last stop.
	/// </summary>
	void MovePrevious(Action<object> onComplete)
	{
		if(isDroppingToGrab || isClosingToGrab)
		{
			Play(errorAO, ErrorSound, transform);
			if(onComplete != null)
			{
				DelayedCall(0.4, onComplete);
			}
			return;
		}

		Play(moveAO, MoveSound, clawBase);
		GoToPrevious(onComplete: p => {
			Stop(moveAO);
			Play(stopAO, StopSound, clawBase);
			if(onComplete != null)
			{
				onComplete(p);
			}
		});
	}

	/// <summary>
	/// With 5 stops (0 to 4) in normal mode, from 4 the support jumps instantly to 0, spawns there,
	/// waits 0.1 s and moves to 1; from any other stop it steps forward one. In simple mode, from 3
	/// or 4 it first moves to 4, then jumps to 0 with the spawn and moves to 1. pos carries each
	/// planned x, so every duration is measured from where the previous queued move ends.
	/// </summary>
	void MoveNextCycle(Action<object> onComplete, bool isSimple, float delay = 0)
	{
		if(isDroppingToGrab || isClosingToGrab)
		{
			Play(errorAO, ErrorSound, transform);
			if(onComplete != null)
			{
				DelayedCall(0.4, onComplete);
			}
			return;
		}

		float pos = float.NaN;
		int nextStop = currentStopIndex + 1;

		Play(moveAO, MoveSound, clawBase);

		// pré-avanço
		if(isSimple && currentStopIndex >= stops.Length - 2)
		{
			delay = GoTo(ref pos, stops.Length - 1, delay: delay);
		}

		// criar novo baú
		if(currentStopIndex == stops.Length - 1 ||
			(isSimple && currentStopIndex >= stops.Length - 2))
		{
			// levar a garra para o fim e criar o baú
			delay = GoTo(ref pos, 0, true, delay, _ => SpawnObject()) + 0.1f;
			nextStop = 1;
		}

		// avançar
		GoTo(ref pos, nextStop, delay: delay, onComplete: p => {
			Stop(moveAO);
			Play(stopAO, StopSound, clawBase);
			if(onComplete != null)
			{
				onComplete(p);
			}
		});
	}

	/// <summary>
	/// Mirror image: in normal mode from 0 it jumps to 4, spawns and moves to 3; in simple mode
	/// from 0 or 1 it first moves to 0, then jumps to 4 with the spawn and moves to 3.
	/// </summary>
	void MovePreviousCycle(Action<object> onComplete, bool isSimple, float delay = 0)
	{
		if(isDroppingToGrab || isClosingToGrab)
		{
			Play(errorAO, ErrorSound, transform);
			if(onComplete != null)
			{
				DelayedCall(0.4, onComplete);
			}
			return;
		}

		float pos = float.NaN;
		int prevStop = currentStopIndex - 1;

		Play(moveAO, MoveSound, clawBase);

		// pré-avanço
		if(isSimple && currentStopIndex <= 1)
		{
			delay = GoTo(ref pos, 0, delay: delay);
		}

		// criar novo baú
		if(currentStopIndex == 0 || (isSimple && currentStopIndex <= 1))
		{
			// levar a garra para o fim e criar o baú
			delay = GoTo(ref pos, stops.Length - 1, true, delay, _ => SpawnObject()) + 0.1f;
			prevStop = stops.Length - 2;
		}

		// avançar
		GoTo(ref pos, prevStop, delay: delay, onComplete: p => {
			Stop(moveAO);
			Play(stopAO, StopSound, clawBase);
			if(onComplete != null)
			{
				onComplete(p);
			}
		});
	}

	/// <summary>
	/// The held object drops at once while the claw opens. Once opening ends plus 0.5 s (0.75 s
	/// from a claw at 0), the cycle move starts, and the claw turns back to 0 with its close sound
	/// at the same moment.
	/// </summary>
	void DropAndCycle(Action<object> onComplete)
	{
		float delay = 0;
		float iRotation = float.NaN;

		// abrir garra
		ReleaseObject();
		Play(openClawAO, OpenClawSound, clawBody);
		delay = OpenClaw(ref iRotation) + 0.5f;

		// cenalizar próximo baú
		MoveNextCycle(onComplete, true, delay);

		// dropar baú
		ReleaseClaw(ref iRotation, delay);
		DelayedCall(delay, _ => {
			Play(closeClawAO, CloseClawSound, clawBody);
		});
	}

	/// <summary>
	/// With no templates nothing happens. Any held object is destroyed, not released, and the claw
	/// snaps to SpawnClawRotation with a zero-duration tween (default 10: front pieces at 190 and
	/// 170 degrees).
	/// </summary>
	void SpawnObject()
	{
		if(objects.Length == 0)
		{
			return;
		}

		if(grabbedObject != null)
		{
			Destroy(grabbedObject);
		}

		RotateClaw(SpawnClawRotation, 0, float.NaN);

		GameObject clone;
		GameObject original;
		if(RandomSpawn)
		{
			if(randomObjects.Count == 0)
			{
				randomObjects = objects.ToList();
				randomObjects.Shuffle();
			}

			original = randomObjects[0].gameObject;

			clone = (GameObject)Instantiate(original);

			randomObjects.RemoveAt(0);
		}
		else
		{
			int idx = rand.Next(0, objects.Length);
			original = objects[idx].gameObject;

			clone = (GameObject)Instantiate(original);
		}

		// After GrabObject parents the clone to clawBase, copying the template's localPosition
		// gives it the template's offset, now measured from the base.
		GrabObject(clone);
		clone.transform.localPosition = original.transform.localPosition;
	}

	/// <summary>
	/// Gravity is turned off so the object rides with the claw base; the previous parent is
	/// remembered for ReleaseObject.
	/// </summary>
	void GrabObject(GameObject obj)
	{
		grabbedObject = obj;
		grabbedObjectParent = grabbedObject.transform.parent;
		grabbedObject.transform.parent = clawBase;

		grabbedObject.rigidbody.useGravity = false;
	}

	/// <summary>
	/// Does nothing when nothing is held. A grabbed Character is reset before being returned to its
	/// old parent with gravity back on.
	/// </summary>
	void ReleaseObject()
	{
		if(grabbedObject != null)
		{
			var c = grabbedObject.GetComponent<Character>();
			if(c != null)
			{
				c.ResetState();
			}
			grabbedObject.transform.parent = grabbedObjectParent;
			grabbedObject.rigidbody.useGravity = true;
			grabbedObject = null;
		}
	}

	#region Claw Movement

	/// <summary>
	/// Open is +15 at speed 60 and close is -15 at speed 15, so opening from 0 takes 0.25 s and
	/// closing from fully open takes 30/15 = 2 s.
	/// </summary>
	float OpenClaw(ref float initialRotation, float delay = 0, Action<object> onComplete = null)
	{
		return RotateClaw(ref initialRotation, 15, delay, 60, onComplete: onComplete);
	}

	float CloseClaw(ref float initialRotation, float delay = 0, Action<object> onComplete = null)
	{
		return RotateClaw(ref initialRotation, -15, delay, 15, onComplete: onComplete);
	}

	float RetractClaw(ref float initialHeight, float delay = 0, Action<object> onComplete = null)
	{
		return MoveClawBody(ref initialHeight, 0, delay, onComplete: onComplete);
	}

	/// <summary>
	/// Speed NaN means zero duration, so the chain length and base height jump straight to 0.
	/// </summary>
	void RetractClawInstant()
	{
		MoveClawBody(0, 0, float.NaN);
	}

	/// <summary>
	/// Depth is the negated local y of the current stop: a stop at y -300 gives a chain height of
	/// 300, reached in 3 s at the default speed 100.
	/// </summary>
	float DropClaw(ref float initialHeight, float delay = 0, Action<object> onComplete = null)
	{
		return MoveClawBody(ref initialHeight, -stops[currentStopIndex].localPosition.y, delay, onComplete: onComplete);
	}

	float ReleaseClaw(ref float initialRotation, float delay = 0, Action<object> onComplete = null)
	{
		ReleaseObject();
		return RotateClaw(ref initialRotation, 0, delay, onComplete: onComplete);
	}

	/// <summary>
	/// Overloads without ref pass a NaN placeholder, so the move is measured from the support's
	/// current x.
	/// </summary>
	float GoToNext(bool instant = false, float delay = 0, Action<object> onComplete = null)
	{
		float nos = float.NaN;
		return GoToNext(ref nos, instant, delay, onComplete);
	}
	float GoToNext(ref float pos, bool instant = false, float delay = 0, Action<object> onComplete = null)
	{
		int nextStopIndex = (currentStopIndex + 1) % stops.Length;
		return GoTo(ref pos, nextStopIndex, instant, delay, onComplete);
	}

	float GoToPrevious(bool instant = false, float delay = 0, Action<object> onComplete = null)
	{
		float nos = float.NaN;
		return GoToPrevious(ref nos, instant, delay, onComplete);
	}
	float GoToPrevious(ref float pos, bool instant = false, float delay = 0, Action<object> onComplete = null)
	{
		int nextStopIndex = (stops.Length + currentStopIndex - 1) % stops.Length;
		return GoTo(ref pos, nextStopIndex, instant, delay, onComplete);
	}

	float GoTo(int stop, bool instant = false, float delay = 0, Action<object> onComplete = null)
	{
		float nos = float.NaN;
		return GoTo(ref nos, stop, instant, delay, onComplete);
	}
	float GoTo(ref float pos, int stop, bool instant = false, float delay = 0, Action<object> onComplete = null)
	{
		return MoveClawSupport(ref pos, stop, delay, instant ? float.NaN : 100, null, onComplete);
	}

	/// <summary>
	/// Duration is x distance over speed: from x 0 to a stop at 250 at speed 100 takes 2.5 s, and
	/// NaN speed makes it instant. Only x is targeted; y and z go to 0. currentStopIndex and State
	/// change only when the tween completes, so during a move they still name the stop it left. The
	/// returned end time lets callers queue the next step.
	/// </summary>
	float MoveClawSupport(ref float initialPosition, int stopIndex, float delay = 0, float speed = 100, Ease ease = null, Action<object> onComplete = null)
	{
		Transform stop = stops[stopIndex];

		float duration = 0;

		if(float.IsNaN(initialPosition))
		{
			initialPosition = clawSupport.localPosition.x;
		}

		if(!float.IsNaN(speed))
		{
			duration = Mathf.Abs(initialPosition - stop.localPosition.x) / speed;
		}

		ease = ease ?? Linear.ease;
		isMoovingToStop = true;
		moovesToStop++;
		To(clawSupport, duration, new
		{
			Vec3 = new Vector3(stop.localPosition.x, 0, 0),
			delay = delay,
			ease = ease,
			onComplete = new Action<object>(_ => {
				currentStopIndex = stopIndex;
				State = currentStopIndex;
				if(onComplete != null)
				{
					onComplete(null);
				}
				// The caller's callback runs before the counter drops, so inside it
				// isMoovingToStop is still true.
				isMoovingToStop = --moovesToStop > 0;
			})
		});

		initialPosition = stop.localPosition.x;
		return duration + delay;
	}

	float MoveClawBody(float height, float delay = 0, float speed = 100, Ease ease = null, Action<object> onComplete = null)
	{
		float nos = float.NaN;
		return MoveClawBody(ref nos, height, delay, speed, ease, onComplete);
	}
	/// <summary>
	/// Chain height and the base's y are tweened with the same duration and ease, the base going to
	/// -height. Both share the "MoveClawBody" tag, so one KillTweensOf freezes both; only the chain
	/// tween reports completion.
	/// </summary>
	float MoveClawBody(ref float initialHeight, float height, float delay = 0, float speed = 100, Ease ease = null, Action<object> onComplete = null)
	{
		float duration = 0;

		if(float.IsNaN(initialHeight))
		{
			initialHeight = chainSprite.dimensions.y;
		}

		if(!float.IsNaN(speed))
		{
			duration = Mathf.Abs(initialHeight - height) / speed;
		}

		ease = ease ?? Sine.easeInOut;
		To(chainSprite, duration, new
		{
			Vec2 = new Vector2(chainSprite.dimensions.x, height),
			delay = delay,
			ease = ease,
			onComplete = new Action<object>(p => {
				if(onComplete != null)
				{
					onComplete(p);
				}
			})
		}, "MoveClawBody");
		To(clawBase, duration, new
		{
			Vec3 = new Vector3(0, -height, 0),
			delay = delay,
			ease = ease
		}, "MoveClawBody");

		initialHeight = height;
		return duration + delay;
	}

	float RotateClaw(float rotation, float delay = 0, float speed = 15, Ease ease = null, Action<object> onComplete = null)
	{
		float nos = float.NaN;
		return RotateClaw(ref nos, rotation, delay, speed, ease, onComplete);
	}
	/// <summary>
	/// Angles are offsets from 180 degrees. Right pieces go to 180 + angle and left pieces to 180 -
	/// angle, and the back pieces use two thirds of it, so 15 gives front 195 and 165 and back 190
	/// and 170. The start angle is read from the front right piece. All four tweens share the
	/// "RotateClaw" tag, and only the front right one reports completion.
	/// </summary>
	float RotateClaw(ref float initialRotation, float rotation, float delay = 0, float speed = 15, Ease ease = null, Action<object> onComplete = null)
	{
		float duration = 0;
		float endRotation = rotation * 0.66667f;

		if(float.IsNaN(initialRotation))
		{
			initialRotation = frontRightClaw.localEulerAngles.z - 180;
		}

		if(!float.IsNaN(speed))
		{
			duration = Mathf.Abs(rotation - initialRotation) / speed;
		}

		ease = ease ?? Sine.easeInOut;
		To(new [] { frontRightClaw }, duration, new
		{
			Vec3 = new Vector3(0, 0, 180 + rotation),
			delay = delay,
			ease = ease,
			onComplete = new Action<object>(p => {
				if(onComplete != null)
				{
					onComplete(p);
				}
			})
		}, "RotateClaw");
		To(new [] { frontLeftClaw }, duration, new
		{
			Vec3 = new Vector3(0, 0, 180 - rotation),
			delay = delay,
			ease = ease
		}, "RotateClaw");
		To(new [] { backRightClaw }, duration, new
		{
			Vec3 = new Vector3(0, 0, 180 + endRotation),
			delay = delay,
			ease = ease
		}, "RotateClaw");
		To(new [] { backLeftClaw }, duration, new
		{
			Vec3 = new Vector3(0, 0, 180 - endRotation),
			delay = delay,
			ease = ease
		}, "RotateClaw");

		initialRotation = rotation;
		return duration + delay;
	}

	#endregion

	#region ICommand Members
	public void Execute(object state)
	{
		var dict = state as IDictionary<string, object>;
		if(dict == null)
		{
			return;
		}

		var ignore = dict.GetIfContains("@ignoreCheckpoint", false);
		cpIgnore = Convert.ToBoolean(ignore);

		var onComplete = dict.GetIfContains("@onComplete", null) as Action<object>;
		var action = dict.GetIfContains("Action", "WTF Bro?") as string;

		ExecuteAction(action, dict, onComplete);
	}
	#endregion

}

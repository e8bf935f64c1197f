/*
 * Cage that pins a Target object at its lock point while closed and lets it go when opened,
 * toggled through ICommand.Execute. Start takes the LockPosition child's position at the target's
 * own height, disables the target's gravity and marks a Character locked. It then resolves both
 * sprite ids and enters StartingState. While closed, Update repositions the target every frame.
 * Opening hands the target back to physics and clears Target, so a later close holds nothing.
 * Checkpoint save and load copy the state and the target reference.
 */
using UnityEngine;
using Assets.Scripts.Core;

/// <summary>
/// Controlador da Grade. Á partir do estado de leitura, a grade permite movimentos ou não para Ini.
/// </summary>
public class JailController : TrackableBehaviour, ICommand
{
	public enum JailState
	{
		Closed,
		Opened
	}

	/// <summary>
	/// Mirrors the value written to State by GoTo.
	/// </summary>
	protected JailState currentState;
	protected tk2dBaseSprite sprite;

	public JailState StartingState;

	private const string JailOpenedSpriteName = "Lab_GaiolaAberta";
	private const string JailClosedSpriteName = "Lab_GaiolaFechada";
	
	/// <summary>
	/// Checkpoint copies written by SaveState and read back by LoadState.
	/// </summary>
	protected JailState cpState;
	public GameObject Target;
	protected Vector3 cpTargetPosition;
	protected GameObject cpTarget;

	private int jailOpenedSpriteId;
	private int jailClosedSpriteId;
	private Vector3 lockPosition;
	private Vector3 targetInitialPosition;

	private void Start()
	{
		lockPosition = transform.FindChild("LockPosition").transform.position;
		if (Target != null)
		{
			targetInitialPosition = Target.transform.position;
			// Only x and z come from the lock point, so the target is not lifted or dropped.
			lockPosition.y = Target.transform.position.y;
			Target.rigidbody.useGravity = false;

			Character character = Target.GetComponent<Character>();
			if (character != null) character.IsLocked = true;
		}
		
		sprite = GetComponent<tk2dBaseSprite>();
		jailClosedSpriteId = sprite.GetSpriteIdByName(JailClosedSpriteName);
		jailOpenedSpriteId = sprite.GetSpriteIdByName(JailOpenedSpriteName);

		GoTo(StartingState);
	}

	private void Update()
	{
		// Pinning each frame overrides any movement the target's own code or physics applies.
		if (Target != null && currentState == JailState.Closed)
		{
			Target.transform.position = lockPosition;
		}
	}

	protected override void SaveState()
	{
		base.SaveState();

		cpState = currentState;
		// Keeps the target's starting position; its z is what GoTo and LoadState put back.
		cpTargetPosition = targetInitialPosition;
		cpTarget = Target;
	}

	protected override void LoadState()
	{
		base.LoadState();

		currentState = cpState;
		targetInitialPosition = cpTargetPosition;
		Target = cpTarget;

		// Restoring to closed re-applies the lock that Start applied, and clears momentum gained
		// before the load.
		if (Target != null && currentState == JailState.Closed)
		{
			Vector3 newPosition = Target.transform.position;
			// Only depth is reset; x and y are left for Update to pin.
			newPosition.z = targetInitialPosition.z;
			Target.transform.position = newPosition;

			Target.rigidbody.useGravity = false;
			Target.rigidbody.velocity = Vector3.zero;
			Target.rigidbody.angularVelocity = Vector3.zero;

			Character character = Target.GetComponent<Character>();
			if (character != null) character.IsLocked = true;
		}
	}

	protected void GoTo(JailState stop)
	{
		switch (stop)
		{
			case JailState.Opened:
				sprite.SetSprite(jailOpenedSpriteId);
				if (Target == null)
				{
					break;
				}

				Vector3 newPosition = Target.transform.position;
				newPosition.z = targetInitialPosition.z;
				Target.transform.position = newPosition;

				// Gravity back on, so the freed target falls from the cage.
				Target.rigidbody.useGravity = true;

				Character character = Target.GetComponent<Character>();
				if (character != null)
				{
					character.IsLocked = false;
					character.HandleJailRelease();
				}

				// Dropping the reference stops Update from pinning it again.
				Target = null;
				break;

			case JailState.Closed:
				sprite.SetSprite(jailClosedSpriteId);
				break;
		}

		currentState = stop;

		// State takes the enum's integer: 0 for Closed, 1 for Opened.
		State = (int) stop;
	}

	protected void GoToNext()
	{
		// Toggle: Closed (0) gives 1 (Opened), and Opened (1) gives 2 % 2 = 0 (Closed).
		int nextState = ((int) currentState + 1) % 2;

		GoTo((JailState) nextState);
	}

	public void Execute(object state)
	{
		GoToNext();
	}
}

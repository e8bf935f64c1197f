/*
 * Water-tap switch that flips its lever sprite with the state and plays the Abre clip on animated
 * changes. While activated, it jiggles the lever base up and down each frame. The interaction
 * point and facing come from the child opposite the current state.
 */
using UnityEngine;

public class WaterTapController : SwitchControllerBase
{

	protected Transform activateTransform;
	protected Transform deactivateTransform;
	protected Transform leaver;
	protected Transform leaverBase;
	protected float direction;
	protected tk2dSpriteAnimator leaverAnimator;

	protected bool isShaking;

	protected int shakeDirection;
	protected float destination;
	protected float position;

	protected override void Start()
	{
		activateTransform	= transform.FindChild("ActivatePosition");
		deactivateTransform	= transform.FindChild("DeactivatePosition");

		leaverBase			= transform.FindChild("Base");
		leaver				= leaverBase.FindChild("RegistroSprite");

		leaverAnimator		= leaver.GetComponent<tk2dSpriteAnimator>();
		leaverAnimator.AnimationCompleted = LeaverAnimationCompleted;

		// The children are found before base.Start because base.Start runs Setup, whose GoTo calls
		// Animate and needs leaver.
		base.Start();
	}

	protected override void Update()
	{
		if (isShaking && Shake)
		{ 
			// The base moves at 30·|destination| units per second and reverses once y passes
			// |destination| in the current direction. Starting from destination 1, it rises at
			// 30/s past y = 1, then heads down toward a new bound between 1 and 2.
			var dest = Mathf.Abs(destination);
			leaverBase.transform.localPosition += new Vector3(0, Time.deltaTime * shakeDirection * 30f * dest);
			if ( leaverBase.transform.localPosition.y * shakeDirection > dest)
			{   
				shakeDirection *= -1;
				destination = Random.Range(1f, 2f) * shakeDirection;
			}

		}
	}

	
	protected override void Animate(SwitchStates state, bool instant = false)
	{
		KillAllTweens();
		StartAnimation(state, instant);
	}
	

	public void StartAnimation(SwitchStates state, bool instant)
	{
		isShaking			= state == SwitchStates.Activated;
		shakeDirection 		= 1;
		destination    		= 1.0f;

		// The deactivated state mirrors the lever with an x scale of -1, and instant changes skip
		// the clip.
		leaver.localScale = new Vector3(isShaking ? 1.0f : -1.0f, 1.0f, 1.0f);
		
		if (!instant)
			leaverAnimator.Play("Abre");
	}

	void LeaverAnimationCompleted (tk2dSpriteAnimator tk2DSpriteAnimator, tk2dSpriteAnimationClip tk2DSpriteAnimationClip)
	{
	}

	public override float GetInteractionDirection(Vector3 characterPosition)
	{
		return Mathf.Sign(transform.localScale.x) * Mathf.Sign((currentState == SwitchStates.Activated
		                                                      ?	deactivateTransform
		                                                      :	activateTransform).localScale.x);
	}

	public override Transform GetInteractionTransform(Vector3 characterPosition)
	{
		return currentState == SwitchStates.Activated
			?	deactivateTransform
			:	activateTransform;
	}

}

using UnityEngine;

public class HydroSwitchController : SwitchControllerBase
{
	protected Transform			activateTransform;
	protected Transform			deactivateTransform;
	protected Transform			leaver;									// Leva que será movida
	protected Transform			leaverBase;								// Componente que será movida, pai da alavanca
	protected float				direction;								// Direção da manopla
	
	protected tk2dBaseSprite	leaverSprite;							// LevaSprite
	
	protected bool				isShaking;
	protected int				shakeDirection;
	protected float				destination;
	protected float				position;
	
	protected override void Start()
	{
	    activateTransform			= transform.FindChild("ActivatePosition");
	    deactivateTransform			= transform.FindChild("DeactivatePosition");

		// Leva
		leaverBase					= transform.FindChild("Base");
	    leaver						= leaverBase.FindChild("RegistroSprite");
	    
		leaverSprite				= leaver.GetComponent<tk2dBaseSprite>();
		
	    base.Start();
	}
	
	protected override void Update()
	{
		base.Update();
		
		if(isShaking && Shake == true)
		{
			float absDestination = Mathf.Abs(destination);
			leaverBase.transform.localPosition += new Vector3(0f, Time.deltaTime * shakeDirection * 30.0f * absDestination, 0f);
			
			if(leaverBase.transform.localPosition.y * shakeDirection > absDestination)
			{
				shakeDirection *= -1;
				destination = Random.Range(1f, 2f) * shakeDirection;
			}
		}
	}
	
	// Call functions that aid in the creation of the animation
	protected override void Animate(SwitchStates state, bool instant = false)
	{
		KillAllTweens();
		StartAnimation(state, instant);	
	}
	
	// Schematics operations for the animation
	public void StartAnimation(SwitchStates state, bool instant)
	{
		float duration			= instant ? 0f : 1f;
		int switchVector		= state == SwitchStates.Activated ? -1011 : 1112;
		To(leaver.transform, duration, new { localEulerAngles = new Vector3(0f, 0f, switchVector) });
		
		isShaking				= state == SwitchStates.Activated;
		shakeDirection			= 1;
		destination				= 1.0f;
	}

	// Direction to face the character (approach) at the beginning of the interaction.
	public override float GetInteractionDirection(Vector3 characterPosition)
	{
		return Mathf.Sign(this.transform.localScale.x) * Mathf.Sign((currentState == SwitchStates.Activated ? deactivateTransform.localScale.x : activateTransform.localScale.x));
	}

	// The place where to keep the character and start the animation (null to not move)
	public override Transform GetInteractionTransform(Vector3 characterPosition)
	{
		return (currentState == SwitchStates.Activated ? deactivateTransform : activateTransform);
	}
}

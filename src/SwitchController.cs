using UnityEngine;
using System.Collections.Generic;

public class SwitchController : SwitchControllerBase
{
	protected Transform			leaver;									// Leva que será movida
	protected float				direction;								// Direção da manopla

	protected Transform			activateTransform;						// Leva na rota baixa
	protected Transform			deactivateTransform;					// Leva no fim
	protected Transform			activatedLeaverTransform;				// Leva na rota baixa
	protected Transform			deactivatedLeaverTransform;				// Leva no fim
	protected tk2dBaseSprite	leaverSprite;							// LevaSprite
	protected tk2dBaseSprite	lightSprite;							// LuzSprite
	protected tk2dBaseSprite	brightSprite;							// Brilho da luz da manopla
	
	protected int				activated_leaverSpriteId;				// SpriteId da manopla na rota baixa
	protected int				deactivated_leaverSpriteId;				// SpriteId da manopla na rota alta
	protected int				activated_lightSpriteId;				// SpriteId da Luz vermelha da alavanca
	protected int				deactivated_lightSpriteId;				// SpriteId da Luz verde da alavanca
	
	protected override void Start()
	{
	    activateTransform			= transform.FindChild("ActivatePosition");
	    deactivateTransform			= transform.FindChild("DeactivatePosition");
		
		// Caixa
	    activatedLeaverTransform	= transform.FindChild("ActivatedLeaverTransform");
	    deactivatedLeaverTransform	= transform.FindChild("DeactivatedLeaverTransform");
	    
		// Manopla
	    leaver						= transform.FindChild("Manopla");
		
		// Luzes
	    Transform luzes				= transform.FindChild("LuzSpirte");
		Transform luzAuras			= luzes.FindChild("LuzAura");
		
		// Sprites
		leaverSprite				= leaver.GetComponent<tk2dBaseSprite>();
	    lightSprite					= luzes.GetComponent<tk2dBaseSprite>();
		brightSprite				= luzAuras.GetComponent<tk2dBaseSprite>();
		
		// Grab sprite references
		activated_leaverSpriteId	= leaverSprite.GetSpriteIdByName("Lab_ManivelaManoplaAtiva");
		deactivated_leaverSpriteId	= leaverSprite.GetSpriteIdByName("Lab_ManivelaManoplaDes");
		activated_lightSpriteId		= lightSprite.GetSpriteIdByName("manivelaElevador_LuzVerde");
		deactivated_lightSpriteId	= lightSprite.GetSpriteIdByName("manivelaElevador_LuzVerm");
		
		commands					= new List<Assets.Scripts.Core.ICommand>();

	    base.Start();
	}
	
	// Call functions that aid in the creation of the animation
	protected override void Animate(SwitchStates state, bool instant = false)
	{
		KillAllTweens();
		SetSprites(state);
	}
	
	// Set position and sprite of leaver and light
	protected void SetSprites(SwitchStates state)
	{
		if(state == SwitchStates.Activated)
		{
			leaver.position						= activatedLeaverTransform.position;
			leaver.eulerAngles					= activatedLeaverTransform.eulerAngles;
			leaverSprite.SetSprite(activated_leaverSpriteId);
			lightSprite.SetSprite(activated_lightSpriteId);
			brightSprite.color					= (Color.green * new Color(1,1,1,0.5f));
		}
		else
		{
			leaver.position						= deactivatedLeaverTransform.position;	
			leaver.eulerAngles					= deactivatedLeaverTransform.eulerAngles;
			leaverSprite.SetSprite(deactivated_leaverSpriteId);
			lightSprite.SetSprite(deactivated_lightSpriteId);
			brightSprite.color					= (Color.red * new Color(1,1,1,0.5f));
		}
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

using UnityEngine;
using System.Collections.Generic;
using Fentenix;

public class OnePositionSwitchController : SwitchControllerBase {

	protected Transform			interactTransform;
	protected Transform			activatedLeaverTransform;				// Leva na rota baixa
	protected Transform			deactivatedLeaverTransform;				// Leva no fim
	protected Transform			leaver;									// Leva que será movida
	protected float				direction;								// Direção da manopla
	
	protected tk2dBaseSprite	leaverSprite;							// LevaSprite
	protected tk2dBaseSprite	lightSprite;							// LuzSprite
	protected tk2dBaseSprite	brightSprite;							// Brilho da luz da manopla
	
	protected int				activated_leaverSpriteId;				// SpriteId da manopla na rota baixa
	protected int				deactivated_leaverSpriteId;				// SpriteId da manopla na rota alta
	protected int				activated_lightSpriteId;				// SpriteId da Luz vermelha da alavanca
	protected int				deactivated_lightSpriteId;				// SpriteId da Luz verde da alavanca
	
	[Range(0f,5f)]
	public float				Duration			= 0f;					// Time to stay down before returning in seconds (0 => interactive)

	protected override void Start()
	{
	    interactTransform			= transform.FindChild("InteractPosition");
		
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
		
	    base.Start();
	}
	
	// Load state and reset the sprites to the deactivated look
	protected override void LoadState()
	{
		base.LoadState();
		
		// Update Sprite
		leaverSprite.SetSprite(deactivated_leaverSpriteId);
		lightSprite.SetSprite(deactivated_lightSpriteId);
		brightSprite.color					= (Color.red * new Color(1,1,1,0.5f));
	}

	// Call functions that aid in the creation of the animation
	protected override void Animate(SwitchStates state, bool instant = false)
	{
		KillAllTweens();
		SetSprites(state, !instant);
	}
	
	// Set position and sprite of leaver and light
	protected void SetSprites(SwitchStates state, bool setPosition = true)
	{
		if(Duration == 0)
		{
			if(setPosition)
			{
				leaver.localPosition				= activatedLeaverTransform.localPosition;
				leaver.localEulerAngles				= activatedLeaverTransform.localEulerAngles;
				if(state == SwitchStates.Activated)
				{
					leaverSprite.SetSprite(activated_leaverSpriteId);
					lightSprite.SetSprite(activated_lightSpriteId);
					brightSprite.color				= (Color.green * new Color(1,1,1,0.5f));
				}
				else
				{
					leaverSprite.SetSprite(deactivated_leaverSpriteId);
					lightSprite.SetSprite(deactivated_lightSpriteId);
					brightSprite.color				= (Color.red * new Color(1,1,1,0.5f));
				}
				
				Vector3 position					= deactivatedLeaverTransform.localPosition;
				Vector3 rotation					= deactivatedLeaverTransform.localEulerAngles;
				To(leaver, 0.1f, new
								{
									localPosition		= position,
									localEulerAngles	= rotation
								});
			}
		}
		else if(setPosition)
		{
			leaver.localPosition					= activatedLeaverTransform.localPosition;
			leaver.localEulerAngles					= activatedLeaverTransform.localEulerAngles;
			leaverSprite.SetSprite(activated_leaverSpriteId);
			lightSprite.SetSprite(activated_lightSpriteId);
			brightSprite.color						= (Color.green * new Color(1,1,1,0.5f));
			
			Vector3 position	= deactivatedLeaverTransform.localPosition;
			Vector3 rotation	= deactivatedLeaverTransform.localEulerAngles;
			To(leaver, 0.1f, new
							{
								localPosition		= position,
								localEulerAngles	= rotation
							});
			
			DelayedCall(Duration, (p) =>
			{
				leaverSprite.SetSprite(deactivated_leaverSpriteId);
				lightSprite.SetSprite(deactivated_lightSpriteId);
				brightSprite.color					= (Color.red * new Color(1,1,1,0.5f));
			});
		}
	}

	public override void GoTo(SwitchStates state, bool executeCommand = true)
	{
		if(Duration == 0)
		{
			base.GoTo(state, executeCommand);
			return;
		}
			
		if(executeCommand)
		{
			DelayedCall(animationDelay, (p) =>
			{
				Animate(state, false);
				Play(activateAO, ActivateSound);
				if(!executed)
				{
					foreach(var command in commands)
					{
						command.Execute(new Dictionary<string,object>(){{"id", SwitchId}});
					}
				}
				if(ExecuteOnce)
				{
					executed										= true;
				}
			});
		}
		else
		{
			Animate(state, true);
		}
		currentState 					= state;
	}
	
	// Direction to face the character (approach) at the beginning of the interaction.
	public override float GetInteractionDirection(Vector3 characterPosition)
	{
		return Mathf.Sign(this.transform.localScale.x) * Mathf.Sign(interactTransform.localScale.x);
	}

	// The place where to keep the character and start the animation (null to not move)
	public override Transform GetInteractionTransform(Vector3 characterPosition)
	{
		return interactTransform;
	}
}

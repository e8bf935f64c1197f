using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AirportSwitchController : SwitchControllerBase
{

	protected Transform			interactTransform;
	protected Transform			activatedLeaverTransform;				// Leva na rota baixa
	protected Transform			deactivatedLeaverTransform;				// Leva no fim
	protected Transform			leaver;									// Leva que será movida
	protected float				direction;								// Direção da manopla

	protected tk2dBaseSprite	leaverSprite;							// LevaSprite
	protected tk2dBaseSprite	lightSprite;							// LuzSprite
	protected tk2dBaseSprite	brightSprite;							// Brilho da luz da manopla

	protected int				numActiveTargets;
	
	protected int				activated_leaverSpriteId;				// SpriteId da manopla na rota baixa
	protected int				deactivated_leaverSpriteId;				// SpriteId da manopla na rota alta
	protected int				activated_lightSpriteId;				// SpriteId da Luz vermelha da alavanca
	protected int				deactivated_lightSpriteId;				// SpriteId da Luz verde da alavanca
	
	public bool 				Invert = false;							// Inverte escala
	public bool 				DeactivateOnFeedback = false;			// Informa que ele depende de uma ação (feedback) para se desativar // Ex.: Alavanca depende do término da animação da ponte para desativar
	public Assets.Scripts.Core.CommandParameter[] 	CommandParameters;		// Parametrizações de comando, defaults utilizados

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
		activated_leaverSpriteId	= leaverSprite.GetSpriteIdByName("manivelaAlavancaVerdeOn");
		deactivated_leaverSpriteId	= leaverSprite.GetSpriteIdByName("manivelaAlavancaVermelhaOn");
		activated_lightSpriteId		= lightSprite.GetSpriteIdByName("manivelaLuzVerde");
		deactivated_lightSpriteId	= lightSprite.GetSpriteIdByName("manivelaLuzVermelha");

	    base.Start();
	}
	
	protected override void Setup()
	{
		if(DeactivateOnFeedback)
			InitialState = SwitchStates.Deactivated;
		
		float dir = Invert == true ? -1 : 1;
		
		// Orienta elementos do interruptor
		tk2dBaseSprite caixaSprite	= this.GetComponent<tk2dBaseSprite>();
		caixaSprite.scale			= PointTo(caixaSprite.scale, dir);
		
		tk2dBaseSprite caixaSpriteF	= transform.FindChild("Frente").GetComponent<tk2dBaseSprite>();
		caixaSpriteF.scale			= PointTo(caixaSpriteF.scale, dir);
		
		activatedLeaverTransform.localEulerAngles	= PointZTo(activatedLeaverTransform.localEulerAngles, dir);
		deactivatedLeaverTransform.localEulerAngles	= PointZTo(deactivatedLeaverTransform.localEulerAngles, dir);

		interactTransform.localPosition = PointTo(interactTransform.localPosition, -dir);
		interactTransform.localScale 	= PointTo(interactTransform.localScale, dir);
		
		lightSprite.transform.localPosition = PointTo(lightSprite.transform.localPosition, dir);
		
		tk2dBaseSprite leaverSprite	= leaver.GetComponent<tk2dBaseSprite>();
		leaverSprite.scale			= PointTo(leaverSprite.scale, dir);
		
		base.Setup();
	}
	
	protected Vector3 PointTo(Vector3 v, float dir)
	{
		return new Vector3(dir * Mathf.Abs(v.x), v.y, v.z);
	}
	
	protected Vector3 PointZTo(Vector3 v, float dir)
	{
		// Adjust rotation angle to avoid angle corners
		if(v.z > 180) v.z -= 360;
		if(v.z < -180) v.z += 360;
		return new Vector3(v.x, v.y, dir * Mathf.Abs(v.z));
	}
	
	protected override void Animate(SwitchStates state, bool instant = false)
	{
		Animate(state, instant, false);
	} 

	// Call functions that aid in the creation of the animation
	protected void Animate(SwitchStates state, bool instant, bool isFeedback)
	{
		KillAllTweens();
		SetSprites(state, instant, isFeedback);
	}
	
	// Set position and sprite of leaver and light
	protected void SetSprites(SwitchStates state, bool instant = false, bool isFeedback = false)
	{
		if(state == SwitchStates.Activated)
		{	
			leaver.position							= activatedLeaverTransform.position;
			leaver.eulerAngles						= activatedLeaverTransform.eulerAngles;
			
			// Waiting for end of animation that triggered this switch, if value is true, switch leaver stays down until the feedback arrives
			if(DeactivateOnFeedback == false)
			{
				Vector3 position					= deactivatedLeaverTransform.position;
				Vector3 rotation					= deactivatedLeaverTransform.eulerAngles;
				To(leaver, instant ? 0 : 0.3f, new
												{
													position	= position,
													eulerAngles	= rotation
												});
			}
				
			leaverSprite.SetSprite(activated_leaverSpriteId);
			lightSprite.SetSprite(activated_lightSpriteId);
			brightSprite.color					= (Color.green * new Color(1,1,1,0.5f));
		}
		else
		{		
			// Waiting for end of animation which triggered this switch, if value is true, switch leaver will not be deactivated when this object is update
			if(DeactivateOnFeedback == true)
			{
				leaver.position						= deactivatedLeaverTransform.position;	
				leaver.eulerAngles					= deactivatedLeaverTransform.eulerAngles;
			}
			else
			{
				leaver.position						= activatedLeaverTransform.position;
				leaver.eulerAngles					= activatedLeaverTransform.eulerAngles;
				Vector3 position					= deactivatedLeaverTransform.position;
				Vector3 rotation					= deactivatedLeaverTransform.eulerAngles;
				To(leaver, instant ? 0 : 0.3f, new
												{
													position	= position,
													eulerAngles	= rotation
												});
			}
			
			leaverSprite.SetSprite(deactivated_leaverSpriteId);
			lightSprite.SetSprite(deactivated_lightSpriteId);
			brightSprite.color					= (Color.red * new Color(1,1,1,0.5f));
		}
	}

	// Generate command parameter object
	protected override object CreateCommandPackage(SwitchStates state)
	{
		IDictionary<string,object> package		= (base.CreateCommandPackage(state) as IDictionary<string,object>);
		
		foreach(Assets.Scripts.Core.CommandParameter param in CommandParameters)
		{
			package.Add(param.Key, param.Value);
		}
		
		if(DeactivateOnFeedback)
		{
			numActiveTargets					= Targets.Length;
			package.Add("@onComplete",			((System.Action<object>)OnCompleteCallback));
		}
		
		return package;
	}
	
	// Callback for feedback control
	protected void OnCompleteCallback(object value = null)
	{
		--numActiveTargets;
		if(numActiveTargets <= 0)
		{
			numActiveTargets			= 0;
			Animate(SwitchStates.Deactivated, false, true);
			currentState				= SwitchStates.Deactivated;
			State 						= (int)SwitchStates.Deactivated;
		}
	}
	
	// Called when the character activates the switch
	public override bool Interact(object param = null)
	{
		// Caso esteja ativa (não pode interagir com ela durante execução) ignora o comando de interagir e retorna falso
		if(currentState == SwitchStates.Activated && DeactivateOnFeedback)
			return false;
		else
			return base.Interact(param);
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

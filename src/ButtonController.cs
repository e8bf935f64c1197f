using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

using Fentenix;
using Fentenix.Easing;

using Assets.Scripts.Utils;
using Assets.Scripts.Core;
using Assets.Scripts.Model;

public class ButtonController : SwitchControllerBase
{
	protected Transform				interactTransform;
	protected Transform				switchBody;				// Base de interruptor
	protected Transform				switchBase;				// Caixa do interruptor (componente móvel)
	protected Transform				button;					// Botão na caixa
	protected Transform				redLight;				// Luz vermelha
	protected Transform				greenLight;				// Luz verde
	protected Transform[]			pointers;				// Smoothmoves dos pontus do painel
	protected TransformPulser[] 	pointerPulsers;			// Piscadas de luz dos pontos
	protected Vector3				originalScale;			// Escala original do fundo
	protected Vector3				originalButtonScale;	// Escala original do botão
	
	public bool WaitForFeedback	= false;					// Espera que acabe o Feedback para retornar ao estado inicial
	
	public CommandParameter[]		ActivateCommandParameters;	// Parametrizações de comando na ativação, defaults utilizados
	public CommandParameter[]		DeactivateCommandParameters;// Parametrizações de comando na desativação, defaults utilizados
	
	public bool IsWaiting					{ get; private set; }
	private int numActiveTargets;
	
	protected override void Start()
	{
		animationDelay			= 0.1f;
		
		switchBody				= transform.FindChild("Fundo");
		switchBase				= transform.FindChild("Base");
		button					= switchBase.FindChild("BotaoBase");
		interactTransform		= button.FindChild("InteractPosition");
			
		Transform redLightRef	= switchBody.FindChild("LuzVermelha");
		Transform greenLightRef	= switchBody.FindChild("LuzVerde");
			
		redLight				= redLightRef.FindChild("LuzSprite");
		greenLight				= greenLightRef.FindChild("LuzSprite");
		pointers				= switchBody.FindChildren(new Regex(@"^Indicador*$"));
		pointerPulsers			= pointers.Select(l => l.GetComponent<TransformPulser>()).ToArray();
		originalScale			= switchBody.localScale;
		originalButtonScale		= button.localScale;

		base.Start();
	}

	// Call functions that aid in the creation of the animation
	protected override void Animate(SwitchStates state, bool instant = false)
	{
		KillAllTweens();
		StartAnimation(state, instant);
	}
	
	protected override void SaveState()
	{
		base.SaveState();
		cpCurrentState = SwitchStates.Deactivated;
	}
	
	// Launch animations of screen and lights
	public void StartAnimation(SwitchStates state, bool instant)
	{
		Ease switchEaser = new CustomBounceOut(0, 0.33, 0.66, 120, -60, 10);

		float duration	= instant ? 0f : 1f;
		bool isActive	= state == SwitchStates.Activated ? true : false;

		foreach(var pointer in pointerPulsers)
			pointer.IsActive			= isActive;

		redLight.gameObject.SetActive	(!isActive);
		greenLight.gameObject.SetActive	(isActive);
		
		if(!instant)
		{
			switchBody.localScale		= originalScale;
			Vector3 newScale			= new Vector3(originalScale.x * 1.003f, originalScale.y * 0.998f, originalScale.z);
			To(switchBody, duration, new { localScale = newScale, ease = switchEaser });
			
			button.localScale			= originalButtonScale;
			Vector3 newButtonScale		= new Vector3(originalButtonScale.x * 1.003f, originalButtonScale.y * 0.998f, originalButtonScale.z);
			To(button, duration, new { localScale = newButtonScale, ease = switchEaser });
		}
	}

	// Generate command parameter object
	protected override object CreateCommandPackage(SwitchStates state)
	{
		IDictionary<string,object> package		= (base.CreateCommandPackage(state) as IDictionary<string,object>);

		CommandParameter [] commands	= state == SwitchStates.Activated ? ActivateCommandParameters : DeactivateCommandParameters;
		foreach(CommandParameter command in commands)
		{
			package.Add(command.Key, command.Value);
		}
		
		// Add this parameter for a spefific item
		package.Add("@ignoreCheckpoint",		(true));
		
		// Wait until Feedback to turn back
		if(WaitForFeedback)
		{
			numActiveTargets					= Targets.Length;
			package.Add("@onComplete",			((System.Action<object>)OnCompleteCallback));
			IsWaiting							= true;
		}
		
		return package;
	}
	
	// Callback for feedback control
	protected void OnCompleteCallback(object value = null)
	{
		--numActiveTargets;
		if(numActiveTargets <= 0)
		{
			numActiveTargets		= 0;
			IsWaiting				= false;
		}
	}
	
	// Inform the category of this object
	public override InteractionClasses Class	{ get { return InteractionClasses.Switch;} }
	
	public override Transform GetInteractionTransform(Vector3 characterPosition)
	{
		return interactTransform;
	}
}

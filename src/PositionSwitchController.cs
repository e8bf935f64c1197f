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

public class PositionSwitchController : SwitchControllerBase
{
	protected Transform			interactTransform;
	protected Transform			leaver;									// Componente que estará na mão do personagem na interação
	protected Transform			leaverBase;								// Componente que será movida, pai do leaver
	protected Transform 		switchBase;								// Caixa do interruptor (componente móvel)
	protected Transform[]		backLights;								// Luzes do fundo
	protected Transform[]		lights;									// Luzes da frente
	protected ColorPulser[]		lightPulsers;							// Piscadas de luz
	protected RandomFlash		flash;									// Leds no cãbula
	protected Vector3			originalScale;							// Escala original
	
	protected override void Start()
	{
		animationDelay		= 0.1f;										// Time before starting animation
		
		switchBase			= transform.FindChild("BaseSprite");
		
	    interactTransform	= switchBase.FindChild("InteractPosition");
		
		// Luzes
		backLights			= switchBase.FindChildren(new Regex(@"^FundoLuz.*$"));
		lights				= switchBase.FindChildren(new Regex(@"^Luz.*$"));
		lightPulsers		= lights.Select(l => l.GetComponent<ColorPulser>()).ToArray();
		flash				= this.GetComponent<RandomFlash>();
		
		originalScale		= switchBase.localScale;
		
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
		cpCurrentState		= SwitchStates.Deactivated;
	}
	
	// Launch animations of screen and lights
	public void StartAnimation(SwitchStates state, bool instant)
	{
		Ease switchEaser = new CustomBounceOut(0, 0.33, 0.66, 120, -60, 10);

		float duration						= instant ? 0f : 1f;
		bool isActive						= state == SwitchStates.Activated ? true : false;

		flash.IsActive						= isActive;

		foreach(var pulser in lightPulsers)
			pulser.IsActive					= isActive;

		foreach(var backLight in backLights)
			backLight.gameObject.SetActive	(isActive);
		foreach(var light in lights)
			light.gameObject.SetActive		(isActive);
		
		if(!instant)
		{
			switchBase.localScale			= originalScale;
			Vector3 newScale				= new Vector3(originalScale.x * 1.003f, originalScale.y * 0.998f, originalScale.z);
			To(switchBase, duration, new { localScale = newScale, ease = switchEaser });
		}
	}

	// Generate command parameter object
	protected override object CreateCommandPackage(SwitchStates state)
	{
		IDictionary<string,object> package		= (base.CreateCommandPackage(state) as IDictionary<string,object>);
		
		// Add this parameter for a spefific item
		package.Add("@ignoreCheckpoint",		(true));
		
		return package;
	}
	
	// Inform the category of this object
	public override InteractionClasses Class	{ get { return InteractionClasses.Switch;} }
	
	public override Transform GetInteractionTransform(Vector3 characterPosition)
	{
		return interactTransform;
	}
}

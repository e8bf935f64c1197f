/*
 * Drives an animated weighing scale. Characters entering the TriggerActivator on the same object
 * are OR-ed into currentWeight, and characters leaving are masked out of it. GoTo turns that mask
 * into a ratio of MaximumWeight and tweens the plate, bars, needle and dial toward it. When the
 * ratio crosses 1 in either direction, it sets State to 1 or 0 and runs the ICommand components
 * found on Target and Targets. While any weight remains, looping tweens rock the needle and
 * flicker the dial until StopLoopAnimation kills them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Assets.Scripts.Utils;

using Fentenix;
using Fentenix.Easing;

using UnityEngine;

public class WeightScaleControler: TrackableBehaviour
{
	/// <summary>
	/// The target that will be activated with the trigger.
	/// </summary>
	[SerializeField] public GameObject Target;
	/// <summary>
	/// The targets that ll be activated with the trigger.
	/// </summary>
	[SerializeField] public GameObject[] Targets;
	/// <summary>
	/// The maximum weight of the characters to activate the scale. You can change the weight of each character in the CharactersController object.
	/// </summary>
	[EnumMask, SerializeField] public Weights MaximumWeight = Weights.Mini | Weights.Ini | Weights.Mo;
	/// <summary>
	/// The sound to play when the scale gets activated.
	/// </summary>
	[SerializeField] public string ActivateSound = "ManivelaPosicao";
	/// <summary>
	/// Duration of the scale animation.
	/// </summary>
	[Range(0, 5f), SerializeField] public float Duration = 1f;
	/// <summary>
	/// The type of the scale: Tall or Compact.
	/// </summary>
	[SerializeField] public WeightScaleType type;
	/// <summary>
	/// Specific rotation of level: left balance
	/// </summary>
	protected float rotation0 = 126f;
	/// <summary>
	/// Specific rotation of level: right balance
	/// </summary>
	protected float rotation100 = -126f;
	/// <summary>
	/// The final positon after both balances are balanced.
	/// </summary>
	protected float maxCompression = 0.2f;
	/// <summary>
	/// The lower limit of orange light.
	/// </summary>
	protected float lowerLimit = 0.33f;
	/// <summary>
	/// The upper limit of orange light
	/// </summary>
	protected float upperLimit = 0.66f;

	/// <summary>
	/// Pooled audio handle passed to Play each time GoTo starts a real movement.
	/// </summary>
	protected PoolableReference<AudioObject> activateAO;

	/// <summary>
	/// Filled in Start: the first ICommand on Target, then the first on each entry of Targets, in
	/// array order.
	/// </summary>
	protected IList<ICommand> commands;

	protected Transform agulha;
	protected Transform prato;
	protected Transform bar;
	protected Transform colorBar;
	protected Transform[] gears;
	protected Transform fundo;

	protected tk2dBaseSprite colorBarSprite;
	protected tk2dBaseSprite barSprite;
	protected tk2dBaseSprite pratoSprite;
	protected tk2dBaseSprite backgroundSprite;
	
	protected Vector3 pratoInitialPosition;
	protected Vector3 pratoInitialScale;
	protected Vector3 colorBarInitialScale;
	protected Vector3 barInitialScale;
	protected Vector3 fundoScale;
	
	protected ParticleSystem[] movementParticles;

	/// <summary>
	/// Only the most recently scheduled loop tweens are held here, and these are what
	/// StopLoopAnimation kills.
	/// </summary>
	protected TweenNano loopTween;
	protected TweenNano brightTween;
	
	/// <summary>
	/// Index into backgroundSpriteIds of the dial sprite last set, so the sprite is swapped only
	/// when the index changes.
	/// </summary>
	protected int backgroundSpriteIdIndex;
	protected int[] backgroundSpriteIds;
	
	/// <summary>
	/// Tweened from 0 to 1 by name in StartLoopAnimation and read in its onUpdate.
	/// </summary>
	protected double brightTweenTime;
	
	/// <summary>
	/// Set while GoTo's tweens are running, so that a new GoTo kills them first.
	/// </summary>
	protected bool isTweening;
	/// <summary>
	/// Whether the last completed GoTo reached the full ratio; it decides whether the next crossing
	/// runs commands.
	/// </summary>
	protected bool isActive;
	
	/// <summary>
	/// Flag mask of the characters currently on the scale.
	/// </summary>
	protected Weights currentWeight = Weights.None;
	protected TriggerActivator triggerActivator;

	protected static readonly Fentenix.Easing.Ease easeOut = new CustomBounceOut(0.7, 0.85, 1.0, 0.1, 0.026, 0.0);
	protected static readonly Fentenix.Easing.Ease easeInOut = new CustomBounceInOut(0.0, 0.15, 0.3, 0.0, 0.026, 0.1);
	
	/// <summary>
	/// Start looks up the TriggerActivator again before subscribing to it.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		triggerActivator = GetComponent<TriggerActivator>();
	}

	// Execute when scene is loaded
	void Start() 
	{
		activateAO = new PoolableReference<AudioObject>();

		triggerActivator = GetComponent<TriggerActivator>();
		triggerActivator.TriggerEnter += (t, c) => AddWeight(c);
		triggerActivator.TriggerExit += (t, c) => RemoveWeight(c);

		commands = new List<ICommand>();
		// Targets must be assigned, since foreach over a null array throws; an empty array simply
		// adds no commands.
		if (Target != null)
		{
			var command = Target.GetComponents<Component>().OfType<ICommand>().FirstOrDefault();
			if (command != null) commands.Add(command);
		}
		foreach (var item in Targets)
		{
			var command = item.GetComponents<Component>().OfType<ICommand>().FirstOrDefault();
			if (command != null) commands.Add(command);
		}
		
		// Child names are looked up as they stand. A missing child gives null, and the following
		// FindChild or GetComponent call then throws.
		fundo = transform.FindChild("BalancaFundo");
		agulha = fundo.FindChild("BalancaAgulha");
		
		var mostrador = fundo.FindChild("BalancaMostrador");
		prato = transform.FindChild("BalancaPrato");
		colorBar = prato.FindChild("BarraCor");
		bar = prato.FindChild("Barra");

		pratoSprite = prato.GetComponent<tk2dBaseSprite>();
		colorBarSprite = colorBar.GetComponent<tk2dBaseSprite>();
		barSprite = bar.GetComponent<tk2dBaseSprite>();
		backgroundSprite = mostrador.GetComponent<tk2dBaseSprite>();

		// Initial position and scales are captured once, before any tween, and every GoTo scales
		// from these baselines.
		pratoInitialPosition = prato.position;

		pratoInitialScale = pratoSprite.scale;
		colorBarInitialScale = colorBarSprite.scale;
		barInitialScale = barSprite.scale;
		fundoScale = fundo.transform.localScale;

		// The order matters: GoTo's color-bar callback picks indices 0 to 3 from the needle ratio.
		backgroundSpriteIds = new int[] {
			backgroundSprite.GetSpriteIdByName("Lab_BalancaMostradorBranco"),
			backgroundSprite.GetSpriteIdByName("Lab_BalancaMostradorVermelho"),
			backgroundSprite.GetSpriteIdByName("Lab_BalancaMostradorAmarelo"),
			backgroundSprite.GetSpriteIdByName("Lab_BalancaMostradorVerde")
		};

		movementParticles = transform
			.FindChildren(new Regex("Faisca.*"))
			.Select(t => t.particleSystem)
			.ToArray();

		
		gears = transform.FindChildren(new Regex("(Balanca)?Engrenagem(-?\\d+)?"));

		// A Tall scale hides both bars, and a Compact scale hides the background holding the
		// needle. GoTo animates the needle only for Tall.
		if (type == WeightScaleType.Tall)
		{
			bar.gameObject.SetActive(false);
			colorBar.gameObject.SetActive(false);
		}
		else
		{
			fundo.gameObject.SetActive(false);
		}

		// An instant move to None sets State to 0 without sound or commands.
		GoTo(Weights.None, instant: true);
	}

	/// <summary>
	/// After base.LoadState, running tweens and loops are stopped and the scale snaps back to empty
	/// without triggering commands.
	/// </summary>
	protected override void LoadState()
	{
		base.LoadState();

		KillAllTweens();
		StopLoopAnimation();
		GoTo(Weights.None, instant: true);
	}

	/// <summary>
	/// A new dictionary is built on each call, so commands sharing one package never see each
	/// other's extra keys.
	/// </summary>
	protected Dictionary<string, object> CreateCommandPackage()
	{
		return new Dictionary<string, object> { { "@ignoreCheckpoint", true } };
	}

	/// <summary>
	/// Adds a specific character to the trigger. It will fire an event if all characters are present.
	/// </summary>
	/// <param name="character">Character.</param>
	public void AddWeight(Character character)
	{
		GoTo(currentWeight | character.Weight);
	}

	/// <summary>
	/// Removes a specific character to the trigger.
	/// </summary>
	/// <param name="character">Character.</param>
	public void RemoveWeight(Character character)
	{
		// Removing a character that is not on the scale leaves the mask unchanged.
		GoTo(currentWeight & ~character.Weight);
	}

	/// <summary>
	/// Changes the state of the object based on which characters are activating it.
	/// </summary>
	/// <param name="weight">Weight.</param>
	/// <param name="instant">If set to <c>true</c> instant.</param>
	protected void GoTo(Weights weight, bool instant = false)
	{
		// The ratio uses the numeric value of the mask. A mask worth half of MaximumWeight gives
		// 0.5, and values at or above MaximumWeight give 1 or more.
		var targetWeight = (float) weight / (float) MaximumWeight;
		var currentWeightFloat = (float) currentWeight / (float) MaximumWeight;

		// If scale is not only instanciating but it really has changed position we should play the activate sound.
		if (!instant)
		{
			// Both ratios are clamped before they are compared, so a change that stays at or above
			// full only records the new mask and returns, with no sound or tween.
			if (Mathf.Abs(Mathf.Clamp01(targetWeight) - Mathf.Clamp01(currentWeightFloat)) < 0.001f)
			{
				currentWeight = weight;
				return;
			}
			Play(activateAO, ActivateSound);
		}

		var duration = instant ? 0 : Duration;
		// Compares the numeric mask values of the new weight and the old weight; currentWeight is
		// updated only at the end of the method.
		var isReverse = weight < currentWeight;

		// Resets the background to its rest scale so its squash tween starts from the same point
		// every time.
		fundo.localScale = fundoScale;

		var easeMolaPrato = new CustomBounceOut(0.33, 0.66, 1.0, -0.3, 0.12, -0.05);
		var easeMolaWeightScale = new CustomBounceOut(0, 0.33, 0.66, 120f, -60f, 10f);

		StopLoopAnimation();
		// isTweening is set again right away, and the timer callback clears it when it completes.
		if (isTweening) KillAllTweens();
		isTweening = true;
		var t01 = Mathf.Clamp01(targetWeight);
		var willActivate = targetWeight >= 1;
		// Commands run only when the full-weight state flips, not on every move.
		var executeCommand = willActivate != isActive;
		// This tween has no properties to animate, only onComplete, so it acts as a timer that
		// finishes state handling after the duration.
		To(this, duration, new
			{
				onComplete = new Action<object>((param) =>
				{
					isTweening = false;
					State = willActivate ? 1 : 0;
					isActive = willActivate;

					if (instant || !executeCommand) return;

					var package = CreateCommandPackage();
					// The first command also gets the gear transforms and spark particle systems.
					// The rest receive only the shared package.
					if (commands.Count > 0) commands.First().Execute(new Dictionary<string, object>(package) { { "Gears", gears }, { "Particles", movementParticles } });
					if (commands.Count > 1)
					{
						foreach (var item in commands.Skip(1))
						{
							item.Execute(package);
						}
					}
				})
			});

		// With maxCompression 0.2, an empty scale keeps scale 1, half weight gives 0.9 and full
		// weight gives 0.8.
		var pratoScale = 1f - (t01 * maxCompression);
		// X and Z are set to 1 rather than to their initial values; only Y follows
		// pratoInitialScale.
		var pratoScaleV3 = new Vector3(1f, pratoInitialScale.y * pratoScale, 1f);
		To(pratoSprite, duration, new
			{
				scale = pratoScaleV3,
				ease = easeMolaPrato
			});

		if (type == WeightScaleType.Tall)
		{
			// The angle runs linearly from 126 at empty to 0 at half to -126 at full.
			var angle = rotation0 + ((rotation100 - rotation0) * t01);
			// Below full weight but at 0.666 or above, the angle is scaled by 0.6 so the needle
			// stays short of the end. At t01 0.8, -75.6 becomes -45.36, and FixAngle turns that
			// into 314.64 when the needle currently reads above 180.
			var fixedAngle = FixAngle(angle * (!willActivate && t01 >= 0.666f ? 0.6f : 1f), agulha.eulerAngles.z);
			var eulerAngle = new Vector3(agulha.eulerAngles.x, agulha.eulerAngles.y, fixedAngle);
			To(agulha, duration, new
				{
					eulerAngles = eulerAngle,
					ease = easeMolaPrato,
					onComplete = new Action<object>((param) =>
					{
						// The rocking loop starts only after the needle settles, and only if some
						// weight remains on the scale.
						if (weight > Weights.None) StartLoopAnimation(isReverse);
					})
				});

			var fundoScaleV3 = new Vector3(fundoScale.x * 1.003f, fundoScale.y * 0.998f, fundoScale.z);
			To(fundo, duration, new
				{
					localScale = fundoScaleV3,
					ease = easeMolaWeightScale
				});
		}

		// The color bar width follows t01, from 0 at empty to its initial width at full, and its
		// height follows the plate compression.
		var barScaleV3 = new Vector3(colorBarInitialScale.x * t01, colorBarInitialScale.y * pratoScale, 1f);
		To(colorBarSprite, duration, new
			{
				scale = barScaleV3,
				ease = easeMolaPrato,
				onComplete = new Action<object>((param) =>
						{
				    		var xScale = colorBarSprite.scale.x;
							var p = xScale / colorBarInitialScale.x;
							// Blends from red at p 0 to green at p 1.
							colorBarSprite.color = (Color.green * p) + (Color.red * (1 - p));

							// A negative width is flipped, and a width past the initial one is
							// mirrored back. For example, an initial width of 2 and a final width
							// of 2.4 give p 1.2 and a new width of 1.6.
							if (p < 0)
							colorBarSprite.scale = new Vector3(xScale * -1f, colorBarSprite.scale.y, 1);
							else if (p > 1)
							colorBarSprite.scale = new Vector3((2 * colorBarInitialScale.x) - xScale, colorBarSprite.scale.y, 1);

							// This uses the same 0.6 damping as the needle. Below full weight, p
							// 0.8 becomes 0.48, which selects index 2.
							var spriteSelectionValue = p * (!willActivate && p >= 0.666f ? 0.6f : 1f);
							// Index 0 is for zero, 1 is below 0.33, 2 is below 0.66 and 3 is
							// everything above.
							var newBgSpriteIdIndex =
								Mathf.Approximately(spriteSelectionValue, 0) ? 0:
								spriteSelectionValue < lowerLimit ? 1:
								spriteSelectionValue < upperLimit ? 2: 3;

							if (backgroundSpriteIdIndex != newBgSpriteIdIndex)
							{
								backgroundSprite.SetSprite(backgroundSpriteIds[newBgSpriteIdIndex]);
								backgroundSpriteIdIndex = newBgSpriteIdIndex;
							}
						})
			});

		if (type == WeightScaleType.Compact)
		{
			var barSpriteScale = new Vector3(barInitialScale.x, barInitialScale.y * pratoScale, 1f);
			To(barSprite, duration, new
				{
					scale = barSpriteScale,
					ease = easeMolaPrato
				});
		}

		// Assigned last, because isReverse and the early-return check above both need the previous
		// mask.
		currentWeight = weight;
	}

	/// <summary>
	/// If the reference angle lies in (180, 360], 360 is added, which moves a negative target into
	/// the same range as the needle's current reading. Any other reference angle leaves the value
	/// unchanged.
	/// </summary>
	protected float FixAngle(float angle, float referenceAngle)
	{
		if (referenceAngle >= 0 && referenceAngle <= 180)
		{
			return angle;
		}
		if (referenceAngle > 180 && referenceAngle <= 360)
		{
			return (angle + 360);
		}
		return angle;
	}

	/// <summary>
	/// Starts two self-rescheduling tweens. Each completion schedules the next with its parameter
	/// negated, so the needle alternates between +0.1 and -0.1 degree steps and the flicker
	/// alternates between +0.002 and -0.002.
	/// </summary>
	protected void StartLoopAnimation (bool isReverse = false)
	{
		var amplitude = 100;
		var direction = isReverse ? -1 : 1;
		var ease = new CustomBounceOut(0, 0.5, 1, amplitude * direction, -amplitude * direction, 1);
		var easeFundo = new CustomBounceOut(0, 0.5, 1, -amplitude * direction, amplitude * direction, 1);

		System.Action<object> actionTweenAgulha = null;
		actionTweenAgulha = (object param) => {
			var angle = (float) param;

			// In this case the component has been destroyed so its safe to stop the animation
			if (this == null)
			{
				return;
			}

			loopTween = TweenNano.to(agulha, Duration * 0.666, new
				{
					eulerAngles = agulha.eulerAngles + new Vector3(0f, 0f, angle),
					ease = angle > 0 ? ease: easeFundo,
					onComplete = actionTweenAgulha,
					onCompleteParams = -(float)param,
					loop = true
				});
		};

		System.Action<object> actionTweenBright = null;
			actionTweenBright = (object param) => {
				var inc = (float) param;
				var brightEase = inc > 0 ? ease : easeFundo;
				brightTweenTime = 0;
				var backgroundSpriteColor = backgroundSprite.color;
				backgroundSpriteColor.a = 1f;
				brightTween = TweenNano.to(this, Duration * 2, new
					{
						ease = Fentenix.Easing.Linear.ease,
						brightTweenTime = 1,
						onUpdate = new Action<object>((p) =>
					                              {
							// Alpha stays close to 0.8, shifted by the ease ratio times inc, which
							// is ±0.002.
							backgroundSpriteColor.a = 0.8f + ((float)brightEase.getRatio(brightTweenTime) * inc);
							backgroundSprite.color = backgroundSpriteColor;
						}),
						onComplete = actionTweenBright,
						onCompleteParams = -(float)param,
						loop = true
					});
			};

		actionTweenAgulha(0.1f);
		actionTweenBright(0.002f);
	}

	/// <summary>
	/// Kills only the tweens currently stored, and only if they exist.
	/// </summary>
	protected void StopLoopAnimation() {
		if (loopTween != null) loopTween.kill();
		if (brightTween != null) brightTween.kill();
	}

	/// <summary>
	/// Stops the looping tweens so they do not reschedule after the object is gone.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopLoopAnimation();
	}

	/// <summary>
	/// The type of the scale: Tall or Compact.
	/// </summary>
	[SerializeField]
	public enum WeightScaleType
	{
		Tall,
		Compact
	}
}

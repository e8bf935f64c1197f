/*
 * Fall pushed over a walk. Begin records x and forces gravity on. Update drifts x by Direction
 * times speed each frame while speed decays by 5 percent, plays the Cai clip after 0.2 s, and pops
 * itself once the figure touches the floor, so the state below resumes. End restores the gravity
 * setting recorded in Begin.
 */
using UnityEngine;
using Assets.Scripts.Core.StateMachine;
using IState = Assets.Scripts.Core.StateMachine.IState;

using Assets.Scripts.Core;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	/// <summary>
	/// Estado que representa o comportamento de caída de um personagem do estado.
	/// É atribuído sempre que um personagem cai (escadas, plataformas -  a orientação puxa o personagem 
	/// até onde ele pode andar).
	/// </summary>
	public class CharacterFalling : IState, ICharacterState
	{
	    private Character character;
		
		private float startAnimationThreshold = 0.2f;
	    /// <summary>
	    /// The constructor always overwrites this default.
	    /// </summary>
	    private float speed = 1.5f;
	    private float x;
	    private float startAnimationTimer;
		private bool hasAnimationStarted;

		//preserva o estado do gravity enquanto o personagem está em queda
		private bool useGravity;

	    public CharacterFalling (Character c, float startingSpeed = 1.5f) {
	        speed = startingSpeed;
	        this.character = c;
	        IsInterruptable = false;
	    }
		
		public bool IsInterruptable { get; private set; }
		public void Update ()
		{
			// The drift is per frame, not per second. Starting at 1.5 with factor 0.95, the steps
			// are 1.5, 1.425, 1.354 and so on, which add up to at most 30 units.
			x += character.Direction * speed;
			speed *= 0.95F;
			
			Vector3 animatorPosition = character.transform.position;
			// Only x is overridden, and y is left to gravity.
			animatorPosition.x = x;
			
			character.transform.position = animatorPosition;
			
			if (!hasAnimationStarted) {
				startAnimationTimer += Time.deltaTime;
				if (startAnimationTimer > startAnimationThreshold) {
					character.PlayAnimation("Cai");
					hasAnimationStarted = true;
				}
			}
			
			// IsHittingGround comes from Character's collision callbacks. The state becomes
			// interruptible before PopState removes it.
			if (character.IsHittingGround) {
				IsInterruptable = true;
				character.PopState ();
			}
		}

		public void Begin ()
		{
			x = character.transform.position.x;

			this.useGravity = character.UseGravity;
			character.UseGravity = true;
		}

		public void End ()
		{
			character.UseGravity = this.useGravity;
		}
	}
}

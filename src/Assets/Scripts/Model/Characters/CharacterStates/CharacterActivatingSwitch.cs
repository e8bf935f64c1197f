/*
 * Runs once a figure has walked to a switch. Begin gives up and resets the figure if the switch is
 * more than 30 units away vertically or 10 horizontally. Otherwise it faces the switch, moves the
 * figure to depth 80 plus its weight value, calls Interact(true), turns off gravity and fall
 * checks, and freezes vertical physics. Update pins x and raises the figure toward the switch
 * height, and the state becomes interruptible only after it settles there. End restores the
 * physics flags and depth 70 plus weight, and calls Interact(false) unless Begin aborted.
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
	/// Mantém o personagem com a animação de uso de switch ligada.
	/// Executa o comportamento associado ao switch quando o personagem está na posição certa
	/// e para o carregamento do ponto quando termina.
	/// </summary>
	public class CharacterActivatingSwitch : IState, ICharacterState
	{
		private Character character;
		
		private Transform interactionTransform;
		private float direction;
		private bool isInterruptable;

		public IInteract Interact { get; private set; }

		private bool isClimbing;
		private bool sit;
		private bool wasAborted;
		private float x;

		public bool IsInterruptable { get { return isInterruptable; } }
		public CharacterActivatingSwitch (Character c, IInteract i) {
			this.character = c;
			this.Interact = i;

			// The point, its x and the facing are captured at construction, from the figure's
			// position at that moment, which is before the walk that precedes this state.
			this.interactionTransform = i.GetInteractionTransform(c.transform.position);
			this.x = interactionTransform.position.x;
			float dir = i.GetInteractionDirection(c.transform.position);
			// A NaN direction from the interactable means the current facing is kept.
			this.direction = float.IsNaN(dir) ? c.Direction : dir;
		}

		public void Update ()
		{
			Vector3 animatorPosition = character.transform.position;
			animatorPosition.x = x;
			
			// The figure rises 3 units per frame until it reaches or passes the target height, then
			// snaps to it on the next frame. For example, starting at 0 with a target of 7, y goes
			// 3, 6, 9, then 7. A figure that starts at or above the target snaps on the first frame.
			if (isClimbing) { //está subindo escadinha 
				float destinationHeight = interactionTransform.position.y - character.Offset.y;
			
				if (animatorPosition.y != destinationHeight || !sit) {
				
					//ainda não chegou, mas já está abaixado
					if (animatorPosition.y >= destinationHeight && !sit) {
						sit = true;
						character.PlayAnimation ("Parado");
					}
				
					//só sobe se não tiver abaixado ainda
					if (!sit)
						animatorPosition.y += 3;
				
					if (sit) {
						animatorPosition.y = destinationHeight;
						isInterruptable = true;
					}
				}
			}
			
			character.transform.position = animatorPosition;

		}

		public void Begin ()
		{
			//desiste se o switch está onde os personagens não alcançam
			if (Mathf.Abs(interactionTransform.position.y - character.Y - character.Offset.y) > 30)
			{
				// The state is marked interruptible and aborted before the reset, so End won't
				// call Interact(false) for a switch that was never pressed.
				isInterruptable = true;
				wasAborted = true;
				character.ResetState();
				return;
			}

			//desiste se está na direção errada
			if (Mathf.Abs(interactionTransform.position.x - character.X) > 10)
			{
				isInterruptable = true;
				wasAborted = true;
				character.ResetState();
				return;
			}

			character.Direction = direction;
			
			Vector3 position = character.Position;
			position.z = 80 + (int) character.Weight;
			character.Position = position;

			Interact.Interact (true);

			isClimbing = true;
			character.UseGravity = false;
			character.CheckFallingState = false;
			// Freezing Y keeps physics from moving the figure vertically, while Update still sets
			// its position directly.
			character.rigidbody.constraints |= RigidbodyConstraints.FreezePositionY;
		}

		public void End ()
		{
			character.UseGravity = true;
			character.CheckFallingState = true;
			// Clears only the Y freeze bit and leaves the other constraints as they were.
			character.rigidbody.constraints &= ~RigidbodyConstraints.FreezePositionY;

			Vector3 position = character.Position;
			position.z = 70 + (int) character.Weight;
			character.Position = position;
			
			if (!wasAborted) {
			    Interact.Interact (false);
			}
		}
	}
}

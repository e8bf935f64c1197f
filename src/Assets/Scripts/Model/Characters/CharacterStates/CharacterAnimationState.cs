/*
 * Base of the one-clip moves: Begin faces the partner, if any, and plays the clip. Once the clip
 * has completed and the partner no longer waits in CharacterStandingToGroup, the state becomes
 * interruptible and Finish runs, by default handing the figure over to CharacterDoneGrouping.
 */
using UnityEngine;
using Assets.Scripts.Core.StateMachine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public abstract class CharacterAnimationState : ICharacterState
	{
		protected Character character;
		protected Character partner;
		private string animation;
		private bool done;

		protected CharacterAnimationState (Character c, string animation, Character partner = null) {
			this.character = c;
			this.animation = animation;
			this.partner = partner;
		}

		public bool IsInterruptable { get; protected set; }

		public virtual void Begin ()
		{
			if (partner != null && partner.X != character.X)
				character.Direction = Mathf.Sign (partner.X - character.X);

			character.PlayAnimation (animation, (a, c) => done = true);
		}

		public virtual void Update ()
		{
			if (!done || (partner != null && CharacterStandingToGroup.IsWaiting (partner)))
				return;

			IsInterruptable = true;
			Finish ();
		}

		public virtual void End ()
		{
		}

		protected virtual void Finish ()
		{
			character.SetState (new CharacterDoneGrouping (character), true);
		}
	}
}

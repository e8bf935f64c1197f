/*
 * Base of the one-clip moves: Begin faces the partner, if any, and plays the clip. Once Ready (the
 * clip has completed) and the partner no longer waits in CharacterStandingToGroup, the state
 * becomes interruptible and Finish runs, by default handing the figure over to CharacterDoneGrouping.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public abstract class CharacterAnimationState : ICharacterState
	{
		protected Character character;
		private string animation;
		private bool done;

		protected CharacterAnimationState (Character c, string animation, Character partner = null) {
			this.character = c;
			this.animation = animation;
			this.Partner = partner;
		}

		public bool IsInterruptable { get; protected set; }

		public Character Partner { get; private set; }

		protected virtual bool Ready { get { return done; } }

		public virtual void Begin ()
		{
			if (Partner != null && Partner.X != character.X)
				character.Direction = Mathf.Sign (Partner.X - character.X);

			character.PlayAnimation (animation, (a, c) => done = true);
		}

		public virtual void Update ()
		{
			if (!Ready || (Partner != null && CharacterStandingToGroup.IsWaiting (Partner)))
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

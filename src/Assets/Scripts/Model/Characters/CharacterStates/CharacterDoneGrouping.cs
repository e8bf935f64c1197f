/*
 * Short settling state after a group forms. It runs a CharacterStandingStill built with false and
 * resets the owner's state machine after a few frames. End re-enables the skills that the climbed,
 * swallowed or kicked states turned off.
 */
using Assets.Scripts.Core.StateMachine;
using IState = Assets.Scripts.Core.StateMachine.IState;
using Assets.Scripts.Model.Characters;
using Assets.Scripts.Model;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	internal class CharacterDoneGrouping : IState, ICharacterState
	{
		private Character character;
		private ICharacterState standing;
		
		private int count;

		public CharacterDoneGrouping (Character c) {
			character = c;
			IsInterruptable = true;

			standing = new CharacterStandingStill (c, false);

			count = 0;
		}

		public bool IsInterruptable { get; private set; }

		public void Update ()
		{
			// count reaches 6 on the sixth Update, when ResetState is requested. The standing
			// state still updates on that same frame.
			count++;
			if (count > 5)
				character.ResetState ();

			standing.Update ();
		}

		public void Begin ()
		{
			//util se o estado inicial do personagem for esse, acontece depois de criado o personagem
			standing.Begin ();
		}

		public void End ()
		{
			character.EnableSkills = true;
			standing.End ();
		}
	}
}

/*
 * Keeps the kicked figure standing through an inner CharacterStandingStill with skills disabled.
 * When the kicker reaches CharacterDoneGrouping, it hands the owner over to CharacterDoneGrouping
 * and becomes interruptible.
 */
using Assets.Scripts.Core.StateMachine;
using IState = Assets.Scripts.Core.StateMachine.IState;
using Assets.Scripts.Core;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	internal class CharacterBeingKicked : IState, ICharacterState
	{
		private Character ownerChar;
		/// <summary>
		/// Holds the kicker passed to the constructor.
		/// </summary>
		private Character kickingChar;
		private ICharacterState state;
		
		//implementa estado de interruptível de agrupamento para esse estado,
		//uma vez que ele fica nesse estado, sem se mover por um longo período
		//e durante o tempo em que ele já foi agrupado seria temporariamente impossível
		//de criar novos grupos, agrupar ou agrupar-se à outros personagens.
		public bool IsInterruptable { get; private set; }
		
		public CharacterBeingKicked (Character owner, Character kicker) {
			this.ownerChar = owner;
			this.kickingChar = kicker;
			
			this.IsInterruptable = false;
			
			this.state = new CharacterStandingStill(owner, true);
		}

		public void Update ()
		{
			// The standing behaviour updates first each frame, and then the kicker's state is
			// checked.
			state.Update ();
			if (kickingChar.CurrentStateType == typeof(CharacterDoneGrouping)) {
				IsInterruptable = true;
				ownerChar.SetState (new CharacterDoneGrouping (ownerChar));
			}
		}
		
		public void Begin ()
		{
			state.Begin ();
			ownerChar.EnableSkills = false;
		}
		
		public void End ()
		{
			state.End ();
		}
	}
}

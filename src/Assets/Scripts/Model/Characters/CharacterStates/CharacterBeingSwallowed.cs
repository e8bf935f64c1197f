/*
 * Waits with skills disabled until the swallower reaches CharacterDoneGrouping, then switches the
 * owner to CharacterDoneGrouping. It is interruptible only from that moment.
 */
using Assets.Scripts.Core.StateMachine;
using IState = Assets.Scripts.Core.StateMachine.IState;
using Assets.Scripts.Core;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	internal class CharacterBeingSwallowed : IState, ICharacterState
	{
		private Character ownerChar;
		private Character swallowingChar;
		
		//implementa estado de interruptível de agrupamento para esse estado,
		//uma vez que ele fica nesse estado, sem se mover por um longo período
		//e durante o tempo em que ele já foi agrupado seria temporariamente impossível
		//de criar novos grupos, agrupar ou agrupar-se à outros personagens.
		public bool IsInterruptable { get; private set; }
		
		public CharacterBeingSwallowed (Character owner, Character swallower) {
			this.ownerChar = owner;
			this.swallowingChar = swallower;
			
			this.IsInterruptable = false;
		}
		
		public void Update ()
		{
			// No standing behaviour runs while waiting, unlike in the kicked state. Only the
			// swallower's state is checked.
			if (swallowingChar.CurrentStateType == typeof(CharacterDoneGrouping))
			{
				IsInterruptable = true;
				ownerChar.SetState(new CharacterDoneGrouping(ownerChar));
			}
		}
		
		public void Begin ()
		{
			ownerChar.EnableSkills = false;
		}
		
		public void End ()
		{
		}
	}
}

/*
 * Holds the lower figure of a climb with skills disabled and stays uninterruptible while the
 * climber works. Once the climber reaches CharacterDoneGrouping, the owner switches to
 * CharacterDoneGrouping too, whose End turns skills back on.
 */
using Assets.Scripts.Core.StateMachine;
using IState = Assets.Scripts.Core.StateMachine.IState;

using Assets.Scripts.Core;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	internal class CharacterBeingClimbed : IState, ICharacterState
	{
		private Character ownerChar;
		private Character climbingChar;

		//implementa estado de interruptível de agrupamento para esse estado,
		//uma vez que ele fica nesse estado, sem se mover por um longo período
		//e durante o tempo em que ele já foi agrupado seria temporariamente impossível
		//de criar novos grupos, agrupar ou agrupar-se à outros personagens.
		public bool IsInterruptable { get; private set; }

		public CharacterBeingClimbed (Character owner, Character climber) {
			this.ownerChar = owner;
			this.climbingChar = climber;

			this.IsInterruptable = false;
		}
		
		public void Update ()
		{
			// Polled every frame. The state becomes interruptible just before the owner replaces
			// it.
			if (climbingChar.CurrentStateType == typeof(CharacterDoneGrouping))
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

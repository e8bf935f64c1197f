/*
 * Every character state is a StateMachine state; the interface marks the ones a Character runs.
 */
using Assets.Scripts.Core.StateMachine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public interface ICharacterState : IState
	{
	}
}

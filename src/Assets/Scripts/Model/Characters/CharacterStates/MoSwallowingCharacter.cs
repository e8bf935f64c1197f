/*
 * Mo, next to its target, plays the Engole clip; then CharacterDoneGrouping.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class MoSwallowingCharacter : CharacterAnimationState
	{
		public MoSwallowingCharacter (Character mo, Character target) : base (mo, "Engole", target) {}
	}
}

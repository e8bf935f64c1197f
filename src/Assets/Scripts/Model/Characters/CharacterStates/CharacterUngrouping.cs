/*
 * A group plays the Desagrupa clip; then CharacterDoneGrouping, which observeUngroup waits for.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class CharacterUngrouping : CharacterAnimationState
	{
		public CharacterUngrouping (Character group) : base (group, "Desagrupa") {}
	}
}

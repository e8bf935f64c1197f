/*
 * Ini, behind FatMo, plays the Chuta clip; then CharacterDoneGrouping.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class IniKickingFatMo : CharacterAnimationState
	{
		public IniKickingFatMo (Character ini, Character fatMo) : base (ini, "Chuta", fatMo) {}
	}
}

/*
 * FatMo plays the Cospe clip; then CharacterDoneGrouping, which observeSpit waits for.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class FatMoSpitting : CharacterAnimationState
	{
		public FatMoSpitting (Character fatMo) : base (fatMo, "Cospe") {}
	}
}

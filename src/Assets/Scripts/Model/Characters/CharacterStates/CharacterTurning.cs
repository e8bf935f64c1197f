/*
 * Pushed over another state: plays the Vira clip, then pops back to the state below.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class CharacterTurning : CharacterAnimationState
	{
		public CharacterTurning (Character c) : base (c, "Vira") {}

		protected override void Finish ()
		{
			character.PopState ();
		}
	}
}

/*
 * A group that has just formed plays Agrupa (with the suffix naming climber and pillar); then it
 * stands.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class CharacterGrouping : CharacterAnimationState
	{
		public CharacterGrouping (Character group, string animationSuffix)
			: base (group, string.IsNullOrEmpty (animationSuffix) ? "Agrupa" : "Agrupa_" + animationSuffix) {}

		protected override void Finish ()
		{
			character.ResetState ();
		}
	}
}

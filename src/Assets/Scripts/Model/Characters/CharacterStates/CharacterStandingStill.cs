/*
 * The figure stands, optionally playing the Parado clip, and is carried by the force its platforms
 * apply (a conveyor, for example). Always interruptible; it is the bottom state of every figure.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class CharacterStandingStill : ICharacterState
	{
		private Character character;
		private bool playAnimation;

		public CharacterStandingStill (Character c, bool playAnimation) {
			this.character = c;
			this.playAnimation = playAnimation;
		}

		public bool IsInterruptable { get { return true; } }

		public void Update ()
		{
			if (character.ForceApplied != 0)
				character.Translate (new Vector3 (character.ForceApplied * Time.deltaTime, 0, 0));
		}

		public void Begin ()
		{
			if (playAnimation)
				character.PlayAnimation ("Parado");
		}

		public void End ()
		{
		}
	}
}

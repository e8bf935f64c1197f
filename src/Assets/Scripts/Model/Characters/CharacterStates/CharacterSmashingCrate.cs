/*
 * A figure at a crate's interaction point faces it, plays Quebra and smashes it (the crate takes
 * the figure's position); it gives up when out of reach.
 */
using UnityEngine;
using Assets.Scripts.Core;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class CharacterSmashingCrate : CharacterAnimationState
	{
		private IInteract crate;

		public CharacterSmashingCrate (Character c, IInteract crate) : base (c, "Quebra") {
			this.crate = crate;
		}

		public override void Begin ()
		{
			if (Mathf.Abs (crate.GetInteractionTransform (character.Position).position.x - character.X) > 10)
			{
				IsInterruptable = true;
				character.ResetState ();
				return;
			}

			character.Direction = crate.GetInteractionDirection (character.Position);
			crate.Interact (character.Position);
			base.Begin ();
		}

		protected override void Finish ()
		{
			character.ResetState ();
		}
	}
}

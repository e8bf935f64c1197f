/*
 * Walks the figure along x to Destination at its Speed, facing the way it goes, plus the force its
 * platforms apply. A wall on the Collisions layer stops the walk. On arrival the figure takes
 * NextState, or stands. Reset faces the destination again after it was changed.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class CharacterWalking : ICharacterState
	{
		private Character character;
		private bool playAnimation;
		private float direction;

		public CharacterWalking (Character c, Vector3 destination, ICharacterState nextState = null, bool isInterruptable = true, bool playAnimation = true) {
			this.character = c;
			this.Destination = destination;
			this.NextState = nextState;
			this.IsInterruptable = isInterruptable;
			this.playAnimation = playAnimation;
		}

		public Vector3 Destination { get; set; }

		public ICharacterState NextState { get; private set; }

		public bool IsInterruptable { get; set; }

		public void Reset ()
		{
			direction = Mathf.Sign (Destination.x - character.X);
			character.Direction = direction;
		}

		public void Update ()
		{
			float dx = Destination.x - character.X;
			float step = character.Speed * Time.deltaTime;

			if (Mathf.Abs (dx) <= step || Mathf.Sign (dx) != direction)
			{
				if (Mathf.Abs (dx) <= step)
					character.Translate (new Vector3 (dx, 0, 0));
				IsInterruptable = true;
				character.SetState (NextState ?? new CharacterStandingStill (character, true), true);
				return;
			}

			//parede à frente: para de andar
			Vector3 center = (character.Min + character.Max) * 0.5f;
			if (Physics.Raycast (center, new Vector3 (direction, 0, 0), character.Width * 0.5f + step, 1 << LayerMask.NameToLayer ("Collisions")))
			{
				IsInterruptable = true;
				character.SetState (new CharacterStandingStill (character, true), true);
				return;
			}

			character.Translate (new Vector3 (direction * step + character.ForceApplied * Time.deltaTime, 0, 0));
		}

		public void Begin ()
		{
			Reset ();
			if (playAnimation)
				character.PlayAnimation ("Anda");
		}

		public void End ()
		{
		}
	}
}

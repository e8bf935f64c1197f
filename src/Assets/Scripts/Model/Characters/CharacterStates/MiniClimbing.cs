/*
 * Mini, at a ladder, climbs it at ClimbSpeed without gravity from the end it stands at to the other
 * one (Bot, Top). It gives up when the ladder's constraints don't hold or Mini is at neither end.
 * Not interruptible while climbing; at the end Mini takes NextState (a trigger may set it) or stands.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class MiniClimbing : ICharacterState
	{
		private const float reach = 30;

		private Character character;
		private LadderController ladder;
		private bool wasAborted;
		private float x;
		private float destinationY;

		public MiniClimbing (Character mini, LadderController ladder) {
			this.character = mini;
			this.ladder = ladder;
		}

		public ICharacterState NextState { get; set; }

		public bool IsInterruptable { get; private set; }

		public void Update ()
		{
			Vector3 position = character.Position;
			position.x = x;
			position.y = Mathf.MoveTowards (position.y, destinationY, character.ClimbSpeed * Time.deltaTime);
			character.Position = position;

			if (position.y != destinationY)
				return;

			IsInterruptable = true;
			character.SetState (NextState ?? new CharacterStandingStill (character, true), true);
		}

		public void Begin ()
		{
			float feet = character.Y + character.Offset.y;
			float top = ladder.Top.y;
			float bot = ladder.Bot.y;
			bool up = Mathf.Abs (feet - bot) <= Mathf.Abs (feet - top);

			if (!ladder.Interact () || Mathf.Abs (feet - (up ? bot : top)) > reach)
			{
				IsInterruptable = true;
				wasAborted = true;
				character.ResetState ();
				return;
			}

			x = ladder.transform.position.x;
			destinationY = (up ? top : bot) - character.Offset.y;
			character.UseGravity = false;
			character.rigidbody.velocity = Vector3.zero;
			character.CheckFallingState = false;
			character.PlayAnimation ("Escada");
		}

		public void End ()
		{
			if (wasAborted)
				return;
			character.UseGravity = true;
			character.CheckFallingState = true;
		}
	}
}

/*
 * A figure stands waiting for its partner of a group move (climb, swallow, kick, hand). When the
 * partner's state becomes the awaited type, the figure takes the next state it was given; when the
 * partner no longer heads for that move with this figure, it gives up.
 */
using System;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class CharacterStandingToGroup : ICharacterState
	{
		private Character character;
		private Character other;
		private Type awaited;
		private ICharacterState next;
		private float direction;
		private ICharacterState standing;

		public CharacterStandingToGroup (Character c, Character other, Type awaited, ICharacterState next, float direction) {
			this.character = c;
			this.other = other;
			this.awaited = awaited;
			this.next = next;
			this.direction = direction;
			this.standing = new CharacterStandingStill (c, true);
		}

		public bool IsInterruptable { get { return true; } }

		/// <summary>
		/// Whether c still waits for its partner (a turn may be pushed over the wait).
		/// </summary>
		public static bool IsWaiting (Character c)
		{
			return c.CurrentStateType == typeof(CharacterStandingToGroup) || c.StackedStateType == typeof(CharacterStandingToGroup);
		}

		private bool IsPartnerComing ()
		{
			foreach (ICharacterState state in new[] { other.PeekState (), other.PeekStackedState () })
			{
				CharacterWalking walk = state as CharacterWalking;
				CharacterAnimationState move = (walk != null ? walk.NextState : state) as CharacterAnimationState;
				if (move != null && move.GetType () == awaited && move.Partner == character)
					return true;
			}
			return false;
		}

		public void Update ()
		{
			standing.Update ();
			if (!IsPartnerComing ())
				character.ResetState ();
			else if (other.CurrentStateType == awaited)
				character.SetState (next);
		}

		public void Begin ()
		{
			if (!float.IsNaN (direction))
				character.Direction = direction;
			standing.Begin ();
		}

		public void End ()
		{
			standing.End ();
		}
	}
}

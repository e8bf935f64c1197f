/*
 * The climber, next to its target, climbs at ClimbSpeed onto the target's top (the group is
 * goingHeight tall), without gravity. Once up and the target no longer waits, it raises the
 * grouping callback and goes to CharacterDoneGrouping.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core.StateMachine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class CharacterPreparingToGroup : ICharacterState
	{
		private Character character;
		private Character target;
		private float goingHeight;
		private Action onGrouped;
		private Vector3 top;

		public CharacterPreparingToGroup (Character c, Character target, Vector3 position, float goingHeight, Action onGrouped) {
			this.character = c;
			this.target = target;
			this.goingHeight = goingHeight;
			this.onGrouped = onGrouped;
		}

		public bool IsInterruptable { get; private set; }

		public void Update ()
		{
			Vector3 position = character.Position;
			float step = character.ClimbSpeed * Time.deltaTime;
			position.x = Mathf.MoveTowards (position.x, top.x, step);
			position.y = Mathf.MoveTowards (position.y, top.y, step);
			character.Position = position;

			if (position.x != top.x || position.y != top.y || CharacterStandingToGroup.IsWaiting (target))
				return;

			IsInterruptable = true;
			if (onGrouped != null)
				onGrouped ();
			character.SetState (new CharacterDoneGrouping (character), true);
		}

		public void Begin ()
		{
			top = new Vector3 (target.X, target.Y + goingHeight - character.Height, character.Z);
			if (target.X != character.X)
				character.Direction = Mathf.Sign (target.X - character.X);

			character.UseGravity = false;
			character.CheckFallingState = false;
			character.PlayAnimation ("Sobe");
		}

		public void End ()
		{
			character.UseGravity = true;
			character.CheckFallingState = true;
		}
	}
}

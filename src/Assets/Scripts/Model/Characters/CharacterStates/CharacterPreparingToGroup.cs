/*
 * The climber, next to its target, climbs at ClimbSpeed onto the target's top (the group is
 * goingHeight tall), without gravity. Once up and the target no longer waits, it raises the
 * grouping callback and goes to CharacterDoneGrouping.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class CharacterPreparingToGroup : CharacterAnimationState
	{
		private float goingHeight;
		private Action onGrouped;
		private Vector3 top;

		public CharacterPreparingToGroup (Character c, Character target, Vector3 position, float goingHeight, Action onGrouped) : base (c, "Sobe", target) {
			this.goingHeight = goingHeight;
			this.onGrouped = onGrouped;
		}

		protected override bool Ready { get { return character.Position.x == top.x && character.Position.y == top.y; } }

		public override void Update ()
		{
			Vector3 position = character.Position;
			float step = character.ClimbSpeed * Time.deltaTime;
			position.x = Mathf.MoveTowards (position.x, top.x, step);
			position.y = Mathf.MoveTowards (position.y, top.y, step);
			character.Position = position;
			base.Update ();
		}

		public override void Begin ()
		{
			top = new Vector3 (Partner.X, Partner.Y + goingHeight - character.Height, character.Z);
			character.UseGravity = false;
			character.CheckFallingState = false;
			character.rigidbody.velocity = Vector3.zero;
			base.Begin ();
		}

		public override void End ()
		{
			character.UseGravity = true;
			character.CheckFallingState = true;
		}

		protected override void Finish ()
		{
			if (onGrouped != null)
				onGrouped ();
			base.Finish ();
		}
	}
}

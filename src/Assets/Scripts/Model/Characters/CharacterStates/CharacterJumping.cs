/*
 * Flies the figure without gravity along an arc from one point to another (Ini's jump over an
 * edge, Mini launched by a kick), then hands it to the next state or lets it stand.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class CharacterJumping : ICharacterState
	{
		private Character character;
		private Vector3 from;
		private Vector3 to;
		private string animation;
		private ICharacterState next;
		private float time;
		private float duration;
		private float height;

		public CharacterJumping (Character c, Vector3 from, Vector3 to, string animation, ICharacterState next = null) {
			this.character = c;
			this.from = from;
			this.to = to;
			this.animation = animation;
			this.next = next;
			float distance = Mathf.Abs (to.x - from.x);
			this.duration = Mathf.Max (0.3f, distance / (c.Speed * 2));
			this.height = distance * 0.25f;
		}

		public bool IsInterruptable { get; private set; }

		public void Update ()
		{
			time += Time.deltaTime;
			float t = Mathf.Clamp01 (time / duration);
			Vector3 position = from + (to - from) * t;
			position.y += 4 * height * t * (1 - t);
			position.z = character.Z;
			character.Position = position;

			if (t < 1)
				return;

			IsInterruptable = true;
			character.SetState (next ?? new CharacterStandingStill (character, true), true);
		}

		public void Begin ()
		{
			if (to.x != from.x)
				character.Direction = Mathf.Sign (to.x - from.x);
			character.UseGravity = false;
			character.rigidbody.velocity = Vector3.zero;
			character.CheckFallingState = false;
			character.PlayAnimation (animation);
		}

		public void End ()
		{
			character.UseGravity = true;
			character.CheckFallingState = true;
		}
	}
}

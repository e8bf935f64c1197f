/*
 * Ini plays DaMao and pulls Mini up beside it, on its far side from where Mini stood; then CharacterDoneGrouping.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class IniGivingAHand : CharacterAnimationState
	{
		public IniGivingAHand (Character ini, Character mini) : base (ini, "DaMao", mini) {}

		protected override void Finish ()
		{
			float side = Mathf.Sign (character.X - partner.X);
			Vector3 position = partner.Position;
			position.x = character.X + character.Offset.x - partner.Offset.x + side * (character.Width + partner.Width) * 0.5f;
			position.y = character.Y + character.Offset.y - partner.Offset.y;
			partner.Position = position;
			partner.Direction = side;
			base.Finish ();
		}
	}
}

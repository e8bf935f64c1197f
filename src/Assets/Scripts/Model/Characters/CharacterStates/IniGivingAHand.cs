/*
 * Ini plays DaMao and pulls Mini up beside it, on its far side from where Mini stood; then
 * CharacterDoneGrouping.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	public class IniGivingAHand : CharacterAnimationState
	{
		public IniGivingAHand (Character ini, Character mini) : base (ini, "DaMao", mini) {}

		protected override void Finish ()
		{
			float side = Mathf.Sign (character.X - Partner.X);
			Vector3 position = Partner.Position;
			position.x = character.X + character.Offset.x - Partner.Offset.x + side * (character.Width + Partner.Width) * 0.5f;
			position.y = character.Y + character.Offset.y - Partner.Offset.y;
			Partner.Translate (position - Partner.Position);
			Partner.Direction = side;
			base.Finish ();
		}
	}
}

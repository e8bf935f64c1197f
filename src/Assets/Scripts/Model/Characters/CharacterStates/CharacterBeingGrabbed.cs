/*
 * Wraps a CharacterStandingStill and forwards Begin, Update and End to it, so a grabbed figure
 * behaves as if standing. It never reports itself interruptible, and while it is on top,
 * Character's collision and fall handlers skip platform parenting and falling.
 */
using Assets.Scripts.Core.StateMachine;
using IState = Assets.Scripts.Core.StateMachine.IState;
using Assets.Scripts.Core;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;

namespace Assets.Scripts.Model.Characters.CharacterStates
{
	/// <summary>
	/// Estado em que o personagem fica estático na posição do último passo,
	/// mas continua na lista de personagens no update loop.
	/// </summary>
	public class CharacterBeingGrabbed : IState, ICharacterState
	{
		private bool playAnimation;
		private float x;
		private ICharacterState stand;

		public CharacterBeingGrabbed (Character c) {
			stand = new CharacterStandingStill(c, true);
		}

		public bool IsInterruptable { get { return false; } }

		public void Update ()
		{
			stand.Update ();
		}
		
		public void Begin ()
		{
			stand.Begin ();
		}
		
		public void End ()
		{
			stand.End ();
		}
	}
}

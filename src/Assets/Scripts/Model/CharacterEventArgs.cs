/*
 * Arguments of the character events: the figure concerned and, for grouping, the other figure.
 */
using System;

namespace Assets.Scripts.Model
{
	public class CharacterEventArgs : EventArgs
	{
		public CharacterEventArgs(Character character, Character other)
		{
			Character = character;
			Other = other;
		}

		public Character Character { get; private set; }

		public Character Other { get; private set; }
	}
}

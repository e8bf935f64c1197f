/*
 * Where a member of a group stands relative to the group's pivot when it climbs on or gets off,
 * and whether it faces the group's way or the opposite one (the enum's value is the factor).
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Model.Characters
{
	[Serializable]
	public class UngroupInfo
	{
		public enum Dir
		{
			Same = 1,
			Opposite = -1
		}

		public Weights Weight;
		public Vector3 Offset;
		public Dir Direction = Dir.Same;
	}
}

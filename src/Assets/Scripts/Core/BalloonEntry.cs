/*
 * Serializable record that pairs a Weights mask with a localization key string and a float
 * timeout.
 */
namespace Assets.Scripts.Core
{
	using System;

	using Assets.Scripts.Model;

	using UnityEngine;

	[Serializable]
	public class BalloonEntry
	{
		[SerializeField]
		public Weights Target;

		[SerializeField]
		public string LocalizationKey;

		[SerializeField]
		public float Timeout;
	}
}

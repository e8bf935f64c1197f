/*
 * Sine-out ease: sin(p·π/2) rises fast from 0 and flattens as it reaches 1.
 */
using System;

namespace Fentenix.Easing
{
	public sealed class SineOut : Ease
	{
		public static SineOut ease = new SineOut();
		const double _HALF_PI = Math.PI / 2;

		public SineOut() : base(null, null)
		{ }

		public override double getRatio(double p)
		{
			return Math.Sin(p * _HALF_PI);
		}
	}
}

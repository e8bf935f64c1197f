/*
 * Sine-in ease: 1 − cos(p·π/2) starts flat at 0 and reaches 1 at p=1.
 */
using System;

namespace Fentenix.Easing
{
	public sealed class SineIn : Ease
	{
		public static SineIn ease = new SineIn();
		const double _HALF_PI = Math.PI / 2;

		public SineIn() : base(null, null)
		{ }

		public override double getRatio(double p)
		{
			return -Math.Cos(p * _HALF_PI) + 1;
		}
	}
}

/*
 * Elastic-out ease: a sine decaying by 2^(−10p) around 1, its phase _p3 chosen so p=0 gives
 * sin(−π/2)+1 = 0 by default. config builds a new instance.
 */
using System;

namespace Fentenix.Easing
{
	public sealed class ElasticOut : Ease
	{
		public static ElasticOut ease = new ElasticOut();
		const double _2PI = Math.PI * 2;

		public ElasticOut(double amplitude=1, double period=0.3) : base(null, null)
		{
			_p1 = amplitude;
			_p2 = period;
			_p3 = _p2 / _2PI * Math.Asin(1 / _p1);
		}

		public override double getRatio(double p)
		{
			return _p1 * Math.Pow(2, -10 * p) * Math.Sin( (p - _p3) * _2PI / _p2 ) + 1;
		}

		public ElasticOut config(double amplitude = 1, double period = 0.3)
		{
			return new ElasticOut(amplitude, period);
		}
	}
}

/*
 * Bounce-in-out ease: each half is mapped onto 0..1 and run through the bounce-out arcs; the first
 * half is inverted and halved, the second halved and raised by 0.5.
 */
namespace Fentenix.Easing
{
	public sealed class BounceInOut : Ease 
	{
		public static readonly BounceInOut ease = new BounceInOut();
		public BounceInOut() : base(null, null)
		{ }

		public override double getRatio(double p) 
		{
			bool invert = false;
            if(p < 0.5d)
			{
				invert = true;
                p = 1d - (p * 2d);
			}
			else
			{
                p = (p * 2d) - 1d;
			}
			if(p < 1d/2.75d)
			{
				p = 7.5625d * p * p;
			}
			else if(p < 2d/2.75d)
			{
				p = 7.5625d * (p -= 1.5d/2.75d) * p + 0.75d;
			}
			else if(p < 2.5d/2.75d)
			{
				p = 7.5625d * (p -= 2.25d/2.75d) * p + 0.9375d;
			}
			else
			{
				p = 7.5625d * (p -= 2.625d/2.75d) * p + 0.984375d;
			}
			// For example p=0.25 maps to 0.5, the arcs give ≈0.766, and the result is
			// (1−0.766)·0.5 ≈ 0.117.
			return (invert) ? (1d - p) * 0.5d : p * 0.5d + 0.5d;
		}
	}
}

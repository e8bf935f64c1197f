/*
 * Bounce-in ease: progress is reversed and 1 minus the four-arc bounce parabola is returned, arcs
 * splitting at 1/2.75, 2/2.75 and 2.5/2.75, so the bounces come early.
 */
namespace Fentenix.Easing
{
	public sealed class BounceIn : Ease
	{
		public static readonly BounceIn ease = new BounceIn();
		public BounceIn() : base(null, null)
		{ }

		public override double getRatio(double p)
		{
            if((p = 1d - p) < 1d/2.75d)
			{
				return 1d - (7.5625d * p * p);
			}
			else if(p < 2d/2.75d)
			{
				return 1d - (7.5625d * (p -= 1.5d/2.75d) * p + 0.75d);
			}
			else if(p < 2.5d/2.75d)
			{
				return 1d - (7.5625d * (p -= 2.25d/2.75d) * p + 0.9375d);
			}
			return 1d - (7.5625d * (p -= 2.625d/2.75d) * p + 0.984375d);
		}
	}
}

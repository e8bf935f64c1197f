/*
 * Back-out ease computed as 1 minus back-in of the reversed progress, so it overshoots above 1
 * before settling: p=0.5 gives 1 − (−0.088) ≈ 1.088.
 */
using System;

namespace Fentenix.Easing
{
	public sealed class BackOut : Ease
	{
		public static BackOut ease = new BackOut();
        const double _HALF_PI = Math.PI / 2;
        private float overshoot;

        public BackOut(float overshoot = 1.70158f)
        {
            this.overshoot = overshoot;
        }
        
		public override double getRatio(double p)
		{
            p = 1d - p;
            float o = this.overshoot;
            double backIn = (p * p * ((o + 1) * p - o));

            return 1d - backIn;
		}
	}
}

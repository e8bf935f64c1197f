/*
 * Back-in-out ease: progress is doubled, the first half follows back-in and the second half its
 * mirror shifted by 2, each scaled by 0.5; overshoot is enlarged by 1.525.
 */
using System;

namespace Fentenix.Easing
{
    public sealed class BackInOut : Ease 
    {
        public static BackInOut ease = new BackInOut();
        private float overshoot;

        public BackInOut(float overshoot = 1.70158f) : base(null, null)
        {
            this.overshoot = overshoot * 1.525f;
        }

        public override double getRatio(double p) 
        {
            float o = this.overshoot;
            return ((p *= 2) < 1) ? 0.5d * p * p * ((o + 1) * p - o) : 0.5d * ((p -= 2) * p * ((o + 1) * p + o) + 2);
        }

    }
}

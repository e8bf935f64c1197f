/*
 * Back-in ease that dips below zero before rising: with the default overshoot, p=0.5 gives
 * 0.25·(1.35079−1.70158) ≈ −0.088, and p=1 gives 1.
 */
using System;

namespace Fentenix.Easing
{
    public sealed class BackIn : Ease
    {
        public static BackIn ease = new BackIn();
        const double _HALF_PI = Math.PI / 2;
        private float overshoot;

        public BackIn(float overshoot = 1.70158f)
        {
            this.overshoot = overshoot;
        }

        public override double getRatio(double p)
        {
            return p * p * ((this.overshoot + 1) * p - this.overshoot);
        }
    }
}

using System;

namespace Fentenix.Easing
{
    public sealed class BackInOut : Ease 
    {
        public static SineInOut ease = new SineInOut();

        public BackInOut() : base(null, null)
        { }

        public override double getRatio(double p) 
        {
            return -0.5d * (Math.Cos(Math.PI * p) - 1d);
        }

    }
}

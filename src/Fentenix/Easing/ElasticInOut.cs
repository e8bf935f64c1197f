/*
 * Elastic-in-out ease: progress is doubled; the first half is the elastic-in curve times 0.5, the
 * second a sine decaying by 2^(−10(p−1)) around 1, halved. config builds a new instance.
 */
using System;

namespace Fentenix.Easing
{
    public sealed class ElasticInOut : Ease
    {
        public static ElasticInOut ease = new ElasticInOut();
        const double _2PI = Math.PI * 2;

        public ElasticInOut(double amplitude=1, double period=0.3) : base(null, null)
        {
            _p1 = amplitude;
            _p2 = period;
            _p3 = _p2 / _2PI * Math.Asin(1 / _p1);
        }

        public override double getRatio(double p)
        {
            double ratio;
            // At p=0.5 the second branch runs with p=0, giving −1·0.5+1 = 0.5 with the defaults.
            if ((p *= 2) < 1) 
            {
                ratio = -.5 * (_p1 * Math.Pow(2, 10 * (p -= 1)) * Math.Sin( (p - _p3) * _2PI / _p2));
            }
            else 
            {
                ratio = _p1 * Math.Pow(2, -10*(p -= 1)) * Math.Sin( (p-_p3) * _2PI / _p2) * .5 +1;
            }
            return ratio;
        }

        public ElasticInOut config(double amplitude = 1, double period = 0.3)
        {
            return new ElasticInOut(amplitude, period);
        }
    }
}

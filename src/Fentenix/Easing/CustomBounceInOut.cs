/*
 * Configurable bounce-in-out ease with the same mirrored break points and swapped gains as the
 * bounce-in variant. Below 0.5 it reverses progress and returns the negated bounce parabola or
 * 1−a0·p²; from 0.5 it uses raw progress, adding 1 to each parabola or returning a0·p².
 */
namespace Fentenix.Easing
{
    public sealed class CustomBounceInOut : Ease
    {
        public static readonly CustomBounceInOut ease = new CustomBounceInOut(0, 0.15d, 0.3d, 0, 0.026d, 0.1d);
        private readonly double a0,
            g1,
            g2,
            g3,
            p1,
            p2,
            p3;

        public CustomBounceInOut(double p1=0, double p2=0.15, double p3=0.3, 
            double g1=0, double g2=0.026, double g3=0.1) : base(null, null)
        {
            this.p3 = 1-p1; 
            this.p2 = 1-p2; 
            this.p1 = 1-p3;

            this.a0 = 1d / (this.p1*this.p1);
            this.g3 = this.CalculateBounceGain(this.p3, 1, g1); 
            this.g2 = this.CalculateBounceGain(this.p2, this.p3, g2);
            this.g1 = this.CalculateBounceGain(this.p1, this.p2, g3);
        }

        public override double getRatio(double p) 
        {
            // With defaults, p=0.075 reverses to 0.925, inside 0.85..1, and gives 0.026; p=0.925
            // gives (0.075)(−0.075)·4.62+1 ≈ 0.974.
            if(p < 0.5d)
            {
                p = 1d - p;
                if(p > p3)
                {
                    return -((p-p3) * (p-1d) * g3);
                }
                else if(p > p2)
                {
                    return -((p-p2) * (p-p3) * g2);
                }
                else if(p > p1)
                {
                    return -((p-p1) * (p-p2) * g1);
                }
                return 1d - a0 * p*p;
            }
            else if(p > p3)
            {
                return ((p-p3) * (p-1d) * g3) + 1d;
            }
            else if(p > p2)
            {
                return ((p-p2) * (p-p3) * g2) + 1d;
            }
            else if(p > p1)
            {
                return ((p-p1) * (p-p2) * g1) + 1d;
            }
            return a0 * p*p;
        }
        
        /// <summary>
        /// This coefficient makes the parabola through pa and pb reach −gain at their midpoint.
        /// </summary>
        private double CalculateBounceGain(double pa, double pb, double gain) 
        {
            double p = (pa + pb) * .5;
            double d = (p - pa) * (p - pb);
            return -gain / d;
        }
    }
}

/*
 * Configurable bounce-out ease: a rising arc a0·p² up to p1, then parabolic dips that return to 1
 * at each break point, each dip as deep as its gain.
 */
namespace Fentenix.Easing
{
    public sealed class CustomBounceOut : Ease 
    {
        public static readonly CustomBounceOut ease = new CustomBounceOut(0.7, 0.85, 1d, 0.1, 0.026d, 0);
        private readonly double a0,
            g1,
            g2,
            g3,
            p1,
            p2,
            p3;

        public CustomBounceOut(double p1=0.7, double p2=0.85, double p3=1d, 
            double g1=0.100, double g2=.026, double g3=0) : base(null, null)
        {
            this.p1 = p1;
            this.p2 = p2;
            this.p3 = p3;
            
            // a0 = 1/p1², so the arc reaches 1 at p1; the default 0.7 gives ≈2.04.
            this.a0 = 1d / (p1*p1);
            this.g1 = CalculateBounceGain(p1, p2, g1);
            this.g2 = CalculateBounceGain(p2, p3, g2);
            this.g3 = CalculateBounceGain(p3, 1d, g3);
        }

        public override double getRatio(double p) 
        {
            // Segments are tested from the last break down; p=0.775 falls in 0.7..0.85, where
            // g1≈17.78 gives (0.075)(−0.075)·17.78+1 ≈ 0.9.
            if(p > this.p3)
            {
                return ((p-this.p3) * (p-1d) * this.g3) + 1d;
            }
            else if(p > this.p2)
            {
                return ((p-this.p2) * (p-this.p3) * this.g2) + 1d;
            }
            else if(p > this.p1)
            {
                return ((p-this.p1) * (p-this.p2) * this.g1) + 1d;
            }
            return this.a0 * p*p;
        }
        
        private double CalculateBounceGain(double pa, double pb, double gain) 
        {
            double p = (pa + pb) * .5;
            double d = (p - pa) * (p - pb);
            return -gain / d;
        }
    }
}

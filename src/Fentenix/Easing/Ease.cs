/*
 * Base ease mapping progress 0..1 to a ratio. With a delegate, getRatio passes p and the fixed
 * base parameters 0, 1, 1 plus the extra parameters; without one it uses a power curve of exponent
 * power+1, where type 1 gives 1−(1−p)^n, type 2 gives p^n and other types an in-out blend.
 */
using System;
using Fentenix.Core;

namespace Fentenix.Easing
{
	public class Ease
	{
		protected EaseFunc _func;
		protected double[] _extraParams;
		protected double[] _baseParams = new double[]{0, 0, 1,1};
		protected double _p1;
		protected double _p2;
		protected double _p3;
		public int _type;
		public int _power;
		public bool _calcEnd;

		public Ease(EaseFunc func=null, double[] extraParams=null, int type=0, int power=0)
		{
			this._func = func;
			this._extraParams = extraParams;
			this._type = type;
			this._power = power;
		}

		public virtual double getRatio(double p)
		{
			if(this._func != null)
			{
				this._baseParams[0] = p;
				return this._func(this._baseParams[0], this._baseParams[1], this._baseParams[2], this._baseParams[3], this._extraParams);
			}
			else
			{
				// In-out with power 1 at p=0.25: r=0.5, squared to 0.25, returned halved as 0.125.
				double r = (this._type == 1) ? 1 - p : (this._type == 2) ? p : (p < 0.5) ? p * 2 : (1 - p) * 2;
				if(this._power == 1)
				{
					r *= r;
				}
				else if(this._power == 2)
				{
					r *= r * r;
				}
				else if(this._power == 3)
				{
					r *= r * r * r;
				}
				else if(this._power == 4)
				{
					r *= r * r * r * r;
				}
				return (this._type == 1) ? 1 - r : (this._type == 2) ? r : (p < 0.5) ? r / 2 : 1 - (r / 2);
			}
		}

		public static Ease Func (EaseFunc func) 
		{
			return new Ease(func);
		}
	}
}

/*
 * Float arithmetic policy used by tweens: operands go through Convert.ToSingle, and Multiply
 * yields a double because the float is scaled by a double ratio.
 */
using System;

namespace Fentenix.Core
{
    public class SinglePropertyPolicy : IPropertyTypePolicy 
    {

        public Type Type
        {
            get { return typeof(Single); }
        }

        public object Add(object a, object b)
        {
            return Convert.ToSingle(a) + Convert.ToSingle(b);
        }

        public object Multiply(object a, double ratio)
        {
            return Convert.ToSingle(a) * ratio;
        }

        public object Negate(object a)
        {
            return -Convert.ToSingle(a);
        }

    }
}

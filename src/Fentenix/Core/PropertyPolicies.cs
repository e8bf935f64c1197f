/*
 * Arithmetic on boxed numbers, one class per numeric type: Add, Multiply by a double ratio and
 * Negate, with Type naming the type handled. Every operand goes through Convert first, so any
 * convertible value is accepted, and a value outside the type's range throws OverflowException.
 */
using System;

namespace Fentenix.Core
{
    public class DecimalPropertyPolicy : IPropertyTypePolicy
    {
        public Type Type { get { return typeof(decimal); } }
        public object Add(object a, object b)
        {
            return (Convert.ToDecimal(a) + Convert.ToDecimal(b));
        }

        public object Multiply(object a, double ratio)
        {
            // Casting ratio to decimal throws OverflowException for NaN, infinity or values beyond
            // the decimal range.
            return (Convert.ToDecimal(a) * (decimal)ratio);
        }

        public object Negate(object a)
        {
            return -Convert.ToDecimal(a);
        }
    }

    public class DoublePropertyPolicy : IPropertyTypePolicy
    {
        public Type Type { get { return typeof(double); } }
        public object Add(object a, object b)
        {
            return (Convert.ToDouble(a) + Convert.ToDouble(b));
        }

        public object Multiply(object a, double ratio)
        {
            return (Convert.ToDouble(a) * ratio);
        }

        public object Negate(object a)
        {
            return -Convert.ToDouble(a);
        }
    }

    /// <summary>
    /// Int16 operands are promoted, so Add and Negate return a boxed int and Multiply returns a
    /// boxed double, not an Int16.
    /// </summary>
    public class Int16PropertyPolicy : IPropertyTypePolicy
    {
        public Type Type { get { return typeof(Int16); } }

        public object Add(object a, object b)
        {
            // Convert.ToInt16 rounds fractional input to the nearest even integer, so a Multiply
            // result of 2.5 fed back here becomes 2.
            return (Convert.ToInt16(a) + Convert.ToInt16(b));
        }

        public object Multiply(object a, double ratio)
        {
            return (Convert.ToInt16(a) * ratio);
        }

        public object Negate(object a)
        {
            return -Convert.ToInt16(a);
        }
    }

    public class Int32PropertyPolicy : IPropertyTypePolicy
    {
        public Type Type { get { return typeof(Int32); } }

        public object Add(object a, object b)
        {
            // Convert.ToInt32 also rounds to the nearest even integer, so Add(2.5, 1) gives 2 + 1
            // = 3.
            return (Convert.ToInt32(a) + Convert.ToInt32(b));
        }

        public object Multiply(object a, double ratio)
        {
            return (Convert.ToInt32(a) * ratio);
        }

        public object Negate(object a)
        {
            return -Convert.ToInt32(a);
        }
    }
    public class Int64PropertyPolicy : IPropertyTypePolicy
    {
        public Type Type { get { return typeof(Int64); } }

        public object Add(object a, object b)
        {
            return (Convert.ToInt64(a) + Convert.ToInt64(b));
        }

        public object Multiply(object a, double ratio)
        {
            // A long times a double gives a double, so the product comes back as a boxed double.
            return (Convert.ToInt64(a) * ratio);
        }

        public object Negate(object a)
        {
            return -Convert.ToInt64(a);
        }
    }
}

/*
 * Does arithmetic on boxed values of one Type: it adds two values, scales one by a ratio or
 * negates one.
 */
using System;

namespace Fentenix.Core
{
    public interface IPropertyTypePolicy
    {
        Type Type { get; }
        object Add(object a, object b);
        object Multiply(object a, double ratio);
        object Negate(object a);
    }
}

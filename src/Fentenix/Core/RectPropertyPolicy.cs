/*
 * Arithmetic on Rect values for the tween engine, applied field by field to xMin, yMin, width and
 * height, so Add, Negate and Multiply together can express a blend like a + (b − a) · r.
 */
using System;
using UnityEngine;

namespace Fentenix.Core
{
    public class RectPropertyPolicy : IPropertyTypePolicy
    {
        public Type Type
        {
            get { return typeof(Rect); }
        }

        public object Add(object a, object b)
        {
            Rect ra = (Rect)a;
            Rect rb = (Rect)b;

            // Example: (0,0,10,10) + (5,5,2,2) gives (5,5,12,12).
            return new Rect(ra.xMin + rb.xMin, ra.yMin + rb.yMin, ra.width + rb.width, ra.height + rb.height);
        }

        public object Negate(object a)
        {
            Rect ra = (Rect)a;

            return new Rect(-ra.xMin, -ra.yMin, -ra.width, -ra.height);
        }

        public object Multiply(object a, double ratio)
        {
            Rect ra = (Rect)a;

            // ratio is narrowed to float, so a double finer than float precision is rounded.
            return new Rect(ra.xMin * (float)ratio, ra.yMin * (float)ratio, ra.width * (float)ratio, ra.height * (float)ratio);
        }
    }
}

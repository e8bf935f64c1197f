/*
 * Vector2 and Vector3 counterparts of the Rect arithmetic policy, each reporting its Type and
 * delegating Add, Negate and Multiply to Unity's own vector operators.
 */
using System;
using UnityEngine;

namespace Fentenix.Core
{
    public class Vector2PropertyPolicy : IPropertyTypePolicy
    {
        public Type Type
        {
            get { return typeof(Vector2); }
        }

        public object Add(object a, object b)
        {
            return (Vector2)a + (Vector2)b;
        }

        public object Negate(object a)
        {
            return -(Vector2)a;
        }

        public object Multiply(object a, double ratio)
        {
            // The double ratio is cast to float because Unity vectors scale by float, e.g. (4,2) ×
            // 0.5 gives (2,1).
            return (Vector2)a * (float)ratio;
        }
    }

    /// <summary>
    /// Same contract as the Vector2 policy, with z included in every operation.
    /// </summary>
    public class Vector3PropertyPolicy : IPropertyTypePolicy
    {
        public Type Type
        {
            get { return typeof(Vector3); }
        }

        public object Add(object a, object b)
        {
            return (Vector3)a + (Vector3)b;
        }

        public object Negate(object a)
        {
            return -(Vector3)a;
        }

        public object Multiply(object a, double ratio)
        {
            return (Vector3)a * (float)ratio;
        }
    }
    
}

/*
 * Node for one tweened member. _next and _prev let these nodes form a list walkable in both
 * directions, and policy supplies Add, Negate and Multiply for the member's value type.
 */
using System.Reflection;
using Fentenix.Core;
using UnityEngine;

namespace Fentenix
{
    /// <summary>
    /// Represents a particular property within a particular TweenNano
    /// instance.
    /// </summary>

    public class TweenProperty
    {


        public TweenProperty _next;
        public TweenProperty _prev;
        public object t;
        public MemberInfo p;
        public bool f;
        public object s;
        public object c;

        public IPropertyTypePolicy policy;
        public TweenProperty()
        {

        }
    }
}

/*
 * The part of TweenNano that reads the tweened members: for each entry of vars.properties it finds
 * the field or property of that name on the target, and links a TweenProperty with the start value
 * and the change into _firstPT. A member the target lacks, or of a type with no policy, is skipped.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Fentenix.Core;

namespace Fentenix
{
	public partial class TweenNano
	{
		const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		protected void _initProps(object target)
		{
			if(target == null)
			{
				return;
			}
			foreach(KeyValuePair<string, object> prop in this.vars.properties)
			{
				MemberInfo member = null;
				for(Type type = target.GetType(); type != null && member == null; type = type.BaseType)
				{
					member = (MemberInfo)type.GetProperty(prop.Key, MemberFlags) ?? type.GetField(prop.Key, MemberFlags);
				}
				IPropertyTypePolicy policy = (member != null) ? PropertyPolicyCache.GetPolicy(TweenNano.GetType(member)) : null;
				if(policy == null)
				{
					continue;
				}
				object start = TweenNano.GetValue(member, target);
				TweenProperty pt = new TweenProperty() { t = target, p = member, s = start, policy = policy, _next = this._firstPT };
				pt.c = policy.Add(prop.Value, policy.Negate(start));
				if(this._firstPT != null)
				{
					this._firstPT._prev = pt;
				}
				this._firstPT = pt;
			}
		}
	}
}

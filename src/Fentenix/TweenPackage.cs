/*
 * Turns the loose settings object handed to a tween into a typed TweenPackage. Reserved keys such
 * as ease, delay and the callbacks become fields, and every other entry is kept as a property to
 * animate. ParseObject accepts an existing package, an anonymous object or a string-keyed
 * dictionary. MatchesObjectLiteral decides which objects count as anonymous, and AnonymousToDict
 * flattens them by reflection, recursing into nested anonymous values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Fentenix.Core;
using Fentenix.Easing;

namespace Fentenix
{
	/// <summary>
	/// Encapsulates all of the properties and child tweens passed to a tween. Parsing an anonymous object in the form of:
	///	{
	/// 	ease: Ease.EaseIn,
	/// 	delay: 0.0,
	/// 	useFrames: false,
	/// 	overwrite: false,
	/// 	onComplete: MyMethod(),
	/// 	onCompleteParams: MyParams,
	/// 	immediateRender:false,
	/// 	onUpdate: MyOnUpdate(),
	/// 	onUpdateParams: onUpdateParams
	///	}
	/// </summary>

	public class TweenPackage
	{
		public Ease ease;
		public double delay;
		public bool useFrames;
		public bool overwrite;
		public Action<object> onComplete;
		public object onCompleteParams;
		public bool runBackwards;
		public bool? immediateRender;
		public Action<object> onUpdate;
		public object onUpdateParams;
		public TweenPackage startAt;

		/// <summary>
		/// Starts empty, so a package built by default or from unsupported input still has a usable
		/// property set.
		/// </summary>
		public IDictionary<string, object> properties = new Dictionary<string, object>();

		/// <summary>
		/// A null vars throws at GetType. Any input that is not a package, an anonymous object or
		/// an IDictionary&lt;string, object&gt; yields a package with all defaults and no
		/// properties.
		/// </summary>
		public static TweenPackage ParseObject(object vars)
		{
			IDictionary<string, object> varsDict = null;

			// An existing package is returned as the same reference, so parsing it again changes
			// nothing.
			if (vars is TweenPackage)
			{
				return vars as TweenPackage;
			}

			if (MatchesObjectLiteral(vars.GetType()))
				varsDict = AnonymousToDict(vars);
			else if (vars is IDictionary<string, object>)
				varsDict = new Dictionary<string, object>(vars as IDictionary<string, object>);
			else
            {
                return new TweenPackage();
            }

			var package = new TweenPackage();

			package.ease = varsDict.GetIfContains("ease", null) as Ease;
			package.delay = Convert.ToDouble(varsDict.GetIfContains("delay", 0.0));
			package.useFrames = (bool)varsDict.GetIfContains("useFrames", false);
			package.overwrite = (bool)varsDict.GetIfContains("overwrite", false);
			package.onComplete = varsDict.GetIfContains("onComplete", null) as Action<object>;
			package.onCompleteParams = varsDict.GetIfContains("onCompleteParams", null);
			package.immediateRender = varsDict.GetIfContains("immediateRender", null) as bool?;
			package.onUpdate = varsDict.GetIfContains("onUpdate", null) as Action<object>;
			package.onUpdateParams = varsDict.GetIfContains("onUpdateParams", null);


			object startAtObj = varsDict.GetIfContains("startAt", null);

			if(startAtObj != null)
            {
				package.startAt = ParseObject(startAtObj);
            }

			varsDict.RemoveRange("ease", "delay", "useFrames", "overwrite", "onComplete", "onCompleteParams", "immediateRender", "onUpdate", "onUpdateParams", "startAt");

			package.properties = varsDict;
			return package;

		}
		
		static IDictionary<string, object> AnonymousToDict(object values)
		{
			if (values == null)
				return null;

			var dict = new Dictionary<string, object>();

			foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(values))
			{
				var obj = pd.GetValue(values);

				if (obj != null && MatchesObjectLiteral(obj.GetType()))
				{
					dict.Add(pd.Name, AnonymousToDict(obj));
				}
				else
				{
					dict.Add(pd.Name, obj);
                }
				
				
			}

			return dict;
		}

		static bool MatchesObjectLiteral(Type type)
		{
			if (type == null) throw new ArgumentNullException("type");

			// Anonymous type comparisons in C# don't work like they
			// do in VB, because the C# implementation of anonymous
			// types is internal. The technique is therefore to base
			// the comparison off of a unique name of a class.

			if (type.IsDefined(typeof(CompilerGeneratedAttribute), false) && type.IsGenericType)
				if (type.Name.Contains("AnonymousType") || type.Name.Contains("AnonType"))
					if (type.Name.StartsWith("<>") || type.Name.StartsWith("VB$"))
						return
							  type.Attributes.HasFlag(
							  System.Reflection.TypeAttributes.NotPublic);

			return false;
		}
		
	}
}

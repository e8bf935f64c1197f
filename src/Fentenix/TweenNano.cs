/*
 * Animates members of one target, or of each element of a list target, by writing start + change ×
 * ratio through per-type policies. Tweens sit in a static doubly linked list. The first
 * construction subscribes _updateRoot to the default ticker, and on each tick it advances every
 * tween's clock, renders those past their start, then raises the static Tick. Rendering
 * initialises on first use, and reaching the duration unlinks the tween before onComplete.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Fentenix.Easing;
using Fentenix.Core;

namespace Fentenix
{
	public partial class TweenNano
	{
		public delegate double EaseRatioFunc(double time);

		public static Fentenix.Core.Ticker defaultTicker = null;
		public static bool _isInitialized;
		/// <summary>
		/// Fallback when vars has no ease; with Ease passing s=0, c=1, d=1 it is −t(t−2), so t=0.5
		/// gives 0.75.
		/// </summary>
		public static Fentenix.Easing.EaseFunc defaultEase = 
            (double t, double s, double c, double d, double[] e) => -1 * (t/=d) * (t - 2);
		public static event TickEventHandler Tick;

		protected static object _tickEvent;
		/// <summary>
		/// Ends of the live-tween list, linked by _next and _prev; constructors append at _last.
		/// </summary>
		protected static TweenNano _first;
		protected static TweenNano _last;
		protected double _time;
		protected uint _frame;
		protected Ease _ease;
		protected EaseRatioFunc _rawEase;
		protected bool _initted;
		protected TweenProperty _firstPT;
		object lockObj = new object();

		public Ticker ticker;
		public double _duration;
		public TweenPackage vars;
		public double _startTime;
		public object target;
		public TweenNano _next;
		public TweenNano _prev;
		public bool _gc;
		public bool  _useFrames;
		public IList<object> _targets;
		public double ratio;
		
		public TweenNano(object target, double duration, object vars, Ticker customTicker=null) 
		{
			lock(this.lockObj)
			{
				// Only the first tween hooks _updateRoot onto the default ticker; tweens with a
				// custom ticker read its Ticks but are still driven by the default ticker's ticks.
				if(!TweenNano._isInitialized) 
				{
                    if(TweenNano.defaultTicker == null)
                    {
                        TweenNano.defaultTicker = new NetTicker();
                    }
					TweenNano.defaultTicker.Tick += new TickEventHandler(TweenNano._updateRoot);
					TweenNano._isInitialized = true;
				}
				this.ticker = (customTicker != null) ? customTicker : TweenNano.defaultTicker;
				this._time = this.ticker.Ticks;
				this._frame = 0;
			}
			this.vars = TweenPackage.ParseObject(vars);
			this._duration = duration;
			this.target = target;
			// ToList copies a list target, so kill can remove elements without touching the
			// caller's list.
			if(this.target is IList)
			{
				this._targets = (this.target as IEnumerable).OfType<object>().ToList();
			}
			this._ease = this.vars.ease ?? Ease.Func(TweenNano.defaultEase);
			this._rawEase = new EaseRatioFunc(this._ease.getRatio);
			this._useFrames = this.vars.useFrames;
			// delay is added in the units of the chosen clock, frames or ticker ticks.
			this._startTime = ((this._useFrames) ? this._frame : this._time) + this.vars.delay;
			// This runs before the tween is linked, so it cannot kill itself.
			if(this.vars.overwrite)
			{
				TweenNano.killTweensOf(this.target);
			}
			this._prev = TweenNano._last;
			if(TweenNano._last != null)
			{
				TweenNano._last._next = this;
			}
			else 
			{
				TweenNano._first = this;
			}
			TweenNano._last = this;
			// immediateRender true, or unset with no duration and no delay, renders time 0 now; a
			// zero-length tween thus finishes and completes inside the constructor.
			if(this.vars.immediateRender == true 
				|| (duration == 0 && this.vars.delay == 0 && this.vars.immediateRender != false))
			{
				this._render(0);
			}
		}

		/// <summary>
		/// Called by the first render. startAt is applied by an instant zero-duration tween before
		/// starting values are read.
		/// </summary>
		public void _init() 
		{
			if(this.vars.startAt != null) 
			{
				this.vars.startAt.immediateRender = true;
				TweenNano.to(this.target, 0, this.vars.startAt);
			}
			if(this._targets != null)
			{
				int i = this._targets.Count;
				while(--i > -1)
				{
					this._initProps(this._targets[i]);
				}
			}
			else 
			{
				this._initProps(this.target);
			}
			// Swaps ends: s=2, c=3 becomes s=5, c=−3, so the member moves from s+c back to s.
			if(this.vars.runBackwards)
			{
				TweenProperty pt = this._firstPT;
				while(pt != null)
				{
					pt.s = pt.policy.Add(pt.s, pt.c);	// s + c
					pt.c = pt.policy.Negate(pt.c);
					pt = pt._next;
				}
			}
			this._initted = true;
		}
		
		/// <summary>
		/// A property or field is read by reflection; other member kinds give null.
		/// </summary>
		protected static object GetValue(MemberInfo member, object target)
		{
			if(member is PropertyInfo)
			{
				PropertyInfo p = member as PropertyInfo;
				return p.GetValue(target, null);
			}
			else if(member is FieldInfo)
			{
				FieldInfo f = member as FieldInfo;
				return f.GetValue(target);
			}
			return null;
		}

		protected static Type GetType(MemberInfo member)
		{
			if(member is PropertyInfo)
			{
				PropertyInfo p = member as PropertyInfo;
				return p.PropertyType;
			}
			else if(member is FieldInfo)
			{
				FieldInfo f = member as FieldInfo;
				return f.FieldType;
			}
			return null;
		}

		/// <summary>
		/// Skips null targets and Transforms that compare equal to null, as destroyed Unity objects
		/// do; other member kinds are ignored.
		/// </summary>
		protected static void SetValue(MemberInfo member, object target, object value)
		{
			if(target == null)
			{
				return;
			}
			if(target is Transform && (target as Transform) == null)
			{
				return;
			}
			if(member is PropertyInfo)
			{
				PropertyInfo p = member as PropertyInfo;
				p.SetValue(target, value, null);
			}
			else if(member is FieldInfo)
			{
				FieldInfo f = member as FieldInfo;
				f.SetValue(target, value);
			}
		}

		public void _render(double time) 
		{
			if(!this._initted) 
			{
				this._init();
			}
			// Clamps time; end ratios come from the ease only when _calcEnd is set, otherwise they
			// are exactly 1 and 0.
			if(time >= this._duration)
			{
				time = this._duration;
				this.ratio = (this._ease._calcEnd) ? this._ease.getRatio(1) : 1;
			}
			else if(time <= 0)
			{
				this.ratio = (this._ease._calcEnd) ? this._ease.getRatio(0) : 0;
			}
			else
			{
				this.ratio = this._ease.getRatio(time / this._duration);
			}
			TweenProperty pt = this._firstPT;
			while(pt != null)
			{
				// For example s=2, c=3 and ratio 0.5 give 3.5.
				object v = pt.policy.Add(pt.policy.Multiply(pt.c, this.ratio), pt.s);
				TweenNano.SetValue(pt.p, pt.t, v);
				pt = pt._next;
			}
			if(this.vars.onUpdate != null)
			{
				this.vars.onUpdate(this.vars.onUpdateParams);
			}
			// This holds once time was clamped; the tween is unlinked before onComplete runs.
			if(time == this._duration)
			{
				this.kill();
				if(this.vars.onComplete != null) 
				{
					this.vars.onComplete(this.vars.onCompleteParams);
				}
			}
		}

		/// <summary>
		/// With no argument it kills every target (a copy of _targets) or the single target; a list
		/// argument is killed element by element.
		/// </summary>
		public void kill(object target=null)
		{
			TweenProperty pt = this._firstPT;
			target = target ?? ((this._targets != null) ? 
				this._targets.ToList<object>() : 
				this.target
			);
			if(target is IList)
			{
				foreach(object t in (target as IEnumerable))
				{
					this.kill(t);
				}
				return;
			}
			// Multi-target case: drops the target and unlinks its property entries, leaving the
			// other targets animating.
			if(this._targets != null)
			{
				this._targets.Remove(target);
				while(pt != null)
				{
					if(pt.t == target)
					{
						if(pt._next != null)
						{
							pt._next._prev = pt._prev;
						}
						if(pt._prev != null)
						{
							pt._prev._next = pt._next;
						}
						else 
						{
							this._firstPT = pt._next;
						}
					}
					pt = pt._next;
				}
			}
			// The tween leaves the global list only when no target remains; a single-target tween
			// leaves on any call.
			if(this._targets == null || this._targets.Count == 0)
			{
				this._gc = true;
				// Remove from timeline
				if(this._prev != null) 
				{
					this._prev._next = this._next;
				}
				else if(this == TweenNano._first) 
				{
					TweenNano._first = this._next;
				}
				if(this._next != null) 
				{
					this._next._prev = this._prev;
				}
				else if(this == TweenNano._last) 
				{
					TweenNano._last = this._prev;
				}
				this._next = this._prev = null;
			}
		}
		
		public static TweenNano to(object target, double duration, object vars)
		{
			return new TweenNano(target, duration, vars);
		}
		
		/// <summary>
		/// Sets runBackwards so _init swaps start and change; immediateRender defaults to true so
		/// the swapped start shows at once.
		/// </summary>
		public static TweenNano from(object target, double duration, object rawVars)
		{
			TweenPackage vars = TweenPackage.ParseObject(rawVars);
			vars.runBackwards = true;
			if(vars.immediateRender == null)
			{
				vars.immediateRender = true;
			}
			return new TweenNano(target, duration, vars, null);
		}
		
		/// <summary>
		/// Zero-duration tween targeting the callback, so killTweensOf with the same callback
		/// instance cancels it; its first render after the delay completes it.
		/// </summary>
		public static TweenNano delayedCall(double delay, Action<object> callback, object param=null, bool useFrames=false)
		{
			TweenPackage vars = new TweenPackage()
			{
				delay = delay,
				onComplete = callback,
				onCompleteParams = param,
				useFrames = useFrames
			};
			return new TweenNano(callback, 0, vars, null);
		}

		/// <summary>
		/// Every tween's frame count rises each tick from construction, so frame delays count
		/// ticks; nextTween is saved because _render may kill the tween and clear _next.
		/// </summary>
		public static void _updateRoot(double time) 
		{
    		TweenNano tween = TweenNano._first;
    		while(tween != null) 
    		{
				tween._frame++;
				tween._time = tween.ticker.Ticks;
				TweenNano nextTween = tween._next;
				double t = (tween._useFrames ? tween._frame : tween._time);
    			if(t >= tween._startTime && !tween._gc) 
    			{
    				tween._render(t - tween._startTime);
    			}
    			tween = nextTween;
    		}  
			TweenNano.OnTick(time);
		}
		
		protected static void OnTick(double time)
		{
			if(Tick != null)
			{
				Tick(time);
			}
		}

    	/// <summary>
    	/// Compares by reference: a tween on this object dies whole, while a multi-target tween
    	/// only drops it; next is read before kill clears the links.
    	/// </summary>
    	public static void killTweensOf(object target) 
    	{
    		TweenNano tween = TweenNano._first;
    		while(tween != null) 
    		{
				TweenNano next = tween._next;
				if(tween.target == target)
    			{
    				tween.kill();
    			}
				else if(tween._targets != null)
				{
					tween.kill(target);
				}
    			tween = next;
    		}
    	}
	}
}

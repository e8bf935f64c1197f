/*
 * Linear ease: type 1 with power 0 reduces the base curve to 1−(1−p) = p, and every alias is the
 * same instance.
 */
namespace Fentenix.Easing
{
	public sealed class Linear : Ease 
	{
		public static readonly Linear easeNone = new Linear();
		public static readonly Linear ease = easeNone;
		public static readonly Linear easeIn = easeNone;
		public static readonly Linear easeOut = easeNone;
		public static readonly Linear easeInOut = easeNone;

		public Linear() : base(null, null, 1)
		{ }
	}
}

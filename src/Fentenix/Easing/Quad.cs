/*
 * Quadratic eases: power 1 squares progress, and types 2, 1 and 3 pick in, out and in-out.
 */
namespace Fentenix.Easing
{
	public sealed class Quad
	{
		public static Ease easeIn = new Ease(null, null, 2, 1);
		public static Ease easeOut = new Ease(null, null, 1, 1);
		public static Ease easeInOut = new Ease(null, null, 3, 1);
	}
}

/*
 * Shared instances of the three bounce eases, one per direction.
 */
namespace Fentenix.Easing
{
	public sealed class Bounce
	{
		public static readonly BounceOut easeOut = new BounceOut();
		public static readonly BounceIn easeIn = new BounceIn();
		public static readonly BounceInOut easeInOut = new BounceInOut();
	}
}

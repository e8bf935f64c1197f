/*
 * Shared instances of the three sine eases, one per direction.
 */
namespace Fentenix.Easing
{
	public sealed class Sine
	{
		public static SineOut easeOut = new SineOut();
		public static SineIn easeIn = new SineIn();
		public static SineInOut easeInOut = new SineInOut();
	}
}

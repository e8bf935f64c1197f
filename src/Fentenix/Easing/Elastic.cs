/*
 * Shared instances of the three elastic eases with default amplitude and period.
 */
namespace Fentenix.Easing 
{
	public sealed class Elastic
	{
		public static ElasticOut easeOut = new ElasticOut();
		public static ElasticIn easeIn = new ElasticIn();
		public static ElasticInOut  easeInOut = new ElasticInOut();
	}
}

// Stands in for RestSharp's reflection cache types, only as named by src/RestSharp/Reflection/ReflectionDelegates.cs.
namespace RestSharp.Reflection
{
	public class SafeDictionary<TKey, TValue> { }

	public class CacheResolver
	{
		public class MemberMap { }
	}
}

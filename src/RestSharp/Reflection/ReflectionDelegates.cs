/*
 * Delegates that get or set a member value on a source object, and that load a type's member maps.
 */
using System;

namespace RestSharp.Reflection
{
    public delegate object GetHandler(object source);

    public delegate void SetHandler(object source, object value);

    public delegate void MemberMapLoader(Type type, SafeDictionary<string, CacheResolver.MemberMap> memberMaps);
}

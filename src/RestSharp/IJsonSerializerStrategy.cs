/*
 * SerializeNonPrimitiveObject reports success and hands back the converted value through out;
 * DeserializeObject converts a value to the given Type.
 */
using System;

namespace RestSharp
{
    public interface IJsonSerializerStrategy
    {
        bool SerializeNonPrimitiveObject(object input, out object output);
        object DeserializeObject(object value, Type type);
    }
}

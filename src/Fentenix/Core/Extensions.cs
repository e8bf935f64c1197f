/*
 * Dictionary helpers: a lookup with a fallback value and a removal of many keys.
 */
using System.Collections.Generic;

namespace Fentenix.Core
{
    public static class Extensions
    {
        public static U GetIfContains<T, U>(this IDictionary<T, U> dict, T key, U defaultValue = default)
        {
            // Returns defaultValue instead of throwing when the key is absent.
            return (dict.ContainsKey(key) ? dict[key] : defaultValue);
        }

        public static void RemoveRange<T, U>(this IDictionary<T, U> dict, params T[] keys)
        {
            foreach (T key in keys) {
                // Absent or repeated keys are ignored, since Remove just returns false for them.
                dict.Remove(key);
            }
        }
    }
}

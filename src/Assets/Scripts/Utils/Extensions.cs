/*
 * Helpers on transforms and lists: children whose names match a pattern, a descendant found by
 * name at any depth, and an in-place shuffle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class Extensions
    {
        // Every descendant, depth first, whose name matches the pattern.
        public static Transform[] FindChildren(this Transform parent, Regex pattern)
        {
            return Descendants(parent).Where(t => pattern.IsMatch(t.name)).ToArray();
        }

        public static Transform FindChildRecursive(this Transform parent, string name)
        {
            return Descendants(parent).FirstOrDefault(t => t.name == name);
        }

        private static IEnumerable<Transform> Descendants(Transform parent)
        {
            foreach (Transform child in parent)
            {
                yield return child;
                foreach (var grandChild in Descendants(child))
                    yield return grandChild;
            }
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}

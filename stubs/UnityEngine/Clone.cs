// Stand-in for the Unity engine's Object.Instantiate: copies a hierarchy, its components and their fields.
#pragma warning disable SYSLIB0050 // the serializable flags are read only to copy fields as the engine does
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, typeof(Object), map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var pairs = new List<(GameObject from, GameObject to)>();
            void Make(GameObject g)
            {
                var c = new GameObject(g.name, false) { tag = g.tag, layer = g.layer, selfActive = g.selfActive };
                map[g] = c;
                pairs.Add((g, c));
                foreach (var k in g.comps)
                {
                    var kc = (Component)Activator.CreateInstance(k.GetType(), true);
                    map[k] = kc;
                    c.Attach(kc);
                }
                foreach (var t in g.transform.kids) Make(t.gameObject);
            }
            Make(src);
            foreach (var (from, to) in pairs)
                for (int i = 0; i < from.comps.Count; i++) CopyFields(from.comps[i], to.comps[i], typeof(Component), map);
            var root = (GameObject)map[src];
            root.name = src.name + "(Clone)";
            Transform rt = root.transform;
            rt.par = null;
            rt.lp = src.transform.position;
            rt.lr = src.transform.rotation;
            if (!EngineHost.loading && root.activeInHierarchy && !root.prefab)
                foreach (var (_, to) in pairs)
                    foreach (var c in to.comps.ToList())
                        if (c && !c.awoken && to.activeInHierarchy) EngineHost.Wake(c);
            return (Object)map[original];
        }

        // Copies the fields declared below 'stop'. Engine objects inside the copy are pointed at their copies;
        // arrays, lists and serializable classes are copied; a private field keeps its freshly built value
        // when that is a non-null object of another kind.
        static void CopyFields(object from, object to, Type stop, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    var v = f.GetValue(from);
                    bool shown = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    // Unlike Unity, which leaves a private field without SerializeField at its
                    // initial value, this copies it, except when it holds an object that is
                    // neither an engine object, string, array nor list and the fresh copy already
                    // has a non-null value there.
                    if (!shown && v != null && !(v is Object) && !(v is string) && !v.GetType().IsValueType && f.GetValue(to) != null
                        && !v.GetType().IsArray && !IsList(v.GetType())) continue;
                    f.SetValue(to, Copy(v, map));
                }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Object) return v;
            var type = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (IsList(type))
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(Copy(e, map));
                return nl;
            }
            if ((type.Attributes & TypeAttributes.Serializable) != 0 && type.Assembly != typeof(object).Assembly && !type.IsSubclassOf(typeof(Delegate)))
            {
                var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                map[v] = n;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields)) f.SetValue(n, Copy(f.GetValue(v), map));
                return n;
            }
            // A class that Unity does not serialize, such as a Dictionary in a public field, ends
            // up shared with the original here, whereas Unity would leave the copy's own initial
            // value.
            return v;
        }
    }
}

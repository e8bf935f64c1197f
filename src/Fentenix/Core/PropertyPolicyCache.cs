/*
 * Maps a value type to the IPropertyTypePolicy that does arithmetic on it. The first GetPolicy
 * call scans every loaded assembly for concrete implementing classes, creates one instance of each
 * and keys it by its Type property; later calls only look up the static dictionary.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace Fentenix.Core
{
    public class PropertyPolicyCache
    {
        private static IDictionary<Type, IPropertyTypePolicy> cache;
public PropertyPolicyCache () {
		}
		public static IPropertyTypePolicy GetPolicy (Type type) {
			if(cache == null) {
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                IEnumerable<Type> policyTypes = 
					from a in assemblies
					from t in a.GetTypes()
					where typeof(IPropertyTypePolicy).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract
					select t;
				cache = new Dictionary<Type, IPropertyTypePolicy>();
				foreach(Type t in policyTypes) {
					IPropertyTypePolicy policy = (Activator.CreateInstance(t) as IPropertyTypePolicy);
					if(policy == null) {
						return null;
					}
					// Dictionary.Add throws if two policies report the same Type.
					cache.Add(policy.Type, policy);
				}
			}
			return cache.GetIfContains(type, null);
		}
	}
}

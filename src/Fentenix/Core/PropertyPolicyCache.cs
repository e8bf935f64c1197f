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
					from a in assemblies.SelectMany((Assembly a) => a.GetTypes(), (Assembly a, Type t) => new { a, t })
					where typeof(IPropertyTypePolicy).IsAssignableFrom(a.t) && a.t.IsClass && !a.t.IsAbstract
					select a.t;
				cache = new Dictionary<Type, IPropertyTypePolicy>();
				foreach(Type t in policyTypes) {
					IPropertyTypePolicy policy = (Activator.CreateInstance(t) as IPropertyTypePolicy);
					if(policy == null) {
						return null;
					}
					cache.Add(policy.Type, policy);
				}
			}
			return cache.GetIfContains(type, null);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Helpers
{
    public static class Class
    {
        /// <summary>
        /// The concrete classes that derive from or implement the given type, for the inspector's type pickers.
        /// </summary>
        public static IEnumerable<Type> GetDerivedClass<T>() => GetDerivedClass(typeof(T));

        public static IEnumerable<Type> GetDerivedClass(Type baseType)
        {
            return baseType.Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && baseType.IsAssignableFrom(t));
        }
    }
}

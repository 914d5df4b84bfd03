/*
 * Caches reflection lookups, each cache behind its own lock. ResolveInterfaces maps a type to the
 * type followed by its interfaces; ResolveType maps a name to a Type, trying full names in loaded
 * assemblies, then simple names ignoring case. A missing entry is computed and stored inside the
 * lock, so repeat calls return the stored result.
 */
namespace SYNETOR.Online2 {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lanlavel.Base;

    public static class TypeResolver {
        private static object _typeLock = new object();
        private static Dictionary<string, Type> typeCache =
            new Dictionary<string, Type>();
        private static object _interfaceLock = new object();
        private static Dictionary<Type, Type[]> interfaceCache =
            new Dictionary<Type, Type[]>();

        public static Type[] ResolveInterfaces(Type type) {
            Type[] resolved;

            using (new Lock(_interfaceLock, false)) {
                if (!interfaceCache.TryGetValue(type, out resolved)) {
                    // The type comes first, so a class implementing IGame yields that class then
                    // IGame; every caller receives the same cached array instance.
                    interfaceCache[type] = resolved =
                        new Type[] { type }.Concat(type.GetInterfaces()).ToArray();
                }

                return resolved;
            }
        }

        public static Type ResolveType(string typeName) {
            Type type;

            using (new Lock(_typeLock, false)) {
                // Assembly.GetType needs a namespace-qualified name, so a bare name like ITable
                // falls through to the second search.
                if (!typeCache.TryGetValue(typeName, out type)) {
                    // Try to resolve the type from loaded assemblies.
                    type = AppDomain.CurrentDomain.GetAssemblies()
                        .Select(assem => assem.GetType(typeName))
                        .Where(t => t != null)
                        .FirstOrDefault();

                    if (type == null) {
                        // Try to resolve the type irrespective of namespace.
                        type = AppDomain
                            .CurrentDomain
                            .GetAssemblies()
                            .SelectMany(assem => assem.GetTypes())
                            .Where(t => t != null)
                            .Where(t => string.Equals(
                                t.Name,
                                typeName,
                                StringComparison.InvariantCultureIgnoreCase))
                            .FirstOrDefault();
                    }

                    // A null result is cached too, so a name that matched nothing is never
                    // searched again.
                    typeCache[typeName] = type;
                }
            }

            return type;
        }
    }
}

// Stand-in for GameDevWare.Serialization: finds the types named in serialized type information among the loaded assemblies.
using System;
using System.Linq;
using System.Reflection;

namespace GameDevWare.Serialization
{
    internal static class TypeNameResolver
    {
        public static Type Resolve(string assemblyQualifiedName)
        {
            var type = Type.GetType(assemblyQualifiedName, FindAssembly, FindType, false);
            if (type == null)
                throw new TypeLoadException("Cannot find type '" + assemblyQualifiedName + "' in the loaded assemblies.");
            return type;
        }

        private static Assembly FindAssembly(AssemblyName name)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name);
            if (loaded != null)
                return loaded;
            try
            {
                return Assembly.Load(name);
            }
            catch (Exception)
            {
                // An assembly that cannot be loaded still lets FindType search every loaded one.
                return typeof(object).Assembly;
            }
        }

        private static Type FindType(Assembly assembly, string typeName, bool ignoreCase)
        {
            var type = assembly != null ? assembly.GetType(typeName, false, ignoreCase) : Type.GetType(typeName, false, ignoreCase);
            if (type != null)
                return type;
            foreach (var candidate in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = candidate.GetType(typeName, false, ignoreCase);
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}

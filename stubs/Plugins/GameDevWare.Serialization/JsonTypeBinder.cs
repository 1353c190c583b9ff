// Stand-in for GameDevWare.Serialization: resolves JSON type information across the loaded assemblies.
using System;
using Newtonsoft.Json.Serialization;

namespace GameDevWare.Serialization
{
    internal sealed class JsonTypeBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return TypeNameResolver.Resolve(assemblyName == null ? typeName : typeName + ", " + assemblyName);
        }
    }
}

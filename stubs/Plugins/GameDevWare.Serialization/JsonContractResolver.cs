// Stand-in for GameDevWare.Serialization: public properties are read back through their non-public setters too.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GameDevWare.Serialization
{
    internal sealed class JsonContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            var propertyInfo = member as PropertyInfo;
            if (!property.Writable && propertyInfo != null && propertyInfo.GetSetMethod(true) != null)
                property.Writable = true;
            return property;
        }
    }
}

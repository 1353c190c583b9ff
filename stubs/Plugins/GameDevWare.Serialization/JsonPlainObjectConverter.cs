// Stand-in for GameDevWare.Serialization: reads object-typed JSON values as the typed object named by "$type",
// or else as plain values (string, long, double, bool, List<object>, Dictionary<string, object>).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameDevWare.Serialization
{
    internal sealed class JsonPlainObjectConverter : JsonConverter
    {
        private readonly bool typeInformation;

        public JsonPlainObjectConverter(bool typeInformation)
        {
            this.typeInformation = typeInformation;
        }

        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var obj = JObject.Load(reader);
                    var typeName = obj.Property("$type");
                    if (this.typeInformation && typeName != null && typeName.Value.Type == JTokenType.String)
                    {
                        var type = TypeNameResolver.Resolve((string)typeName.Value);
                        using (var objectReader = obj.CreateReader())
                            return serializer.Deserialize(objectReader, type);
                    }
                    obj.Remove("$type");
                    using (var objectReader = obj.CreateReader())
                        return serializer.Deserialize<Dictionary<string, object>>(objectReader);
                case JsonToken.StartArray:
                    return serializer.Deserialize<List<object>>(reader);
                default:
                    return reader.Value;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}

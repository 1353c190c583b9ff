// Stand-in for GameDevWare.Serialization.Json (JSON serializer), handing on to Newtonsoft.Json.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace GameDevWare.Serialization
{
    public static class Json
    {
        private static readonly JsonSerializer Typed = CreateSerializer(true);
        private static readonly JsonSerializer Untyped = CreateSerializer(false);

        public static T Deserialize<T>(string json)
        {
            return (T)Deserialize(typeof(T), new StringReader(json), SerializationOptions.None);
        }

        public static object Deserialize(Type objectType, Stream stream, SerializationOptions options = SerializationOptions.None)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
                return Deserialize(objectType, reader, options);
        }

        public static string SerializeToString(object value, SerializationOptions options = SerializationOptions.None)
        {
            var writer = new StringWriter();
            GetSerializer(options).Serialize(writer, value);
            return writer.ToString();
        }

        private static object Deserialize(Type objectType, TextReader textReader, SerializationOptions options)
        {
            if (objectType == null) throw new ArgumentNullException("objectType");

            using (var reader = new JsonTextReader(textReader))
                return GetSerializer(options).Deserialize(reader, objectType);
        }

        private static JsonSerializer GetSerializer(SerializationOptions options)
        {
            return (options & SerializationOptions.SuppressTypeInformation) != 0 ? Untyped : Typed;
        }

        private static JsonSerializer CreateSerializer(bool typeInformation)
        {
            var serializer = new JsonSerializer
            {
                TypeNameHandling = typeInformation ? TypeNameHandling.Auto : TypeNameHandling.None,
                SerializationBinder = new JsonTypeBinder(),
                ContractResolver = new JsonContractResolver(),
                DateParseHandling = DateParseHandling.None
            };
            serializer.Converters.Add(new JsonPlainObjectConverter(typeInformation));
            return serializer;
        }
    }
}

// Stand-in for GameDevWare.Serialization.MsgPack (MessagePack serializer), handing on to the MessagePack package:
// plain public fields and properties by name; the value itself and members whose declared type does not fix the
// runtime type carry type information unless it is suppressed. One value is read per call, so a seekable stream
// is left just after it.
using System;
using System.IO;
using MessagePack;
using MessagePack.Resolvers;

namespace GameDevWare.Serialization
{
    public static class MsgPack
    {
        private static readonly MessagePackSerializerOptions Typed = new MsgPackTypedOptions(MessagePackSerializerOptions.Standard.WithResolver(MsgPackTypedResolver.Instance));
        private static readonly MessagePackSerializerOptions Untyped = MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance);

        public static void Serialize(object value, Stream stream, SerializationOptions options = SerializationOptions.None)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            if (IsTyped(options))
                MessagePackSerializer.Serialize(typeof(object), stream, value, Typed);
            else
                MessagePackSerializer.Serialize(value == null ? typeof(object) : value.GetType(), stream, value, Untyped);
        }

        public static T Deserialize<T>(Stream stream)
        {
            return (T)Deserialize(typeof(T), stream, SerializationOptions.None);
        }

        public static object Deserialize(Type objectType, Stream stream, SerializationOptions options = SerializationOptions.None)
        {
            if (objectType == null) throw new ArgumentNullException("objectType");
            if (stream == null) throw new ArgumentNullException("stream");

            var start = stream.CanSeek ? stream.Position : 0;
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            var reader = new MessagePackReader(new ReadOnlyMemory<byte>(buffer.GetBuffer(), 0, (int)buffer.Length));

            object value;
            if (IsTyped(options))
                value = MessagePackSerializer.Deserialize(MsgPackPolymorphicFormatter<object>.HasTypeInformation(reader) ? typeof(object) : objectType, ref reader, Typed);
            else
                value = MessagePackSerializer.Deserialize(objectType, ref reader, Untyped);

            if (stream.CanSeek)
                stream.Position = start + reader.Consumed;
            return value;
        }

        private static bool IsTyped(SerializationOptions options)
        {
            return (options & SerializationOptions.SuppressTypeInformation) == 0;
        }
    }
}

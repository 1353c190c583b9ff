// Stand-in for GameDevWare.Serialization: writes a value of a derived type with its type name, a value of the
// declared type plainly, and reads either form back.
using System;
using MessagePack;
using MessagePack.Formatters;

namespace GameDevWare.Serialization
{
    internal sealed class MsgPackPolymorphicFormatter<T> : IMessagePackFormatter<T> where T : class
    {
        private const sbyte TypelessExtensionCode = 100;

        private readonly IMessagePackFormatter<T> declaredFormatter;

        public MsgPackPolymorphicFormatter(IMessagePackFormatter<T> declaredFormatter)
        {
            this.declaredFormatter = declaredFormatter;
        }

        public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options)
        {
            if (value == null)
                writer.WriteNil();
            else if (value.GetType() == typeof(T) && this.declaredFormatter != null)
                this.declaredFormatter.Serialize(ref writer, value, options);
            else
                TypelessFormatter.Instance.Serialize(ref writer, value, options);
        }

        public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
                return null;

            if (HasTypeInformation(reader))
                return (T)TypelessFormatter.Instance.Deserialize(ref reader, options);

            if (this.declaredFormatter == null)
                throw new MessagePackSerializationException("No type information for a value of the open type " + typeof(T) + ".");
            return this.declaredFormatter.Deserialize(ref reader, options);
        }

        internal static bool HasTypeInformation(MessagePackReader reader)
        {
            return reader.NextMessagePackType == MessagePackType.Extension && reader.ReadExtensionFormatHeader().TypeCode == TypelessExtensionCode;
        }
    }
}

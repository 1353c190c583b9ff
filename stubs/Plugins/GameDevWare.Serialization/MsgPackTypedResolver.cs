// Stand-in for GameDevWare.Serialization: MessagePack formatters that keep type information where the declared type
// does not fix it (object, interfaces, abstract and other open classes of the program), for public members only.
using System;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;

namespace GameDevWare.Serialization
{
    internal sealed class MsgPackTypedResolver : IFormatterResolver
    {
        public static readonly IFormatterResolver Instance = new MsgPackTypedResolver();

        private static readonly IFormatterResolver Standard = CompositeResolver.Create(
            NativeDateTimeResolver.Instance,
            BuiltinResolver.Instance,
            AttributeFormatterResolver.Instance,
            DynamicEnumResolver.Instance,
            DynamicGenericResolver.Instance,
            DynamicUnionResolver.Instance,
            DynamicObjectResolver.Instance,
            DynamicContractlessObjectResolver.Instance,
            TypelessObjectResolver.Instance);

        public IMessagePackFormatter<T> GetFormatter<T>()
        {
            return Cache<T>.Formatter;
        }

        private static bool IsOpen(Type type)
        {
            if (type.IsValueType || type.IsSealed || type.IsArray || type == typeof(object)) return false;
            if (!type.IsInterface && !type.IsClass) return false;
            return type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal);
        }

        private static class Cache<T>
        {
            public static readonly IMessagePackFormatter<T> Formatter = IsOpen(typeof(T))
                ? (IMessagePackFormatter<T>)Activator.CreateInstance(typeof(MsgPackPolymorphicFormatter<>).MakeGenericType(typeof(T)), Standard.GetFormatter<T>())
                : Standard.GetFormatter<T>();
        }
    }
}

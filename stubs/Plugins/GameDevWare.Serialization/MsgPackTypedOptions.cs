// Stand-in for GameDevWare.Serialization: MessagePack options that resolve type information across the loaded assemblies.
using System;
using MessagePack;

namespace GameDevWare.Serialization
{
    internal sealed class MsgPackTypedOptions : MessagePackSerializerOptions
    {
        public MsgPackTypedOptions(MessagePackSerializerOptions copyFrom)
            : base(copyFrom)
        {
        }

        public override Type LoadType(string typeName)
        {
            return TypeNameResolver.Resolve(typeName);
        }

        protected override MessagePackSerializerOptions Clone()
        {
            return new MsgPackTypedOptions(this);
        }
    }
}

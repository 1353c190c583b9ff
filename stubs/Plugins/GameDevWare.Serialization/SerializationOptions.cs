// Stand-in for GameDevWare.Serialization (Json & MessagePack serializer): its options flags.
using System;

namespace GameDevWare.Serialization
{
    [Flags]
    public enum SerializationOptions
    {
        None = 0,
        SuppressTypeInformation = 1
    }
}

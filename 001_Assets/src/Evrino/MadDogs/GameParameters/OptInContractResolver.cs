/*
 * Makes every type in the GameData namespace serialize opt-in, so only members marked JsonProperty
 * are read and computed public properties are ignored.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Evrino.MadDogs.GameParameters
{
    internal sealed class OptInContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // The match is exact string equality, so nested namespaces keep whatever mode they
            // were given.
            if (type.Namespace == typeof(GameData).Namespace)
            {
                memberSerialization = MemberSerialization.OptIn;
            }

            return base.CreateProperties(type, memberSerialization);
        }
    }
}

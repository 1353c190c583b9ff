/*
 * Reads game parameter JSON into runtime objects that all refer to one GameData instance. JSON
 * strings become LocalizationString, Icon, SoundReference, RoadType or Prefab objects, and [x, y]
 * arrays become Points. A string standing in for a template type is looked up by id through
 * GameData.Resolve. A template written out as a JSON object is instead built in place, filled by
 * the serializer and then bound to the same GameData through IGameDataPart.Bind. The converter
 * only reads: writing is switched off.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evrino.MadDogs.GameParameters
{
    internal sealed class GameDataConverter : JsonConverter
    {
        private readonly GameData gameData;

        public GameDataConverter(GameData gameData)
        {
            this.gameData = gameData;
        }

        /// <summary>
        /// Returning false keeps the serializer from ever calling WriteJson, which throws.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(LocalizationString)
                || objectType == typeof(Point)
                || objectType == typeof(Icon)
                || objectType == typeof(SoundReference)
                || objectType == typeof(RoadType)
                || typeof(Prefab).IsAssignableFrom(objectType)
                || GameData.IsTemplateType(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields null for every handled type before any token is loaded or cast.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            if (objectType == typeof(Point))
            {
                // Points are stored as [x, y]; for example [3, 5] gives X 3 and Y 5, and any
                // elements after the second are ignored.
                var pair = JArray.Load(reader);
                return new Point((int)pair[0], (int)pair[1]);
            }

            if (reader.TokenType == JsonToken.StartObject)
            {
                // The true argument allows the private parameterless constructors these types
                // declare. Bind runs only after Populate, so the bound object already has its Id
                // and other fields.
                var value = Activator.CreateInstance(objectType, true);
                serializer.Populate(reader, value);
                var part = value as IGameDataPart;
                if (part != null)
                {
                    part.Bind(this.gameData);
                }

                return value;
            }

            // From here on the token must be a JSON string; a number or boolean here fails the
            // cast.
            var text = (string)reader.Value;
            if (objectType == typeof(LocalizationString))
            {
                return new LocalizationString(text, this.gameData);
            }

            if (objectType == typeof(Icon))
            {
                return new Icon(text);
            }

            if (objectType == typeof(SoundReference))
            {
                return new SoundReference(text);
            }

            if (objectType == typeof(RoadType))
            {
                return new RoadType(text);
            }

            if (typeof(Prefab).IsAssignableFrom(objectType))
            {
                // A Prefab subclass needs a public constructor that takes the single path string.
                return Activator.CreateInstance(objectType, text);
            }

            // Any remaining template type given as a string is treated as an id reference into
            // GameData.
            return this.gameData.Resolve(objectType, text);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}

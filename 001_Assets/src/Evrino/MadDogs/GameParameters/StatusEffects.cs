/*
 * Describes a status effect loaded from JSON: a required Id, an integer KindOfStatus and a
 * localized name, plus an optional description. The private LocalizationString fields are filled
 * from the Name and Description keys. The _ByLanguage properties pass them through
 * LocalizationString.Of on every read instead of caching the text.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class StatusEffects
    {
        [JsonProperty("Name", Required = Required.Always)]
        private LocalizationString name;

        [JsonProperty("Description")]
        private LocalizationString description;

        private StatusEffects()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int KindOfStatus { get; private set; }

        public string Name_ByLanguage
        {
            get { return LocalizationString.Of(this.name); }
        }

        public string Description_ByLanguage
        {
            get { return LocalizationString.Of(this.description); }
        }

        public override string ToString()
        {
            return this.Id;
        }
    }
}

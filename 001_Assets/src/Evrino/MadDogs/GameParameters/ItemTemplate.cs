/*
 * Defines an item kind read from JSON: a required id, type and display name, plus optional icons,
 * unlock level, initial flags and description. The localized texts are kept in private
 * LocalizationString fields mapped to the JSON keys. The public string properties resolve them on
 * every access and give an empty string when the optional description is missing.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class ItemTemplate
    {
        [JsonProperty("DisplayName", Required = Required.Always)]
        private LocalizationString displayName;

        [JsonProperty("Description")]
        private LocalizationString description;

        private ItemTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemType Type { get; private set; }

        [JsonProperty]
        public IconSet IconSet { get; private set; }

        [JsonProperty]
        public int UnlockLevel { get; private set; }

        [JsonProperty]
        public ItemFlags InitialFlags { get; private set; }

        public string DisplayName
        {
            get { return this.DisplayName_ByLanguage; }
        }

        public string DisplayName_ByLanguage
        {
            get { return LocalizationString.Of(this.displayName); }
        }

        public string Description
        {
            get { return this.Description_ByLanguage; }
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

/*
 * Story text for a raid mission, keyed by an integer id. The title is required and the description
 * optional. Both are stored as LocalizationString fields and resolved on every read, and an absent
 * description gives an empty string. ToString prints the id.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class RaidMissionBackstory
    {
        [JsonProperty("Title", Required = Required.Always)]
        private LocalizationString title;

        [JsonProperty("Description")]
        private LocalizationString description;

        private RaidMissionBackstory()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int Id { get; private set; }

        public string Title
        {
            get { return LocalizationString.Of(this.title); }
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
            return this.Id.ToString();
        }
    }
}

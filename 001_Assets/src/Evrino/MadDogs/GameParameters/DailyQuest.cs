/*
 * Daily quest definition from JSON: id, localized title, the count needed to complete it and the
 * reward list, all required.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class DailyQuest
    {
        [JsonProperty("Title", Required = Required.Always)]
        private LocalizationString title;

        private DailyQuest()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int CountToComplete { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public IReadOnlyList<Reward> Reward { get; private set; }

        public string Title
        {
            // Same text as Title_ByLanguage, read through LocalizationString.Of.
            get { return this.Title_ByLanguage; }
        }

        public string Title_ByLanguage
        {
            get { return LocalizationString.Of(this.title); }
        }

        public override string ToString()
        {
            return this.Id;
        }
    }
}

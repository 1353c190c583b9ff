/*
 * Clan rules from JSON: member and request limits, join requirements, and costs for creating,
 * renaming and modifying a clan. It also holds donation rewards and text patterns for names,
 * descriptions and the message of the day.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class ClanSettings
    {
        /// <summary>
        /// The name and description patterns stay as strings and become Regex objects only through
        /// GetNameRegex and GetDescriptionRegex.
        /// </summary>
        [JsonProperty("NameRegex", Required = Required.Always)]
        private string nameRegex;

        [JsonProperty("DescriptionRegex", Required = Required.Always)]
        private string descriptionRegex;

        private ClanSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int MaxMembers { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int MaxPlaycardsPerRequest { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public string JoinScoreRequirements { get; private set; }

        /// <summary>
        /// Unlike the two patterns above, this one is exposed only as a raw string.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string MessageOfTheDayRegex { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity CreationCost { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity RenameCost { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity ModificationCost { get; private set; }

        /// <summary>
        /// Defaults to empty when the JSON has no rewards.
        /// </summary>
        [JsonProperty]
        public IReadOnlyList<ItemWithQuantity> PlaycardDonationReward { get; private set; } = new ItemWithQuantity[0];

        public Regex GetNameRegex()
        {
            // A new Regex is built on every call, so an invalid pattern throws ArgumentException
            // here rather than at load.
            return new Regex(this.nameRegex);
        }

        public Regex GetDescriptionRegex()
        {
            return new Regex(this.descriptionRegex);
        }
    }
}

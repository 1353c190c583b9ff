/*
 * Defines a playcard on top of ItemBasedTemplate, so its Id also names the item template that Bind
 * attaches. Specialization, hit points and action points are required. Icons, prefab, melee bonus
 * and abilities are optional, and Abilities is an empty array when omitted. Sex and Visibility
 * default to their zero values, Male and Default, when missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class PlaycardTemplate : ItemBasedTemplate
    {
        private PlaycardTemplate()
        {
        }

        [JsonProperty]
        public IconSet IconSet { get; private set; }

        [JsonProperty]
        public Prefab Prefab { get; private set; }

        [JsonProperty]
        public PlaycardTemplateSex Sex { get; private set; }

        [JsonProperty]
        public PlaycardTemplateVisibility Visibility { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public WeaponType WeaponSpecialization { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int HitPoints { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int ActionPoints { get; private set; }

        [JsonProperty]
        public int MeleeDamageBonus { get; private set; }

        [JsonProperty]
        public IReadOnlyList<AbilityTemplate> Abilities { get; private set; } = new AbilityTemplate[0];
    }
}

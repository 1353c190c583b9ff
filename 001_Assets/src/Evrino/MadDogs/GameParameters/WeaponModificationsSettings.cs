/*
 * Weapon modification settings read from JSON, all required: an unlock level, an installation
 * currency, removal and scrapping costs, scrap part counts and an installation cost formula given
 * as text. After deserialization, CompileFormula turns that text into a Formula over the variable
 * InstalledCount. It then exposes the formula as a Func that maps the installed count to an
 * integer cost.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class WeaponModificationsSettings
    {
        [JsonProperty("InstallationCostFormula", Required = Required.Always)]
        private string installationCostFormula;

        private WeaponModificationsSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int WeaponModificationUnlockLevel { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemTemplate InstallationCurrency { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity RemovalCost { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity CarefulWeaponScrappingCost { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int WeaponScrapPartsPerLevel { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int ModificationScrapParts { get; private set; }

        public Func<int, int> InstallationCostFormula { get; private set; }

        [OnDeserialized]
        private void CompileFormula(StreamingContext context)
        {
            var formula = new Formula(this.installationCostFormula, "InstalledCount");
            // The Formula is built once and captured by the lambda. Each call evaluates it and
            // rounds halves away from zero, so a value of 2.5 gives 3 where default banker's
            // rounding would give 2.
            this.InstallationCostFormula = installedCount => (int)Math.Round(formula.Evaluate(installedCount), MidpointRounding.AwayFromZero);
        }
    }
}

/*
 * Ability definition read from JSON: names, icons, zones, charges, cooldown and effects, plus a
 * use-cost formula compiled once after deserialization. CheckUseCondition decides whether an
 * ability instance can be used now. CheckTarget decides whether a given entity is a valid target.
 * Both read the AbilityContext built from the instance and its owner.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class AbilityTemplate
    {
        [JsonProperty("AbilityName", Required = Required.Always)]
        private LocalizationString abilityName;

        [JsonProperty("Description")]
        private LocalizationString description;

        /// <summary>
        /// Raw text of the cost formula, compiled into UseCost by CompileUseCost; when it is
        /// absent, using the ability costs nothing.
        /// </summary>
        [JsonProperty("UseCost")]
        private string useCostFormula;

        /// <summary>
        /// Private, so instances come only from JSON deserialization.
        /// </summary>
        private AbilityTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public AbilityType Type { get; private set; }

        [JsonProperty]
        public IconSet Icon { get; private set; }

        [JsonProperty]
        public Prefab Prefab { get; private set; }

        [JsonProperty]
        public SoundReference Sound { get; private set; }

        [JsonProperty]
        public int? Charges { get; private set; }

        [JsonProperty]
        public int Cooldown { get; private set; }

        [JsonProperty]
        public EffectZone UseZone { get; private set; }

        [JsonProperty]
        public EffectZone ImpactZone { get; private set; }

        [JsonProperty]
        public AbilityTemplateDescriptionVisibility DescriptionVisibility { get; private set; }

        /// <summary>
        /// Defaults to an empty array, so templates without effects never expose null.
        /// </summary>
        [JsonProperty]
        public IReadOnlyList<EffectTemplate> Effects { get; private set; } = new EffectTemplate[0];

        /// <summary>
        /// Null when no UseCost formula was given.
        /// </summary>
        public Func<AbilityContext, int> UseCost { get; private set; }

        public string AbilityName
        {
            get { return LocalizationString.Of(this.abilityName); }
        }

        public string Description
        {
            // Same text as Description_ByLanguage.
            get { return this.Description_ByLanguage; }
        }

        public string Description_ByLanguage
        {
            get { return LocalizationString.Of(this.description); }
        }

        public bool IsPassive()
        {
            // Only Buff abilities are passive.
            return this.Type == AbilityType.Buff;
        }

        public bool CheckUseCondition(AbilityContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // A null ability skips these checks. With an ability, any remaining cooldown or a
            // charge count of zero or less blocks use, while null Charges sets no limit.
            if (context.Ability != null && (context.Ability.Cooldown > 0 || (context.Ability.Charges.HasValue && context.Ability.Charges.Value <= 0)))
            {
                return false;
            }

            // For example, a cost of 3 fails against 2.5 action points and passes against 3.
            return this.UseCost == null || this.UseCost(context) <= context.OwnerActionPoints;
        }

        public bool CheckTarget(AbilityContext context, EntityInfo target, ICollection<string> failures = null)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // Every rule below runs even after a failure, so the failures collection receives all
            // reasons at once; the result is false if any rule failed.
            var failed = false;
            // Passive, Ground, Targetless and Command abilities never accept a target.
            if (this.IsPassive() || this.Type == AbilityType.Ground || this.Type == AbilityType.Targetless || this.Type == AbilityType.Command)
            {
                failed = Fail(failures, this.Id + " is not used on a target");
            }

            var isSelf = target.Id == context.Owner.Id;
            if (this.Type == AbilityType.Self && !isSelf)
            {
                failed = Fail(failures, this.Id + " is used on its owner only");
            }

            if (this.Type == AbilityType.Targeted && isSelf)
            {
                failed = Fail(failures, this.Id + " is not used on its owner");
            }

            if (target.IsDead)
            {
                failed = Fail(failures, "the target is dead");
            }

            // The range check is skipped when the target is the owner, when the template has no
            // use zone, or when either side has no position.
            if (!isSelf && this.UseZone != null && target.Position != null && context.Owner.Position != null)
            {
                var source = context.Owner.Position.ToPoint();
                // The zone is built around the owner's cell with ZoneConstructor.Default.
                var zone = this.UseZone.ZoneGenerator(ZoneConstructor.Default)(source, 0f);
                if (!zone.Contains(target.Position.ToPoint()))
                {
                    failed = Fail(failures, "the target is out of range");
                }
            }

            return !failed;
        }

        public override string ToString()
        {
            return this.Id;
        }

        private static bool Fail(ICollection<string> failures, string reason)
        {
            if (failures != null)
            {
                failures.Add(reason);
            }

            // Always returns true, so callers can write failed = Fail(...).
            return true;
        }

        [OnDeserialized]
        private void CompileUseCost(StreamingContext context)
        {
            if (this.useCostFormula == null)
            {
                return;
            }

            var formula = new Formula(this.useCostFormula, "ActionPoints");
            // The formula's ActionPoints variable is bound to the owner's current action points,
            // and the result is rounded away from zero: 2.5 becomes 3 and -2.5 becomes -3.
            this.UseCost = abilityContext => (int)Math.Round(formula.Evaluate(abilityContext.OwnerActionPoints), MidpointRounding.AwayFromZero);
        }
    }
}

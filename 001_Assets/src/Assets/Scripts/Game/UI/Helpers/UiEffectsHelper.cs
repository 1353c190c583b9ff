/*
 * Builds the UI's view of the effects on a character from its applied and active effect lists.
 * GetEffects merges both lists, keeps only effects that pass IsViewableEffect, and keeps one
 * effect per source identity. GetCombinedEffecsOnCharacter returns those effects, and
 * GetCharacterEffectsState sorts them into positive, negative or mixed by the sign of their
 * values. Separately, GetStatusEffects gathers the distinct non-None statuses, and
 * GetPrioritizedEffectStatus ranks them by a fixed priority list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.Helpers
{
    public static class UiEffectsHelper
    {
        /// <summary>
        /// Priority order for GetPrioritizedEffectStatus, highest first; the first entry found on
        /// the character wins. None can never match, because GetStatusEffects drops it.
        /// </summary>
        private static readonly List<EffectStatus> statusSortedList = new List<EffectStatus>
        {
            EffectStatus.ProbabilityOverwatch,
            EffectStatus.DelayAction,
            EffectStatus.HovercraftMode,
            EffectStatus.Capture,
            EffectStatus.Immobilization,
            EffectStatus.Cover,
            EffectStatus.Crippled,
            EffectStatus.Confusion,
            EffectStatus.Overwatch,
            EffectStatus.Prone,
            EffectStatus.AreaDenial,
            EffectStatus.Performance,
            EffectStatus.Stun,
            EffectStatus.None
        };

        public static EffectsState GetCharacterEffectsState(EntityInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // isCompound marks a positive value and isNegative a negative one; zero values set
            // neither.
            bool isCompound = false;
            bool isNegative = false;
            foreach (Effect effect in GetCombinedEffecsOnCharacter(info))
            {
                if (effect.Status == EffectStatus.None && effect.AppliedValue > 0)
                {
                    isCompound = true;
                }
                if (effect.Status == EffectStatus.None && effect.AppliedValue < 0)
                {
                    isNegative = true;
                }
                // Once both flags are set the result cannot change, so the scan stops early.
                if (isNegative && isCompound)
                {
                    break;
                }
            }
            // Example: values +2 and -1 give Compound, only -1 gives Negative, only +2 gives
            // Positive, and no effects or all zero give None.
            if (isNegative && isCompound)
            {
                return EffectsState.Compound;
            }
            if (isNegative)
            {
                return EffectsState.Negative;
            }
            if (isCompound)
            {
                return EffectsState.Positive;
            }
            return EffectsState.None;
        }

        public static IEnumerable<Effect> GetCombinedEffecsOnCharacter(EntityInfo info, IdentityType identityType = IdentityType.Activator)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            return GetEffects(info, identityType, false).Values;
        }

        public static Dictionary<Identity, Effect> GetEffects(EntityInfo info, IdentityType identityType = IdentityType.Activator, bool getAll = false)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // Applied comes before Active, so an identity present in both lists keeps its Applied
            // effect. IsViewableEffect rejects a null source, so the keys are non-null, which
            // ToDictionary requires.
            var activeEffectsLookup = info.Effects.Applied.Concat(info.Effects.Active).Where(e => IsViewableEffect(e, identityType, getAll)).ToLookup(e => e.Source.LastOrDefault(identityType));
            // Only the first effect per source identity is kept, so later effects from the same
            // source are hidden.
            return activeEffectsLookup.ToDictionary(l => l.Key, l => l.First());
        }        

        public static IEnumerable<EffectStatus> GetStatusEffects(EntityInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // Unlike GetEffects, this does not check IsApplied, IsWithdrawed or source; it reads
            // every entry of both lists.
            var activeEffectsLookup = info.Effects.Applied.Concat(info.Effects.Active).Select(e => e.Status).Where(s => s != EffectStatus.None);
            return activeEffectsLookup.Distinct();
        }

        public static EffectStatus GetPrioritizedEffectStatus(EntityInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            var possibleStatuses = GetStatusEffects(info).ToList();
            // If no listed status is present, this returns the default value of EffectStatus.
            return statusSortedList.FirstOrDefault(possibleStatuses.Contains);
        }

        private static bool IsViewableEffect(Effect e, IdentityType identityType, bool addAll = false)
        {
            var sourceToShow = e.Source != null ? e.Source.LastOrDefault(identityType) : null;
            // The default mode also hides AP, Phase, State, MaxAP and Bleeding attributes and the
            // two overwatch templates. addAll only requires a source, an applied and not withdrawn
            // effect, and status None.
            if (!addAll)
            {
                return sourceToShow != null && !e.IsWithdrawed && e.IsApplied && e.Status == EffectStatus.None && e.Attribute != EffectAttribute.AP &&
                       e.Attribute != EffectAttribute.Phase && e.Attribute != EffectAttribute.State && e.Attribute != EffectAttribute.MaxAP &&
                       e.Attribute != EffectAttribute.Bleeding && sourceToShow.TemplateId != "MeleeOverwatch" && sourceToShow.TemplateId != "RangedOverwatch";
            }
            else
            {
                return sourceToShow != null && !e.IsWithdrawed && e.IsApplied && e.Status == EffectStatus.None;
            }
        }
    }
}

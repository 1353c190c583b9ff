/*
 * Keeps each informant tier's chosen car and playcards in one static dictionary, shared by every
 * caller until a tier is removed. Saving a tier, unless told not to check, takes its car and cards
 * away from every other tier, so one car or card belongs to at most one tier. Callers then use the
 * usage checks to ask whether any stored tier already holds a given car or card.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Components.Strategy;

namespace Game.UI.Helpers
{
    public static class UiInformantTiersHelper
    {
        /// <summary>
        /// Static, so entries outlive any one screen and are changed only through SaveTier and
        /// RemoveTier.
        /// </summary>
        private static readonly Dictionary<RaidMissionTier,UiInformantTierData> tierData = new Dictionary<RaidMissionTier, UiInformantTierData>();

        public static void SaveTier(RaidMissionTier tier, UiInformantTierData data, bool dontCheck = false)
        {
            // Stored before the checks, because both check methods read this tier back from the
            // dictionary.
            tierData[tier] = data;

            if(dontCheck)
                return;

            CheckOtherTiersForCar(tier);
            CheckOtherTiersForPlaycard(tier);
        }

        public static UiInformantTierData LoadTierData(RaidMissionTier tier)
        {
            // Returns null for a tier that was never saved or was removed.
            return tierData.ContainsKey(tier) ? tierData[tier] : null;
        }

        public static void RemoveTier(RaidMissionTier tier)
        {
            if (tierData.ContainsKey(tier))
                tierData.Remove(tier);
        }

        public static bool CheckCarUsage(string carTemplateId)
        {
            foreach (var data in tierData.Values)
            {
                // A null carTemplateId never matches, because of the null guard.
                if(data.CarTemplateId != null && data.CarTemplateId == carTemplateId)
                    return true;
            }
            return false;
        }

        public static bool CheckCardUsage(string cardTemplateId)
        {
            foreach (var data in tierData.Values)
            {
                if (data == null || data.PlayecardsTemplateId == null)
                    continue;

                var count = data.PlayecardsTemplateId.Count;
                for (int index = 0; index < count; index++)
                {
                    if (data.PlayecardsTemplateId[index] != null && data.PlayecardsTemplateId[index] == cardTemplateId)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Проверяет другие уровни, не допускает использования той же машины, что выбрана в другом уровне информанта и сбрасывает ее
        /// </summary>
        private static void CheckOtherTiersForCar(RaidMissionTier exceptTier)
        {
            // If carId is null, other tiers that have no car are set to null again, so nothing
            // changes.
            string carId = tierData[exceptTier].CarTemplateId;
            foreach (var otherTier in tierData)
            {
                if (otherTier.Key != exceptTier && otherTier.Value.CarTemplateId == carId)
                    otherTier.Value.CarTemplateId = null;
            }
        }

        /// <summary>
        /// Проверяет другие уровни, не допускает использования тех же карток, что выбраны в других уровнях информанта и сбрасывает их
        /// </summary>
        private static void CheckOtherTiersForPlaycard(RaidMissionTier exceptTier)
        {
            if (tierData[exceptTier] == null || 
                tierData[exceptTier].PlayecardsTemplateId == null ||
                tierData[exceptTier].PlayecardsTemplateId.Count == 0)
                return;

            int count = tierData[exceptTier].PlayecardsTemplateId.Count;
            for(int index=0; index<count; index++)
            {
                // Each card id of the saved tier is taken from the other tiers in turn.
                string cardId = tierData[exceptTier].PlayecardsTemplateId[index];

                foreach (var otherTier in tierData)
                {
                    if (otherTier.Key != exceptTier)
                    {
                        // temp holds one copy per occurrence of cardId in the saved tier, because
                        // List.Remove drops only the first match. Example: saved ["c","c"] and
                        // other ["c","c","d"] leave the other tier with ["d"].
                        List<string> temp = new List<string>();
                        foreach (var templateId in tierData[exceptTier].PlayecardsTemplateId)
                        {
                            if(templateId == cardId)
                                temp.Add(templateId);
                        }
                        foreach (var tempId in temp)
                        {
                            otherTier.Value.PlayecardsTemplateId.Remove(tempId);
                        }
                    }                        
                }
            }
        }
    }

    /// <summary>
    /// Selection for one tier: a car template id and playcard template ids, with both lists
    /// starting empty rather than null.
    /// </summary>
    public class UiInformantTierData
    {
        public string CarTemplateId;
        public List<string> PlayecardsTemplateId = new List<string>();
        public List<UiPlaycardDataOwner> Cards = new List<UiPlaycardDataOwner>();
    }
}

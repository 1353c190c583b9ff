/*
 * Shows on a UiLabel how long a raid mission will take. On each data update it reads the mission
 * tier from the UiRaidMissionDataOwner and loads that tier's informant data. It then formats a
 * duration with UiTimeHelper.ParseProcessTime. If the tier data names a car template, a car of
 * that template exists, and that car has a CarComponent, the duration comes from
 * GameWorld.Strategy.RaidMissions for that tier and car. In every other case it falls back to the
 * fixed per-tier durations in the game data's RaidMissionSettings.
 */
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game.UI.Helpers;

namespace Assets.Scripts.Game.UI.DataOwner.Components.RaidMissions
{
    [RequireComponent(typeof(UiLabel))]
    public class UiRaidMissionTimeDurationComponent : UiDataOwnerComponent
    {
        /// <summary>
        /// Passed unchanged to UiTimeHelper.ParseProcessTime with every duration this component
        /// formats.
        /// </summary>
        [SerializeField]
        private int fontSizeLetters = 1;

        #region private methods

        public override void OnDataUpdated()
        {
            var owner = DataOwner as UiRaidMissionDataOwner;
            // Hides the label when the owner is not a raid mission owner or has no mission yet.
            // The next update re-enables it once a mission is present.
            if (owner == null || owner.RaidMissionComponent == null)
            {
                gameObject.Disable();
                return;
            }

            // Needed because an earlier update may have disabled the object.
            gameObject.Enable();

            // The tier data may be null. GetDuration treats that like a tier with no car template.
            var informantTier = UiInformantTiersHelper.LoadTierData(owner.RaidMissionComponent.Tier);

            GetComponent<UiLabel>().Text = GetDuration(owner.RaidMissionComponent.Tier, informantTier, owner.GameData);
        }

        private string GetDuration(RaidMissionTier tier, UiInformantTierData tierData, GameData gameData)
        {
            // Without tier data or a car template id, the car-specific duration cannot be asked
            // for, so the fixed setting for the tier is used.
            if (tierData == null || string.IsNullOrEmpty(tierData.CarTemplateId))
            {
                long duration;
                // Only Short and Medium have their own cases. Long and any other tier value read
                // LongMissionDuration.
                switch (tier)
                {
                    case RaidMissionTier.Short:
                        duration = gameData.RaidMissionSettings.ShortMissionDuration.Ticks;
                        break;
                    case RaidMissionTier.Medium:
                        duration = gameData.RaidMissionSettings.MediumMissionDuration.Ticks;
                        break;
                    default:
                        duration = gameData.RaidMissionSettings.LongMissionDuration.Ticks;
                        break;
                }

                return UiTimeHelper.ParseProcessTime(TimeSpan.FromTicks(duration), fontSizeLetters);
            }

            // Takes the first car of that template. FirstOrDefault yields null when there is none,
            // which is handled next.
            var car = GameWorld.Strategy.Items.ListCars(tierData.CarTemplateId).FirstOrDefault();

            // No car of the template exists, so this uses the same fixed per-tier fallback as
            // above.
            if (car == null)
            {
                long duration;
                switch (tier)
                {
                    case RaidMissionTier.Short:
                        duration = gameData.RaidMissionSettings.ShortMissionDuration.Ticks;
                        break;
                    case RaidMissionTier.Medium:
                        duration = gameData.RaidMissionSettings.MediumMissionDuration.Ticks;
                        break;
                    default:
                        duration = gameData.RaidMissionSettings.LongMissionDuration.Ticks;
                        break;
                }

                return UiTimeHelper.ParseProcessTime(TimeSpan.FromTicks(duration), fontSizeLetters);
            }

            // Yields the car's CarComponent. It is null when the car entity does not have one.
            var component = tierData == null ? null : tierData.CarTemplateId == null ? null : car.GetComponent<CarComponent>();

            if (component != null)
            {
                // The duration depends on both the tier and the car's id, so different cars can
                // show different times for the same tier.
                var raidMissionDuration = GameWorld.Strategy.RaidMissions.GetRaidMissionDuration(tier, component.Id);
                return UiTimeHelper.ParseProcessTime(raidMissionDuration, fontSizeLetters);
            }
            {
                // Reached only when the car exists but carries no CarComponent.
                long duration;
                switch (tier)
                {
                    case RaidMissionTier.Short:
                        duration = gameData.RaidMissionSettings.ShortMissionDuration.Ticks;
                        break;
                    case RaidMissionTier.Medium:
                        duration = gameData.RaidMissionSettings.MediumMissionDuration.Ticks;
                        break;
                    default:
                        duration = gameData.RaidMissionSettings.LongMissionDuration.Ticks;
                        break;
                }

                return UiTimeHelper.ParseProcessTime(TimeSpan.FromTicks(duration), fontSizeLetters);
            }
        }

        #endregion private methods
    }
}

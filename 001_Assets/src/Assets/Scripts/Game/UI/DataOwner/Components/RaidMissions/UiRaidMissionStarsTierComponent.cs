/*
 * Lights one, two or three star images according to a raid mission's tier, and hides the object
 * when there is no mission.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.RaidMissions
{
    public class UiRaidMissionStarsTierComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private Image star1;
        [SerializeField]
        private Image star2;
        [SerializeField]
        private Image star3;

        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiRaidMissionDataOwner;

            if (dataOwner == null || dataOwner.RaidMissionComponent == null)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();

            // The first star is always lit, the second for any tier above EASY, and the third only
            // for HARD, so a HARD mission lights all three.
            SetView(star1, true);
            SetView(star2, dataOwner.RaidMissionComponent.Tier > Evrino.MadDogs.Game.Components.Strategy.RaidMissionTier.EASY);
            SetView(star3, dataOwner.RaidMissionComponent.Tier == Evrino.MadDogs.Game.Components.Strategy.RaidMissionTier.HARD);
        }

        /// <summary>
        /// An unlit star gets a fixed hex tint and the grayscale UI material; lighting it restores
        /// white and clears the material so the image's default applies.
        /// </summary>
        private static void SetView(Image image, bool active)
        {
            image.color = active ? Color.white : UiColorHelper.GetColorByHexCode("0F5B67FF");
            image.material = active ? null : UiResourcesHelper.GetUiGrayscaleMaterial();
        }
    }
}

/*
 * Picks an ability's icon sprite for the data owner set on it, and hides itself when there is no
 * UiAbilityDataOwner with an AbilityTemplate. A linked popup that reports IsFromTalant switches
 * the source to the talent template's small item icon, tinted with UiColor.MoneyColor. Otherwise
 * the ability template's big icon is loaded, and InvalidImage is used when no icon can be found.
 */
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Abilities
{
    [RequireComponent(typeof(Image))]
    public class UiAbilityIconComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private UiAbilityPopup uiAbilityPopup;

        public override void OnDataUpdated()
        {
            var uiAbilityDataOwner = DataOwner as UiAbilityDataOwner;
            if (uiAbilityDataOwner == null || uiAbilityDataOwner.AbilityTemplate == null)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();
            // A missing ability icon falls back to InvalidImage only when the talent path won't be
            // taken, because talents get their icon from the talent template instead.
            if (uiAbilityDataOwner.AbilityTemplate.Icon == null && (uiAbilityPopup == null || uiAbilityPopup.IsFromTalant() == false))
            {
                GetComponent<Image>().sprite = UiResourcesHelper.InvalidImage;
                return;
            }

            if (uiAbilityPopup != null && uiAbilityPopup.IsFromTalant())
            {
                TalentTemplate template = uiAbilityPopup.GetTalantTemplate();
                if (template != null)
                {
                    string path = template.Item.IconSet.Small.Id;
                    Image image = GetComponent<Image>();
                    image.sprite = UiResourcesHelper.Load<Sprite>(path);
                    // The tint is set only here; the other branches leave the image's current
                    // color unchanged.
                    image.color =UiColor.MoneyColor;
                }
                else
                {
                    GetComponent<Image>().sprite = UiResourcesHelper.InvalidImage;
                }
                
            }
            else
            {
                GetComponent<Image>().sprite = UiResourcesHelper.Load<Sprite>(uiAbilityDataOwner.AbilityTemplate.Icon.Big.Id);
            }
        }
    }
}

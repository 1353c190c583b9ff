/*
 * Shows an ability's icon without interaction. It rejects null arguments, loads the template's big
 * icon, tints it by readiness, and makes its own background transparent for passive abilities.
 */
using System;

using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Helpers;

using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Custom.Tabs
{
    [RequireComponent(typeof(Image))]
    public class UiAbilityIcon : MonoBehaviour
    {
        [SerializeField]
        private Image iconImage;

        public void SetAbility(Ability ability, AbilityTemplate template)
        {
            if (ability == null) 
                throw new ArgumentNullException("ability");
            if (template == null)
                throw new ArgumentNullException("template");
            // A missing icon shows the placeholder and returns early, leaving tint and background
            // as they were.
            if (template.Icon == null)
            {
                iconImage.sprite = UiResourcesHelper.InvalidImage;
                Debug.LogError("ICON IS NOT SETTED FOR ABILITY " + template.Id);
                return;
            }
            iconImage.sprite = UiResourcesHelper.Load<Sprite>(template.Icon.Big.Id);
            // Null charges count as usable, because null != 0 is true.
            var isUsePossible = ability.Cooldown == 0 && ability.Charges != 0;
            iconImage.color = isUsePossible ? Color.white : UiColor.AbilityOnCooldown;
            this.GetComponent<Image>().color = template.IsPassive() ? UiColor.Transparent : UiColor.ButtonsBack;
        }
    }
}

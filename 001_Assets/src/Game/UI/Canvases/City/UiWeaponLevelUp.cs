/*
 * Shows the screen after a weapon levels up. Initialize plays the level-up sound and makes both
 * buttons close the screen. SetData binds the weapon entity to the data owner and shows how much
 * damage its latest level added, worked out from the template's base damage and per-level bonus.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Artemis;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Canvases.City
{
    [UiResource("LevelUp/UiWeaponLevelUp")]
    [UiTopPanelDisabled]
    [UiBackButtonDisabled]
    public class UiWeaponLevelUp : UiCanvas
    {
        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button continueButton;

        [SerializeField]
        private Text levelText;

        [SerializeField]
        private Text damageDeltaText;

        [SerializeField]
        private UiWeaponDataOwner weaponDataOwner;

        public override void Initialize()
        {
            base.Initialize();
            SoundManager.PlayUiSound(UiSound.PlayCardLevelUp);
            closeButton.onClick.AddListener(Close);
            continueButton.onClick.AddListener(Close);
        }

        public void SetData(Entity entity)
        {
            weaponDataOwner.Entity = entity;
            int level = weaponDataOwner.WeaponComponent.Level;
            // val is the base damage minus the compounded damage at the current level, which is
            // the total gain as a negative number; base 40 with bonus 0.1 at level 3 gives 40 -
            // round(48.4) = -8.
            int val = weaponDataOwner.WeaponTemplate.DamageHitPoints - (int)Math.Round((double)weaponDataOwner.WeaponTemplate.DamageHitPoints * Math.Pow(1.0 + (double)weaponDataOwner.WeaponTemplate.DamageMultiplierBonusPerLevel, level - 1));
            float num;
            if (level > 1)
            {
                int val2 = weaponDataOwner.WeaponTemplate.DamageHitPoints - (int)Math.Round((double)weaponDataOwner.WeaponTemplate.DamageHitPoints * Math.Pow(1.0 + (double)weaponDataOwner.WeaponTemplate.DamageMultiplierBonusPerLevel, level - 2));
                // Subtracting the same value for the previous level leaves the gain of one level:
                // |-8 - (40 - 44)| = 4.
                num = Math.Abs(val - val2);
            }
            else
            {
                // At level 1 there is no lower level to compare against, so the delta is base
                // damage times the per-level bonus, 40 * 0.1 = 4, which is rounded only for
                // display.
                num = (float)weaponDataOwner.WeaponTemplate.DamageHitPoints * weaponDataOwner.WeaponTemplate.DamageMultiplierBonusPerLevel;
            }
            damageDeltaText.text = ((int)Math.Round((double)num)).ToString();
        }

        private void Close()
        {
            SoundManager.PlayUiSound(UiSound.CloseButtonClick);
            this.Destroy();
        }
    }
}

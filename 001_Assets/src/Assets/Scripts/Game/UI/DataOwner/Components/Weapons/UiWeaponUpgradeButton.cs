/*
 * Drives a weapon upgrade button. Whenever its data owner reports new data, it rebuilds an upgrade
 * command for the shown weapon, fills in the price from the weapon's current level template and
 * sets the button status from the command's failed condition. A click checks the command again. If
 * the check passes, it works out the damage gain of the next level and opens a confirmation popup,
 * whose callback runs the command through the game's command processor. The click path uses the
 * command that OnDataUpdated creates, so data must reach this component before the button is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Strategy.Items;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons {
    [RequireComponent(typeof(UiBuyButtonWithLevelLockComponent))]
    public class UiWeaponUpgradeButton : UiDataOwnerComponent {
        /// <summary>
        /// Rebuilt on each data update for the current weapon item. It is checked on click and on
        /// refresh, and executed only after confirmation.
        /// </summary>
        private Command upgradeWeaponCommand;
        private UiBuyButtonWithLevelLockComponent button;

        /// <summary>
        /// Caches the lookup of the sibling component, which RequireComponent keeps on the object.
        /// </summary>
        private UiBuyButtonWithLevelLockComponent Button {
            get { return button ?? (button = GetComponent<UiBuyButtonWithLevelLockComponent>()); }
        }

        public override void Start() {
            base.Start();
            Button.OnClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked() {
            if (upgradeWeaponCommand.CheckCondition(DataOwner.StrategyGameInstance)) {
                SoundManager.PlayUiSound(UiSound.SimpleButtonClick);
                var dataowner = ((UiWeaponDataOwner) DataOwner);
                // The popup describes the level the weapon would reach, one above its current
                // level.
                int nextLevel = dataowner.WeaponComponent.Level + 1;
                float damagePerlevel;
                // Change from the base damage after nextLevel - 1 compounded bonuses, rounded and
                // then truncated. For base 100, bonus 0.1 and nextLevel 3 this is (int)(100 - 121)
                // = -21.
                float damageMinus =
                    (int) (dataowner.WeaponTemplate.DamageHitPoints -
                           Math.Round(dataowner.WeaponTemplate.DamageHitPoints *
                                      Math.Pow(1 + dataowner.WeaponTemplate.DamageMultiplierBonusPerLevel,
                                          nextLevel - 1)));
                if (nextLevel > 1) {
                    float damageMinusPrev =
                        (int) (dataowner.WeaponTemplate.DamageHitPoints -
                               Math.Round(dataowner.WeaponTemplate.DamageHitPoints *
                                          Math.Pow(1 + dataowner.WeaponTemplate.DamageMultiplierBonusPerLevel,
                                              nextLevel - 2)));
                    // The gain of this step is the distance between the two levels' changes. With
                    // the previous value -10 (100 - 110), |-21 - -10| = 11.
                    damagePerlevel = Math.Abs(damageMinus - damageMinusPrev);
                }
                else {
                    // From level 0 there is no earlier step, so the gain is the base damage times
                    // the bonus, for example 100 * 0.1 = 10.
                    damagePerlevel = dataowner.WeaponTemplate.DamageHitPoints *
                                     dataowner.WeaponTemplate.DamageMultiplierBonusPerLevel;
                }
                dataowner.UiManager.PopUpHelper.ConfirmWeaponUpgade(nextLevel,
                    (int) Math.Round(damagePerlevel), UpgradeWeaponPressed);
            }
            else {
                SoundManager.PlayUiSound(UiSound.WeaponManagementUpgradeWeaponNotEnoughMoney);
                // Logs the first result of the detailed condition check.
                Debug.LogWarning(upgradeWeaponCommand.GetCondition().Check(DataOwner.StrategyGameInstance, true).First());
            }
        }

        /// <summary>
        /// Confirmation callback handed to the popup. The command goes through the command
        /// processor, which applies it to the game.
        /// </summary>
        private void UpgradeWeaponPressed() {
            SoundManager.PlayUiSound(UiSound.WeaponManagementUpgradeWeaponSuccesfull);
            DataOwner.StrategyGameInstance.CommandProcessor.Execute(upgradeWeaponCommand);
        }

        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var weaponDataOwner = (UiWeaponDataOwner) DataOwner;
            // Without a weapon owner or a weapon component, the button is hidden and the command
            // is left as it was.
            if (weaponDataOwner == null || weaponDataOwner.WeaponComponent == null) {
                gameObject.Disable();
                return;
            }

            this.upgradeWeaponCommand = new UpgradeWeaponCommand {WeaponItemId = ((UiWeaponDataOwner) DataOwner).ItemComponent.Id};
            gameObject.Enable();

            var weapon = weaponDataOwner.WeaponComponent;

            var price = new Dictionary<string, int>();

            // The price comes from the template of the weapon's current level: weapon parts plus
            // one other item and its quantity.
            var level = DataOwner.GameData.FindWeaponLevelTemplate(weapon.Level);
            if (level != null) {
                price.Add("WeaponParts", level.WeaponPartsForUpgrade);
                price.Add(level.CostOfUpgrade.Item.Id, level.CostOfUpgrade.Quantity);
            }
            else {
                // With no template for this level the button is hidden, but the status below is
                // still computed.
                gameObject.Disable();
            }
            var status = UiBuyButtonStatus.Ok;
            Button.SetPrice(price);

            if (!upgradeWeaponCommand.CheckCondition(weaponDataOwner.StrategyGameInstance)) {
                var failedCheckResult =
                    upgradeWeaponCommand.GetCondition()
                        .Check(weaponDataOwner.StrategyGameInstance, true)
                        .First();
                // The method name of the first failed check picks the status. A name not listed
                // leaves the status Ok and the button interactable.
                var methodName = failedCheckResult.CheckMethod.Name;
                switch (methodName) {
                    case "WeaponCanBeUpgraded":
                        status = UiBuyButtonStatus.Disabled;
                        break;

                    case "HaveEnoughtItemsForWeaponUpgrade":
                        status = UiBuyButtonStatus.NotEnoughtMoney;
                        break;
                }
            }

            Button.Interactable = status == UiBuyButtonStatus.Ok;
            Button.SetStatus(status);
            // A weapon that can't be upgraded is hidden when the player's Experience equals the
            // amount needed for the next profile level. Otherwise the button shows the player
            // level one above the current one as its requirement.
            if (status == UiBuyButtonStatus.Disabled) {
                var experience = GameWorld.Strategy.Items.GetQuantity("Experience");

                var levelTemplate = GameData.GetLevelTemplate(this.DataOwner.StrategyGameInstance.ProfileInfo.Level);
                var nextExperience = levelTemplate.ExperienceForNextLevel;

                if (experience == nextExperience) {
                    gameObject.Disable();
                }
                else {
                    Button.SetLevelRequirements(weaponDataOwner.GameWorld.Strategy.Player.Level + 1);
                }
            }
        }
    }
}

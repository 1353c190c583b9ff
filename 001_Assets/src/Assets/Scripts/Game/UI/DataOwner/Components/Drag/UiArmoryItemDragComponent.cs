/*
 * Handles dragging a weapon item onto a weapon modification item. It plays a sound when a drag
 * starts. On drop it checks the weapon's first installed modification slot, asks for confirmation
 * when a different modification is already there, and then sends an
 * InstallWeaponModificationCommand. A refused command shows a notification if the weapon cannot be
 * modified and is only logged otherwise.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy.Items;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Drag
{
    public class UiArmoryItemDragComponent : UiDragComponent
    {
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);

            // The base call decides whether a drag really started, so the sound plays only for an
            // actual drag.
            if (!this.IsDragged)
                return;

            SoundManager.PlayUiSound(UiSound.DragItemStart);
        }


        protected override void DragAction(UiDataOwner targetDataOwner)
        {
            base.DragAction(targetDataOwner);

            // Both the dragged and target owners must be item owners, and the target must have an
            // item. Otherwise the drop does nothing beyond the base action.
            if (!(targetDataOwner is UiItemDataOwner) || !(this.DataOwner is UiItemDataOwner))
                return;
            var modificationDataOwner = (UiItemDataOwner)targetDataOwner;
            if (modificationDataOwner.ItemComponent == null) return;
            var modificationTemplate = DataOwner.GameData.GetWeaponModificationTemplate(modificationDataOwner.ItemComponent.TemplateId);
            string substituteWeaponModificationTemplateId = string.Empty;
            var weaponDataOwner = (UiItemDataOwner)this.DataOwner;

         

            // Only the first modification id is ever examined: the loop either shows the popup and
            // returns, or breaks. With an empty list, Insert runs directly with an empty id.
            foreach (var current in weaponDataOwner.Entity.GetComponent<WeaponComponent>().WeaponModificationTemplateIds)
            {
                var currentModificationTemplate = DataOwner.GameData.GetWeaponModificationTemplate(current);
                substituteWeaponModificationTemplateId = current;
                // A confirmation is needed only when the slot holds a real item, one whose type is
                // not None, with a template different from the one dropped.
                if (currentModificationTemplate.Item.Type != ItemType.None &&
                    currentModificationTemplate.Id != modificationTemplate.Id)
                {         

                    var confirmTitle = "Установка модификатора";
                    var confirmDescription = $"Модиификатор \"{modificationTemplate.Item.DisplayName_ByLanguage}\" заменит уже установленный в оружие\"{currentModificationTemplate.Item.DisplayName_ByLanguage}\"\n\n\"{currentModificationTemplate.Item.DisplayName_ByLanguage}\" при этом будет уничтожен, вы согласны?";
                    var confirmCancel = "ЗАМЕНИТЬ";
                    var confirmDecline = "ОТМЕНА";

                    DataOwner.Canvas.UiManager.PopUpHelper.Confirm(confirmTitle, confirmDescription, confirmCancel, confirmDecline, 
                        () => Insert(substituteWeaponModificationTemplateId, weaponDataOwner, modificationDataOwner), null);
                    // The return stops the direct Insert below from running. Installation then
                    // happens only through the popup callback.
                    return;
                }
                break;
            }      
            Insert(substituteWeaponModificationTemplateId, weaponDataOwner, modificationDataOwner);
        }

        private void Insert(string substituteWeaponModificationTemplateId, UiItemDataOwner weaponDataOwner, UiItemDataOwner modificationDataOwner)
        {
            var igi = DataOwner.StrategyGameInstance;

            var sellCmd = new InstallWeaponModificationCommand()
            {
                WeaponItemId = weaponDataOwner.ItemComponent.Id,
                WeaponModificationItemId = modificationDataOwner.ItemComponent.Id,
            };

            // The command carries only the weapon and modification item ids. The full Check runs
            // only after the fast check fails.
            if (!sellCmd.GetCondition().CheckFast(igi))
            {
                var firtsWrong = sellCmd.GetCondition().Check(igi, true).FirstOrDefault();
                // A failure on the weapon-modification condition gets a hard-coded notification.
                // Any other failure is only logged as a warning.
                if (firtsWrong.CheckMethod.Name == nameof(StrategyConditions.CouldModifyWeapon))
                {
                    string title = "Установка модификатора";
                    string description = "В оружие уже установлен такой же модификатор";
                    string close = "ЗАКРЫТЬ";

                    DataOwner.Canvas.UiManager.PopUpHelper.Notification(title, description, close);
                }
                else
                {
                    Debug.LogWarning(firtsWrong);
                }
            }
            else
            {
                igi.CommandProcessor.Execute(sellCmd);
            }

            

        }


    }
}

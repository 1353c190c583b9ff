/*
 * Lists the mod items the player owns that are not already installed on the weapon in
 * UiModification.WeaponEntity, four per page with arrow paging. The item list is built once in
 * Initialize and is not rebuilt afterwards. Selecting a slot fills modificationEntity and sets the
 * install button's state and price. The price comes from the installation cost formula applied to
 * the current number of installed modifications. Clicking the button either runs the install
 * command and closes the popup, or shows a not-enough-money popup when the purchase check is the
 * failing one.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.Items;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy.Items;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("PlaycardInfo/UiModificationLearn")]
    [UiTopPanelDisabled]
    [UiBackButtonDisabled]
    public class UiModificationLearn : UiCanvas
    {
        private const int ElementsPersPage = 4;
        [SerializeField]
        private UiItemTab itemTab;

        [SerializeField] 
        private Button leftButton;
        [SerializeField]
        private Button rightButton;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private UiBuyButtonComponent setButton;
        /// <summary>
        /// The whole filtered list; pages are slices of it.
        /// </summary>
        private List<Entity> itemList;
        private UiTabPanel<UiTab> itemsPool;
        private int currentPage;
        /// <summary>
        /// Zero-based index of the last page, not a page count.
        /// </summary>
        private int maxPages;
        /// <summary>
        /// Set by OnSelected; stays null while an empty padding slot is selected.
        /// </summary>
        private Entity modificationEntity;

        public override void Initialize()
        {
            base.Initialize();
            leftButton.onClick.AddListener(OnClickLeftArrow);
            rightButton.onClick.AddListener(OnClickRightArrow);

            itemsPool = new UiTabPanel<UiTab>(itemTab);
            itemsPool.OnTabSelected = OnSelected;
            itemsPool.OnClick.AddListener(OnClick);
            FillItems();
            FillPage(0);

            closeButton.onClick.AddListener(Close);
            setButton.OnClick.AddListener(OnLearnClicked);
        }


        private void OnClickRightArrow()
        {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            FillPage(currentPage + 1);
        }

        private void OnClickLeftArrow()
        {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            FillPage(currentPage - 1);
        }

        private void Close()
        {
            SoundManager.PlayUiSound(UiSound.CloseButtonClick);
            Destroy();
        }

        private void OnLearnClicked()
        {
            var cmd = new InstallWeaponModificationCommand
            {
                WeaponModificationItemId = GameWorld.Strategy.Items.GetItem(modificationEntity).Id,
                WeaponItemId = GetWeaponId()
            };
            if (cmd.GetCondition().CheckFast(StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.ModificatorInsertButton);
                StrategyGameInstance.CommandProcessor.Execute(cmd);
                // Closes the popup after installing, so the parent refills from its install event
                // rather than this list being kept.
                Destroy();
            }
            else if (cmd.GetCondition().Check(StrategyGameInstance, true).First().CheckMethod.Name ==
                     "CouldPurchaseWeaponModificationInstallation")
            {
                // The price is computed from the installed count when the click happens. For
                // example, with two modifications installed the formula is called with 2.
                var price = new ItemsWithQuantity
                {
                    {
                        GameData.WeaponModificationsSettings.InstallationCurrency.Id,
                        GameData.WeaponModificationsSettings.InstallationCostFormula.Invoke(
                            GetWeapon().WeaponModificationTemplateIds.Count)
                    }
                };
                // Any other reason for failure produces no feedback at all.
                UiManager.PopUpHelper.NotEnoughtMoney(price.First().Key, price.First().Value,
                    UiSound.ShopBuyItemFail);
            }
        }

        private void OnClick()
        {
            SoundManager.PlayUiSound(UiSound.InformantChoiseCardChoise);
        }

        private void OnSelected(IUiData data)
        {
            // Padding slots from FillPage carry a null Entity, which hides the install button.
            modificationEntity = ((UiItemData)data).Entity;
            if (modificationEntity == null)
            {
                setButton.gameObject.Disable();
                return;
            }
            var cmd = new InstallWeaponModificationCommand
            {
                WeaponModificationItemId = GameWorld.Strategy.Items.GetItem(modificationEntity).Id,
                WeaponItemId = GetWeaponId()
            };

            setButton.gameObject.Enable();
            // The button stays clickable when only money is missing, so that clicking it reaches
            // the not-enough-money popup in OnLearnClicked.
            setButton.enabled = cmd.GetCondition().CheckFast(StrategyGameInstance) ||
                                cmd.GetCondition().Check(StrategyGameInstance, true).First().CheckMethod.Name ==
                                "CouldPurchaseWeaponModificationInstallation";

            var price = new ItemsWithQuantity
            {
                {
                    GameData.WeaponModificationsSettings.InstallationCurrency.Id,
                    GameData.WeaponModificationsSettings.InstallationCostFormula.Invoke(
                        GetWeapon().WeaponModificationTemplateIds.Count)
                }
            };
            setButton.SetPrice(price);
        }

        private void FillItems()
        {
            var modifications = GetWeapon().WeaponModificationTemplateIds;
            // Keeps items whose template type is Mod and whose template id is not already among
            // the weapon's installed template ids.
            itemList = GameWorld.Strategy.Items.List(e =>
                    GameData.GetItemTemplate(e.GetComponent<ItemComponent>().TemplateId).Type == ItemType.Mod)
                .Where(e => !modifications.Contains(e.GetComponent<ItemComponent>().TemplateId)).ToList();
            // Integer division gives the last page index: 9 items give 8/4 = 2, so pages 0 to 2; 4
            // items give 0; an empty list gives -1/4 = 0 in C#, so page 0 holds four empty slots.
            maxPages = (itemList.Count - 1) / ElementsPersPage;
        }

        private void FillPage(int i)
        {
            // Clamping keeps the arrow handlers from moving past the first or last page.
            currentPage = Mathf.Clamp(i, 0, maxPages);
            var currentItems = itemList.Skip(currentPage * ElementsPersPage).Take(ElementsPersPage).ToList();
            // Pads with nulls so every page shows exactly four tabs; on the last page of 9 items,
            // one real item is followed by three nulls.
            while (currentItems.Count() < ElementsPersPage)
            {
                currentItems.Add(null);
            }

            itemsPool.SetData(currentItems.Select(e => new UiItemData {Entity = e}).Cast<IUiData>(), true);
            // Selects the first slot of each new page, so the selection does not point at a slot
            // from the previous page.
            itemsPool.TrySetSelection(0);

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // Arrows are hidden when everything fits on one page.
            leftButton.gameObject.SetActiveFast(maxPages > 0);
            rightButton.gameObject.SetActiveFast(maxPages > 0);

            leftButton.interactable = currentPage > 0;
            rightButton.interactable = currentPage < maxPages;
        }


        public int GetWeaponId()
        {
            return GameWorld.Strategy.Items.GetItem(UiModification.WeaponEntity).Id;
        }

        public WeaponComponent GetWeapon()
        {
            return GameWorld.Strategy.Items.GetWeapon(UiModification.WeaponEntity);
        }
    }
}

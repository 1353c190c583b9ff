/*
 * Shows how many of the shop lot's item the player already owns. It appends the quantity in
 * rich-text markup after a localized prefix, and turns the parent Image's alpha on or off along
 * with it. Awake caches the sibling Text and the parent's Image, so both must exist before the
 * first data update.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.DataOwner.Components.ShopLots
{
    public class UiCarAlreadyHaveComponent : UiDataOwnerComponent
    {
        private Text label;
        /// <summary>
        /// Unity rich-text markup; string.Format puts the owned quantity in place of {0}.
        /// </summary>
        private string pattern = "<size=50><color=#FCD22BFF> {0}</color></size>";
        private Image parentColor;

        private void Awake()
        {
            label = GetComponent<Text>();
            parentColor = gameObject.transform.parent.GetComponent<Image>();
        }

        public override void OnDataUpdated()
        {
            base.OnDataUpdated();
            var owner = DataOwner as UiShopLotDataOwner;
            // With no lot, the parent background is made transparent and the text cleared, but the
            // object itself stays enabled.
            if (owner == null || owner.ShopLot == null)
            {
                Color someColor = parentColor.color;
                someColor.a = 0;
                parentColor.color = someColor;
                label.text = string.Empty;
                return;
            }

            var items = GameWorld.Strategy.Items;
            int quantity = items.GetQuantity(owner.ShopLot.Item.Id);
            // Owning none hides the background and disables the object. Any positive quantity
            // makes the background opaque before the label is shown.
            if (quantity == 0)
            {
                Color someColor = parentColor.color;
                someColor.a = 0;
                parentColor.color = someColor;
                gameObject.Disable();
                return;
            }
            else
            {
                Color someColor = parentColor.color;
                someColor.a = 1;
                parentColor.color = someColor;
            }

            gameObject.Enable();
            label.text = owner.GameData.LocalizationStrings.GarageBuyPageHave() + string.Format(pattern, quantity);
        }
    }
}

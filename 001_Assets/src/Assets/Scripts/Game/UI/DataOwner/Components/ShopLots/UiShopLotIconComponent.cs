/*
 * Puts the shop lot's icon into the sibling Image, choosing the big or small icon according to the
 * serialized iconSize. When there is no lot or lot item, it shows the transparent sprite instead
 * of leaving a stale icon. It throws for an iconSize outside the two enum values.
 */
using System;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    [RequireComponent(typeof(Image))]
    public class UiShopLotIconComponent : UiDataOwnerComponent
    {
        /// <summary>
        /// Chooses between the lot's GetBigIcon and GetSmallIcon sprites.
        /// </summary>
        private enum IconSize
        {
            Big,
            Small
        }

        #region private fields

        [SerializeField]
        private IconSize iconSize = IconSize.Small;

        #endregion private fields

        #region public methods

        public override void OnDataUpdated()
        {
            var lotOwner = DataOwner as UiShopLotDataOwner;

            // The object stays active. Only its sprite is blanked.
            if (lotOwner == null || lotOwner.ShopLot == null || lotOwner.ShopLot.Item == null)
            {
                GetComponent<Image>().sprite = UiIconHelper.TransparentSprite;
                return;
            }

            switch (iconSize)
            {
                case IconSize.Big:
                    GetComponent<Image>().sprite = lotOwner.ShopLot.GetBigIcon<Sprite>();
                    break;

                case IconSize.Small:
                    GetComponent<Image>().sprite = lotOwner.ShopLot.GetSmallIcon<Sprite>();
                    break;

                default:
                    // Reached only for a value outside the two enum values, such as a serialized
                    // integer that matches neither member.
                    throw new ArgumentOutOfRangeException();
            }
        }    

        #endregion public methods
    }
}

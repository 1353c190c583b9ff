/*
 * Feeds a case shop lot's template to the sibling UiCaseDataOwner. It clears that owner's Entity
 * so that the template is shown instead of an owned case.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    [RequireComponent(typeof(UiCaseDataOwner))]
    public class UiShopLotCaseTransmitterComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            base.OnDataUpdated();

            var dataOwner = DataOwner as UiShopLotDataOwner;
            var caseOwner = GetComponent<UiCaseDataOwner>();

            // For a missing lot or a non-case item, only Entity is cleared. CaseTemplate keeps
            // whatever it last held.
            if (dataOwner == null || dataOwner.ShopLot == null || dataOwner.ShopLot.Item.Type != ItemType.Case)
            {
                caseOwner.Entity = null;
                return;
            }

            var caseId = dataOwner.ShopLot.Item.Id;

            caseOwner.Entity = null;
            caseOwner.CaseTemplate = dataOwner.GameData.GetCaseTemplate(caseId);
        }
    }
}

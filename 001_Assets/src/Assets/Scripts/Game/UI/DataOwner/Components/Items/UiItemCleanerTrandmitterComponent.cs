/*
 * On every data update, clears the Entity of the UiItemDataOwner on the same object, which
 * RequireComponent guarantees exists.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    [RequireComponent(typeof(UiItemDataOwner))]
    public class UiItemCleanerTrandmitterComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var itemDataOwner = GetComponent<UiItemDataOwner>();
            itemDataOwner.Entity = null;
        }
    }
}

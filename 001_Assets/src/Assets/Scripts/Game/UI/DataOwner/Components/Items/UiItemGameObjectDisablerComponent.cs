/*
 * Shows or hides its object according to whether one chosen part of the item owner's data is
 * present. The serialized targetFor picks the Entity, the ItemComponent or the ItemTemplate, and
 * isVisible decides which way the test maps to visibility.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using System;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    public class UiItemGameObjectDisablerComponent : UiDataOwnerComponent
    {
        private enum TypeOfEntity
        {
            Entity,
            ItemComponent,
            ItemTemplate,
        }

        [UnityEngine.SerializeField]
        private TypeOfEntity targetFor;

        [UnityEngine.SerializeField]
        private bool isVisible = true;

        public override void OnDataUpdated()
        {
            base.OnDataUpdated();
            this.UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            var itemDataOwner = (UiItemDataOwner)this.DataOwner;
            // With no owner, the visibility is left as it was.
            if (itemDataOwner == null)
            {
                return;
            }
            bool isItemExist;

            switch (this.targetFor)
            {
                case TypeOfEntity.Entity:
                    isItemExist = itemDataOwner.Entity != null;
                    break;
                case TypeOfEntity.ItemComponent:
                    isItemExist = itemDataOwner.ItemComponent != null;
                    break;
                case TypeOfEntity.ItemTemplate:
                    isItemExist = itemDataOwner.ItemTemplate != null;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // With isVisible true, the object shows when the part exists and hides when it is
            // missing. With isVisible false it is the reverse, for example a placeholder shown
            // only while ItemTemplate is null.
            this.gameObject.SetActiveFast(isItemExist == false ? !this.isVisible : this.isVisible);
        }
    }
}

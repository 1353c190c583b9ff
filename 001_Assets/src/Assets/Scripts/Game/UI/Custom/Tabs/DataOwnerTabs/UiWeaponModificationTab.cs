/*
 * Tab that hands the entity from its UiItemData to a UiItemDataOwner and falls back to the item
 * template when no entity exists; it shows a selection marker while selected.
 */
namespace Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs
{
    using Assets.Scripts.Game.UI.Common.Tabs;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Items;

    using UnityEngine;

    public sealed class UiWeaponModificationTab : UiTab
    {
        [SerializeField]
        public UiItemDataOwner DataOwner;

        [SerializeField]
        private GameObject selectionGameObject;

        public UiItemData ItemData
        {
            get { return (UiItemData)this.Data; }
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            
            this.selectionGameObject.SetActive(IsSelected);
        }

        protected override void OnDataUpdated()
        {
            if (this.Data == null)
            {
                this.DataOwner.Entity = null;
                return;
            }

            this.DataOwner.Entity = ItemData.Entity;

            // The template is assigned only when there is no entity, so a template from earlier
            // data is not cleared when an entity arrives.
            if (this.DataOwner.Entity == null)
            {
                this.DataOwner.ItemTemplate = ItemData.ItemTemplate;
            }
        }
    }
}

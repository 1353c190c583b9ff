/*
 * Tab that passes the entity of its UiItemData to a UiEntityDataOwner and shows a selection marker
 * while selected.
 */
namespace Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs
{
    using Assets.Scripts.Game.UI.Common.Tabs;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Items;
    using UnityEngine;

    public class UiItemTab : UiTab
    {
        [SerializeField]
        public UiEntityDataOwner DataOwner;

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
            // With no data the owner's entity is cleared and the tab cannot be interacted with.
            if (this.Data == null)
            {
                this.DataOwner.Entity = null;
                interactable = false;
                return;
            }
            
            this.DataOwner.Entity = ItemData.Entity;

            // The tab is interactable only when an entity was supplied; item data with a null
            // Entity leaves it disabled.
            if (this.DataOwner == null || DataOwner.Entity == null)
            {
                interactable = false;
            }
            else
            {
                interactable = true;
            }

        }
    }
}

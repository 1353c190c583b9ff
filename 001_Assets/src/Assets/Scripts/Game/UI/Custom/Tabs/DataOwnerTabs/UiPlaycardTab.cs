/*
 * Tab that passes data from UiGangCardData to a UiPlaycardDataOwner, using EntityInfo when present
 * and the entity otherwise, and shows a selection marker while selected.
 */
namespace Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs
{
    using Assets.Scripts.Game.UI.Common.Tabs;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Items;
    using UnityEngine;

    public sealed class UiPlaycardTab : UiTab
    {
        [SerializeField]
        public UiPlaycardDataOwner DataOwner;

        [SerializeField]
        private GameObject selectionGameObject;

        public UiGangCardData PlaycardData
        {
            get { return (UiGangCardData)this.Data; }
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            
            this.selectionGameObject.SetActive(IsSelected);
        }

        protected override void OnDataUpdated()
        {
            // Null data clears only the owner's Entity; an EntityInfo set earlier stays in place.
            if (this.Data == null)
            {
                this.DataOwner.Entity = null;
                return;
            }

            if (this.PlaycardData.EntityInfo != null) 
            {
                // Entity is cleared before EntityInfo is assigned, so no entity from earlier data
                // remains next to it.
                this.DataOwner.Entity = null;
                this.DataOwner.EntityInfo = this.PlaycardData.EntityInfo;
            } 
            else
            {
                this.DataOwner.Entity = PlaycardData.Entity;
            }
        }
    }
}

/*
 * Tab that copies the entity and weapon component from UiWeaponData to a UiWeaponDataOwner, plus
 * the weapon template when no component is present; it shows a selection marker while selected.
 */
namespace Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs
{
    using Assets.Scripts.Game.UI.Common.Tabs;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Items;

    using UnityEngine;

    public sealed class UiWeaponTab : UiTab
    {
        [SerializeField]
        public UiWeaponDataOwner DataOwner;

        [SerializeField]
        private GameObject selectionGameObject;

        public UiWeaponData WeaponData
        {
            get { return (UiWeaponData)this.Data; }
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
                // Null data clears only the entity; the component and template keep their earlier
                // values.
                this.DataOwner.Entity = null;
                return;
            }

            this.DataOwner.Entity = this.WeaponData.Entity;
            // The component is copied even when null, so a component from earlier data is
            // replaced.
            this.DataOwner.WeaponComponent = this.WeaponData.WeaponComponent;
            if (this.WeaponData.WeaponComponent == null)
            {
                this.DataOwner.WeaponTemplate = this.WeaponData.WeaponTemplate;
            }
        }
    }
}

/*
 * Fills a pooled list of modification slots for a weapon, one UiWeaponModificationDataOwner per
 * installed modification template. A single empty slot may follow while fewer than MaxElements
 * elements are active. The list is filled either by OnDataUpdated from the weapon component or
 * directly by callers through ManualAddModifications, which creates the pool itself if Start has
 * not run yet. After the first fill, OnDataUpdated skips its own reset and relies on the reset
 * inside ManualAddModifications.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    public class UiWeaponModificationsListComponent : UiDataOwnerComponent
    {
        /// <summary>
        /// The limit only decides whether the trailing empty slot is added; filled modifications
        /// are added without checking it.
        /// </summary>
        private const int MaxElements = 5;

        /// <summary>
        /// When true, an extra element whose Entity is null is appended as an empty slot.
        /// </summary>
        [SerializeField] private bool addEmpty = true;

        [SerializeField] private UiWeaponModificationDataOwner modificationDataOwner;

        private UiPool<UiWeaponModificationDataOwner> modificationsPool;
        /// <summary>
        /// Set once ManualAddModifications has run, and never set back to false.
        /// </summary>
        private bool dontClear;

        public override void Start()
        {
            // The pool may already exist if ManualAddModifications was called before Start.
            if (modificationsPool == null)
            {
	            modificationsPool = new UiPool<UiWeaponModificationDataOwner>(modificationDataOwner, true);
			}
            base.Start();
        }

		public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiWeaponDataOwner;
            // && binds tighter than ||, so this branch runs when the owner is missing or when it
            // has neither a component nor a template.
            if
			(
                dataOwner == null ||
                dataOwner.WeaponComponent == null &&
                dataOwner.WeaponTemplate == null
            )
            {
                modificationsPool.Reset();
                return;
            }

			if (!dontClear)
			{
				modificationsPool.Reset();
			}

			// Only an installed weapon component carries modification ids; a template alone adds
			// nothing.
			if (dataOwner.WeaponComponent != null)
			{
                ManualAddModifications(dataOwner.GameData, dataOwner.WeaponComponent.WeaponModificationTemplateIds);
            }
        }

        public int GetActiveElementCount()
        {
            return modificationsPool != null ? modificationsPool.ActiveElementsCount : 0;
        }

        public void ManualAddModifications(GameData gamedata, OrderedSet<string> modifications)
        {
            if (modificationsPool != null)
            {
                modificationsPool.Reset();
            }

			// Creating the pool here and calling base.Start lets callers fill the list before the
			// engine has called Start.
			if (modificationsPool == null)
			{
				modificationsPool = new UiPool<UiWeaponModificationDataOwner>(modificationDataOwner, true);
				base.Start();
	            modificationsPool.Reset();
            }

            foreach (var x in modifications)
            {
                WeaponModificationTemplate modTemp = gamedata.GetWeaponModificationTemplate(x);
                UiWeaponModificationDataOwner o = modificationsPool.GetNextElement();
                o.ModificationTemplate = modTemp;
                o.name = modTemp.Id;
            }

			dontClear = true;
            
            // Every pooled element is disabled when no modification was added.
            if (modificationsPool.ActiveElementsCount <= 0)
            {
                modificationsPool.DisableAll();
            }

			if (!addEmpty) return;
            // Example: with MaxElements 5, five modifications leave no room for an empty slot,
            // while four get a fifth, empty one.
            if (modificationsPool.ActiveElementsCount >= MaxElements) return;
            modificationsPool.GetNextElement().Entity = null;
        }
    }
}

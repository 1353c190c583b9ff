/*
 * Lists a weapon's installed modifications through a pool and skips those whose item type is
 * Metal. The pool is created in Start, and OnDataUpdated relies on it already existing.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
	public class UiWeaponModificationsShortListComponent : UiDataOwnerComponent
	{
		[SerializeField] private UiWeaponModificationDataOwner modificationDataOwner;

		private UiPool<UiWeaponModificationDataOwner> modificationsPool;
        
		public override void Start()
	    {
		    modificationsPool = new UiPool<UiWeaponModificationDataOwner>(modificationDataOwner, true);
			base.Start();
	    }

	    public override void OnDataUpdated()
		{
			// The pool is reset first, so a missing owner or weapon component leaves an empty
			// list.
			modificationsPool.Reset();
			var dataOwner = DataOwner as UiWeaponDataOwner;
			if (dataOwner == null || dataOwner.WeaponComponent == null) return;
			foreach (var weaponModificationTemplateId in dataOwner.WeaponComponent.WeaponModificationTemplateIds)
			{
				WeaponModificationTemplate modTemp = dataOwner.GameData.GetWeaponModificationTemplate(weaponModificationTemplateId);
				// This is the same Metal filter UiWeaponModificationCounter uses, so its count
				// matches the entries shown here.
				if (modTemp.Item.Type == ItemType.Metal) continue;
				modificationsPool.GetNextElement().ModificationTemplate = modTemp;
			}
		}
	}
}

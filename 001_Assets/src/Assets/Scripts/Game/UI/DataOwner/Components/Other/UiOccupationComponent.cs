/*
 * Shows its GameObject while the data owner's entity has an OccupationComponent, and hides it when
 * there is no entity data owner or no entity.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Components.Strategy;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Other
{
	public class UiOccupationComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			var entityDataOwner = DataOwner as UiEntityDataOwner;
			if (entityDataOwner == null || entityDataOwner.Entity == null)
			{
				this.gameObject.Disable();
				return;
			}
			this.gameObject.SetActiveFast(entityDataOwner.Entity.HasComponent<OccupationComponent>());
		}
	}
}

/*
 * Lists a playcard's abilities in pooled copies of a serialized UiAbilityDataOwner prototype, one
 * for each ability template id on the playcard component. The list hides itself when there is no
 * playcard component.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo
{
	public class UiPlaycardAbilityListComponent : UiDataOwnerComponent
	{
		[SerializeField]
		private UiAbilityDataOwner abilityDataOwner;

		private UiPool<UiAbilityDataOwner> abilititesPool;

		public override void OnDataUpdated()
		{
			base.OnDataUpdated();
			var dataOwner = DataOwner as UiPlaycardDataOwner;

			if (dataOwner == null || dataOwner.PlaycardComponent == null)
			{
				gameObject.Disable();
				return;
			}
			// The pool is built on the first update that has a playcard component and is reused
			// after that. Reset runs before each refill.
			if(abilititesPool == null)
			{ 
				abilititesPool = new UiPool<UiAbilityDataOwner>(abilityDataOwner);
			}
			this.gameObject.Enable();
			abilititesPool.Reset();

            foreach (var abilityTemplateId in dataOwner.PlaycardComponent.AbilityTemplateIds)
            {
                var abilityTemplate = dataOwner.GameData.GetAbilityTemplate(abilityTemplateId);
				abilititesPool.GetNextElement().AbilityTemplate = abilityTemplate;
            }
        }
	}
}

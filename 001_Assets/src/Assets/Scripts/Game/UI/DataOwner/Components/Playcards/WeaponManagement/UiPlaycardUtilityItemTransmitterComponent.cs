/*
 * Fills an item display for a playcard's utility item and shows the item's charge count and a
 * level-scaled power value. On each data update it reads the playcard owner. With no playcard, it
 * clears the sibling UiItemDataOwner. When the card's runtime info has no item-provided ability,
 * it falls back to the card component's UtilityItemId. Otherwise it resolves the item template
 * from that ability, passes it to UiItemDataOwner and fills the two labels. The label parents and
 * the close icon stay visible only when the utility template has a bonus that grants an ability.
 */
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Components.Tactical;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.WeaponManagement
{
	[RequireComponent(typeof (UiItemDataOwner))]
	public class UiPlaycardUtilityItemTransmitterComponent : UiDataOwnerComponent
	{
		[SerializeField]
		private Text countItemsLabel;

		[SerializeField]
		private Text powerItemsLabel;

		[SerializeField]
		private GameObject closeIcon;

		public override void OnDataUpdated()
		{
			base.OnDataUpdated();

		    // Any owner that is not a playcard owner takes the same path as a missing owner.
		    var pdo = DataOwner as UiPlaycardDataOwner;
		    
		    if (pdo == null)
		    {
		        this.GetComponent<UiItemDataOwner>().Entity = null;
         
		        if (countItemsLabel != null)
		        {
		            countItemsLabel.transform.parent.gameObject.Disable();
		            powerItemsLabel.transform.parent.gameObject.Disable();
		        }

		        if (closeIcon != null)
		            closeIcon.Disable();

		        return;
		    }

		    // This branch runs when there is no runtime info or no ability whose provider is an
		    // item; it hides the stats and falls back to the stored utility item.
		    if (pdo.EntityInfo == null || pdo.EntityInfo.Abilities.FirstOrDefault(a => a.ProvidedBy.Type == IdentityType.Item) == null)
		    {
		        if (countItemsLabel != null)
		        {
		            countItemsLabel.transform.parent.gameObject.Disable();
		            powerItemsLabel.transform.parent.gameObject.Disable();
		        }

		        if (closeIcon != null)
		            closeIcon.Disable();

		        // A UtilityItemId of zero is treated as no item, so the item display is cleared.
		        if (pdo.PlaycardComponent == null || pdo.PlaycardComponent.UtilityItemId == 0)
		        {
		            this.GetComponent<UiItemDataOwner>().Entity = null;
		            return;
		        }

		        // The display gets the live item entity rather than a template here, and neither
		        // label is filled.
		        this.GetComponent<UiItemDataOwner>().Entity = pdo.GameWorld.Strategy.Items.Get(pdo.PlaycardComponent.UtilityItemId);
		        return;
		    }
            
            // First uses the same predicate as the check above, so it cannot throw here; only the
            // first item-provided ability is used.
            var ability = pdo.EntityInfo.Abilities.First(a => a.ProvidedBy.Type == IdentityType.Item);
            
            var uti = pdo.GameData.GetItemTemplate(ability.ProvidedBy.TemplateId);
            // The generic template's Id keys the utility template, and only that template's first
            // bonus is shown.
            var uti2 = GameData.GetUtilityItemTemplate(uti.Id);
            var itemt = uti2.Bonuses.FirstOrDefault();
            
		    // Labels and icon are enabled up front and switched back off below if the template
		    // lacks a bonus or a granted ability.
		    if (countItemsLabel != null)
		    {
		        countItemsLabel.transform.parent.gameObject.Enable();
		        powerItemsLabel.transform.parent.gameObject.Enable();
		    }

		    if (closeIcon != null)
		        closeIcon.Enable();
            
            if (itemt == null)
		    {
		        if (countItemsLabel != null)
		        {
		            countItemsLabel.transform.parent.gameObject.Disable();
		            powerItemsLabel.transform.parent.gameObject.Disable();
		        }

		        if (closeIcon != null)
		            closeIcon.Disable();

		        this.GetComponent<UiItemDataOwner>().ItemTemplate = uti;
		        return;
            }

            // Only the first granted ability of the first bonus supplies the charge count.
            var at = itemt.GrantedAbilities.FirstOrDefault();
            
            if (at == null)
            {
                if (countItemsLabel != null)
                {
                    countItemsLabel.transform.parent.gameObject.Disable();
                    powerItemsLabel.transform.parent.gameObject.Disable();
                }

                if (closeIcon != null)
                    closeIcon.Disable();

                this.GetComponent<UiItemDataOwner>().ItemTemplate = uti;
                return;
            }

            // Charges is nullable; a missing value hides the count label itself while its parent
            // stays enabled.
            var chargeCount = at.Charges;

            if (countItemsLabel != null)
                if (chargeCount != null)
                {
                    countItemsLabel.text = chargeCount.Value.ToString();
                    countItemsLabel.gameObject.Enable();
                }
                else
                    countItemsLabel.gameObject.Disable();

            int damage;

            // Base power is chosen by the utility template Id; ids that are not listed get 0,
            // which hides the power label below.
            switch (uti2.Id)
            {
                case "Grenade":
                    damage = 100;
                    break;
                case "Stimulant":
                    damage = 30;
                    break;
                case "Trap":
                    damage = 150;
                    break;
                case "Taser":
                    damage = 100;
                    break;
                case "RPG":
                    damage = 75;
                    break;
                case "AntipersonnelMine":
                    damage = 150;
                    break;
                case "Flamethrower":
                    damage = 50;
                    break;
                case "MolotovCocktail":
                    damage = 50;
                    break;
                default:
                    damage = 0;
                    break;
            }
            
            // Adds 10% per profile level above 1 and truncates to an int after each step: base 100
            // at level 3 gives 100, 110, 121. At level 1 or lower the loop does not run.
            for (var i = 0; i < DataOwner.StrategyGameInstance.ProfileInfo.Level - 1; i++)
                damage = (int) (damage * 1.1f);

            if (powerItemsLabel != null)
                if (damage > 0)
                {
                    powerItemsLabel.text = damage.ToString();
                    powerItemsLabel.gameObject.Enable();
                }
                else
                    powerItemsLabel.gameObject.Disable();

		    // On this full path the template is assigned only after both labels are set.
		    this.GetComponent<UiItemDataOwner>().ItemTemplate = uti;
        }

		/// <summary>
		/// Typed view of DataOwner; it is null when the owner is not a playcard owner.
		/// </summary>
		public UiPlaycardDataOwner PlaycardDataOwner
		{
			get { return DataOwner as UiPlaycardDataOwner; }
		}
	}
}

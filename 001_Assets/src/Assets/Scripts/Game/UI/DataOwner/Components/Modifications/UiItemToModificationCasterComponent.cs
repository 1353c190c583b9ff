/*
 * Copies the bound item into the sibling UiWeaponModificationDataOwner. For a weapon modification
 * item, it clears that owner's entity and then sets the modification template, looked up in game
 * data by the item template id.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Modifications
{
  [RequireComponent(typeof(UiWeaponModificationDataOwner))]
  public class UiItemToModificationCasterComponent : UiDataOwnerComponent
  {
    public override void OnDataUpdated()
    {
      var item = this.DataOwner as UiItemDataOwner;
      var owner = GetComponent<UiWeaponModificationDataOwner>();
      // Anything that is not a weapon modification clears the entity, and with it the template.
      if (item == null || item.ItemTemplate == null || item.ItemTemplate.Type != Evrino.MadDogs.GameParameters.ItemType.ModificationForWeapon)
      {
        owner.Entity = null;
        return;
      }
      // Cleared first because clearing the entity also clears the template, so the template
      // assignment must come after it.
      owner.Entity = null;
      owner.ModificationTemplate = item.GameData.GetWeaponModificationTemplate(item.ItemTemplate.Id);
    }
  }
}

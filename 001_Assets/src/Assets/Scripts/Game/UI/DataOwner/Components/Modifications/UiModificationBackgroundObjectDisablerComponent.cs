/*
 * Shows or hides this object depending on whether the bound modification slot holds a template.
 * The serialized empty flag chooses which case is shown.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Modifications
{
  public class UiModificationBackgroundObjectDisablerComponent : UiDataOwnerComponent
  {
    [SerializeField]
    private bool empty = true;

    public override void OnDataUpdated()
    {
      var modificationDataOwner = DataOwner as UiWeaponModificationDataOwner;
      UiWeaponDataOwner weaponDataOwner = GetComponentInParent<UiWeaponDataOwner>();
      if(modificationDataOwner == null || weaponDataOwner == null || weaponDataOwner.ItemComponent == null)
      {
        // Without a modification owner, a parent weapon owner, or that weapon's item, the object
        // shows only on instances whose empty flag is false.
        gameObject.SetActive(!empty);
        return;
      }

      // Shown when the slot state matches the flag: with empty true it shows for a null template,
      // with empty false for a set one.
      if( ((modificationDataOwner.ModificationTemplate == null) && empty) || ((modificationDataOwner.ModificationTemplate != null) && (!empty)))
      {
        gameObject.Enable();
      }
      else
      {
        gameObject.Disable();
      }
    }
  }
}

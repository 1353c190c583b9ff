/*
 * On each data update, greys out the icon with the shared grayscale UI material when no item
 * component is bound, and restores the default material otherwise.
 */
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.DataOwner.Components.Items
{
  public class UiPrepareButtonItemComponent : UiDataOwnerComponent
  {
    [SerializeField]
    private Image icon;

    public override void OnDataUpdated()
    {
      base.OnDataUpdated();
      this.UpdateVisibility();
    }

    private void UpdateVisibility()
    {
      UiItemDataOwner uiItemDataOwner = (UiItemDataOwner) this.DataOwner;
      // A null owner or a missing item component both give the grey look. Setting the material to
      // null returns the Image to its default material.
      if ((Object) uiItemDataOwner == (Object) null || uiItemDataOwner.ItemComponent == null)
        this.icon.material = UiResourcesHelper.GetUiGrayscaleMaterial();
      else
        this.icon.material = (Material) null;
    }
  }
}

/*
 * Sets the Image's override sprite to the item template's big or small icon, as chosen by the
 * serialized size. It clears the sprite when no item template is bound.
 */
using System;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
  [RequireComponent(typeof(Image))]
  public class UiOverridableItemIconComponent : UiDataOwnerComponent
  {
    [SerializeField]
    private UiOverridableItemIconComponent.IconSize iconSize = UiOverridableItemIconComponent.IconSize.Small;

    public override void OnDataUpdated()
    {
      UiItemDataOwner uiItemDataOwner1 = this.DataOwner as UiItemDataOwner;
      if (uiItemDataOwner1 == null || uiItemDataOwner1.ItemTemplate == null)
      {
        // Clearing overrideSprite lets the Image fall back to its own assigned sprite.
        this.GetComponent<Image>().overrideSprite = null;
      }
      else
      {
        switch (this.iconSize)
        {
          case UiOverridableItemIconComponent.IconSize.Big:
            this.GetComponent<Image>().overrideSprite = UiIconHelper.GetBigIcon<Sprite>(uiItemDataOwner1.ItemTemplate);
            break;
          case UiOverridableItemIconComponent.IconSize.Small:
            this.GetComponent<Image>().overrideSprite = UiIconHelper.GetSmallIcon<Sprite>(uiItemDataOwner1.ItemTemplate);
            break;
          default:
            // Only Big and Small are handled; any other value throws.
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    /// <summary>
    /// Chosen per instance in the inspector; defaults to Small.
    /// </summary>
    private enum IconSize
    {
      Big,
      Small,
    }
  }
}

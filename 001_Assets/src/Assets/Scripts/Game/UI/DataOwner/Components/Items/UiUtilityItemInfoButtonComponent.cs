/*
 * Button that opens a tooltip with the bound item's name and description. OnDataUpdated removes
 * all click listeners when no item template is bound and adds OnClick otherwise. OnClick loads the
 * tooltip prefab from the path in its UiResource attribute, instantiates it under the item's
 * canvas at this button's position, and fills in the texts.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
  [RequireComponent(typeof (Button))]
  public class UiUtilityItemInfoButtonComponent : UiDataOwnerComponent
  {
    public override void OnDataUpdated()
    {
      base.OnDataUpdated();
      UiItemDataOwner uiItemDataOwner = this.DataOwner as UiItemDataOwner;
      if ((Object) uiItemDataOwner == (Object) null || uiItemDataOwner.ItemTemplate == null)
      {
        // Removes every listener added from code on this button, not only OnClick.
        this.GetComponent<Button>().onClick.RemoveAllListeners();
      }
      else
      {
        this.GetComponent<Button>().onClick.AddListener(new UnityAction(this.OnClick));
      }
    }

    private void OnClick()
    {
      UiItemDataOwner item = (UiItemDataOwner)this.DataOwner;
      string path = ResourceAttribute.GetPath<UiResourceAttribute>(typeof(UiUtilityItemTooltip));
      GameObject original = UiResourcesHelper.Load<GameObject>(path);
      GameObject gameObject1 = Object.Instantiate<GameObject>(original);
      // SetParent keeps the world position by default, which can change localScale, so the scale
      // is reset to one afterwards.
      gameObject1.transform.SetParent(item.Canvas.transform);
      UiUtilityItemTooltip component = gameObject1.GetComponent<UiUtilityItemTooltip>();
      component.transform.position = this.transform.position;
      component.transform.localScale = Vector3.one;
      // SetName must come before SetDescription, because it hides the parameter object that
      // SetDescription then clones.
      component.SetName(item.ItemTemplate.DisplayName);
      component.SetDescription((string)item.ItemTemplate.Description_ByLanguage);
    }
  }
}
